using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using Jalmebex.PhonoWriter.Shared.Resources;
using Xunit;

namespace Jalmebex.PhonoWriter.Tests
{
    /// <summary>
    /// Update check, database migration and dictionary check
    /// </summary>
    public class UpdateTests : AppTest
    {
        private const string Newer = "Alert: Version 2.4.0 is available. Do you want to download it? [Yes/No]";

        public UpdateTests(AppFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// The update server stand-in on a free port, answering folder/version, set as the update address
        /// </summary>
        private static Process Server(string folder, string version)
        {
            File.WriteAllText(Path.Combine(folder, "version"), version);
            File.WriteAllText(Path.Combine(folder, "installer"), "installer");
            var server = Process.Start(new ProcessStartInfo("python3", new[] { Path.Combine(AppFixture.Bundle, "../../../stubs/web/server.py"), "0",
                Path.Combine(folder, "version"), Path.Combine(folder, "installer"), folder }) { RedirectStandardOutput = true });
            Environment.SetEnvironmentVariable("PHONOWRITER_UPDATE_URL", "http://127.0.0.1:" + server.StandardOutput.ReadLine().Split(' ')[1]);
            return server;
        }

        private static void Stop(Process server)
        {
            Environment.SetEnvironmentVariable("PHONOWRITER_UPDATE_URL", null);
            server.Kill();
            server.WaitForExit();
        }

        [Fact]
        public void MenuUpdateDownloadsANewerVersion_ElseAlertsNoUpdate()
        {
            var folder = AppFixture.NewHome();
            var server = Server(folder, "2.4.0");
            try
            {
                Host.AnswerAlert(0);
                Assert.Contains(Newer, Screen(() => Host.Type("{activate:PhonoWriter}{menu:update:}")));
                Assert.Equal("installer", File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Downloads/PhonoWriter-2.4.0.pkg")));
                Assert.Equal(NSWindowLevel.PopUpMenu, App.PredictionsWindowController.Window.Level);

                File.WriteAllText(Path.Combine(folder, "version"), "2.3.0");
                Assert.Contains("Alert: No update available.", Screen(() => Host.Type("{menu:update:}")));
            }
            finally
            {
                Stop(server);
            }
            Assert.Contains("Alert: No update available.", Screen(() => Host.Type("{menu:update:}")));

            // an installer that takes longer to come than the version check may take
            using var slow = new HttpListener();
            var port = ConfigurationTests.FreePort();
            slow.Prefixes.Add($"http://127.0.0.1:{port}/");
            slow.Start();
            _ = Task.Run(async () =>
            {
                while (await slow.GetContextAsync() is var context)
                {
                    var path = context.Request.Url.AbsolutePath;
                    await Task.Delay(path == "/installer" ? 11000 : 0);
                    context.Response.Close(Encoding.UTF8.GetBytes(path == "/version" ? "2.5.0" : "slow installer"), false);
                }
            });
            var installer = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Downloads/PhonoWriter-2.5.0.pkg");
            Environment.SetEnvironmentVariable("PHONOWRITER_UPDATE_URL", "http://127.0.0.1:" + port);
            try
            {
                Host.AnswerAlert(0);
                Host.Type("{menu:update:}");
                for (var watch = Stopwatch.StartNew(); !File.Exists(installer) && watch.ElapsedMilliseconds < 30000;)
                    Thread.Sleep(100);
                Assert.Equal("slow installer", File.ReadAllText(installer));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONOWRITER_UPDATE_URL", null);
            }
        }

        [Fact]
        public void StartMigratesAVersion20UserDatabaseStepByStep()
        {
            var home = AppFixture.NewHome();
            var folder = Path.Combine(home, ".local/share/PhonoWriter");
            Directory.CreateDirectory(folder);
            CoreTests.CreateVersion20Database(Path.Combine(folder, "dictionaries_v2.db"));
            File.WriteAllText(Path.Combine(folder, "configuration.xml"),
                "<Configuration xmlns=\"ClientMac\"><Version>2.0.3</Version><CheckForUpdatesAtStartup>true</CheckForUpdatesAtStartup></Configuration>");
            var server = Server(home, "2.4.0");
            var output = new List<string>();
            try
            {
                // types once started, as the user would
                using var program = AppTests.Launch(home);
                while (program.StandardOutput.ReadLine() is string line && !line.StartsWith("Window shown: MainWindow"))
                    output.Add(line);
                output.AddRange(AppTests.Quit(program, "fonetik\n").Split('\n'));
            }
            finally
            {
                Stop(server);
            }

            var steps = Enumerable.Range(0, 7).Select(i => $"ProgressionWindow: {Strings.ResourceManager.GetString("DatabaseMigration" + i)} ({(i + 1) * 100.0 / 7:0}%)");
            Assert.Equal(steps, output.Where(l => l.StartsWith("ProgressionWindow:")));
            var order = new[] { "ProgressionWindow: " + Strings.DatabaseMigration6, "Window hidden: ProgressionWindow", "Window shown: PredictionsWindow" }
                .Select(line => output.FindIndex(l => l.StartsWith(line))).ToList();
            Assert.Equal(order.OrderBy(i => i).Where(i => i >= 0), order);
            Assert.Contains("  F1  Phonétique", output.SkipWhile(l => l != "> fonetik"));
            Assert.Contains(Newer, output);
            Assert.True(File.Exists(Path.Combine(home, "Downloads/PhonoWriter-2.4.0.pkg")));
        }

        [Fact]
        public void MissingDictionaryDatabaseAlertsReinstallAndQuits()
        {
            var bundle = Path.Combine(AppFixture.NewHome(), "PhonoWriter.app");
            Directory.CreateDirectory(Path.Combine(bundle, "Contents/Resources"));
            foreach (var file in new[] { "Info.plist", "Resources/Main.storyboard" })
                File.Copy(Path.Combine(AppFixture.Bundle, "Contents", file), Path.Combine(bundle, "Contents", file));

            using var program = AppTests.Launch(AppFixture.NewHome(), bundle);
            Assert.True(program.WaitForExit(60000));
            var output = program.StandardOutput.ReadToEnd();
            Assert.Contains("Alert: " + Strings.AlertReinstall, output);
            Assert.DoesNotContain("Window shown: PredictionsWindow", output);
        }
    }
}
