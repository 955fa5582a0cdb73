using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using AppKit;
using Jalmebex.PhonoWriter.Shared.Predictions;
using Jalmebex.PhonoWriter.Shared.Services;
using Xunit;

namespace Jalmebex.PhonoWriter.Tests
{
    public class ConfigurationTests : AppTest
    {
        public ConfigurationTests(AppFixture fixture) : base(fixture)
        {
            StartInAnEmptyOtherApplication();
        }

        private string Saved => File.ReadAllText(App.Constants.CONFIGURATION_FILE);

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void Configure(int number, int length, int dictionary, NSFont font)
        {
            Host.Type("{menu:showConfiguration:}");
            Host.Enter("ClassicalNumberComboBox", number.ToString());
            Host.Enter("ClassicalLengthComboBox", length.ToString());
            Host.Select("DictionaryComboBox", dictionary);
            Host.Click("EnabledEditorButton");
            Host.Click("PredictionsFontButton_Clicked:");
            Host.ChooseFont(font.FontName, font.PointSize);
            Host.Type("{close}");
        }

        [Fact]
        public void ClosingTheWindowSavesAndAppliesTheSettings()
        {
            var configuration = App.Configuration;
            var (number, length, font) = (configuration.ClassicPredictionsNumber, configuration.ClassicPredictionsMinCharNumber, App.PredictionsViewController.PredictionsFont);
            Host.Type("{menu:showConfiguration:}");
            Assert.True(App.SpyService.IsPaused);
            Assert.Equal(number, Host.Find<NSComboBox>("ClassicalNumberComboBox").IntValue);
            Assert.Equal(font.Description, Host.Find<NSButton>("PredictionsFontButton").Title);
            Host.Type("{close}");

            try
            {
                Configure(1, 3, 1, NSFont.FromFontName("Courier", 20));
                Assert.False(App.SpyService.IsPaused || App.MainWindowController.Window.IsVisible);
                Assert.Equal("Courier 20", App.PredictionsViewController.PredictionsFont.Description);
                Assert.EndsWith("(en)", configuration.VoiceName);
                Assert.Contains("<ClassicPredictionsNumber>1</ClassicPredictionsNumber>", Saved);
                Assert.Contains("<ClassicPredictionsMinCharNumber>3</ClassicPredictionsMinCharNumber>", Saved);
                Host.Type("hel");
                Assert.Equal(new[] { "Hello", "Help", "Hell" }, Predictions);
            }
            finally
            {
                Configure(number, length, 0, font);
            }
            Assert.True(App.MainWindowController.Window.IsVisible);
        }

        [Fact]
        public void RemoteProviderPredictsUntilRemovedAndIsAddedBackAtStart()
        {
            var (providers, port) = (App.PredictionsProvidersManager, FreePort());
            var (url, local) = ("127.0.0.1:" + port, providers.Providers["localhost"]);
            var server = new ServerService(App.LogService, App.PredictionsService, IPAddress.Loopback, port, 5, 0);
            new Thread(() => { try { server.Start(); } catch (SocketException) { } }) { IsBackground = true }.Start();
            providers.RemoveProvider("localhost");
            try
            {
                Host.Type("{menu:showConfiguration:}");
                Host.Enter("ProviderTextField", url);
                Host.Click("AddProviderButton_Clicked:");
                Host.Type("{close}");
                Host.Type("bonj");
                Assert.Contains("Bonjour", Predictions);

                providers.RemoveProvider(url);
                typeof(Mac.App).GetMethod("AddRemoteProviders", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(App, null);
                Host.Type(" mais");
                Assert.Contains("maison", Predictions);

                Assert.Contains($"<string>{url}</string>", Saved);
                Host.Type("{menu:showConfiguration:}");
                Host.Click("RemoveProviderButton_Clicked:"); // no row selected: nothing removed
                Assert.True(providers.Providers.ContainsKey(url));
                Host.Select("ProvidersTableView", 0);
                Host.Click("RemoveProviderButton_Clicked:");
                Host.Type("{close}");
                Host.Type(" bonj");
                Assert.Empty(Predictions);
                Assert.DoesNotContain(url, Saved);
            }
            finally
            {
                providers.RemoveProvider(url);
                providers.AddProvider("localhost", local);
                server.Stop();
            }
        }

        [Fact]
        public void TheServerAnswersARequestLineWithAPredictionsLine()
        {
            using var client = new TcpClient("127.0.0.1", App.Constants.SERVER_PORT) { ReceiveTimeout = 20000 };
            new StreamWriter(client.GetStream()) { AutoFlush = true }.WriteLine("{\"Text\":\"bonj\",\"Language\":1,\"ClassicPredictionsNumber\":3}");
            var response = JsonSerializer.Deserialize<PredictionsResponse>(new StreamReader(client.GetStream()).ReadLine());
            Assert.Contains("bonjour", response.Predictions);
        }
    }
}
