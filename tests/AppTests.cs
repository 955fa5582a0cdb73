using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using AppKit;
using CoreGraphics;
using Jalmebex.PhonoWriter.Core.Database;
using Jalmebex.PhonoWriter.Mac;
using Jalmebex.PhonoWriter.Mac.Services.SpyService;
using Xunit;
using SharedApp = Jalmebex.PhonoWriter.Shared.App;

namespace Jalmebex.PhonoWriter.Tests
{
    /// <summary>
    /// The client started once, as the program starts, on the stand-in host: a temporary home, the built bundle
    /// </summary>
    public class AppFixture
    {
        public static readonly string Bundle = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../PhonoWriter/bin/PhonoWriter.app"));

        public readonly Mac.App App;
        internal readonly SharedApp Others = SharedApp.Current;
        internal readonly DatabaseController OthersDatabase = DatabaseController.Current;

        public AppFixture()
        {
            Environment.SetEnvironmentVariable("HOME", NewHome());
            Environment.SetEnvironmentVariable("PHONOWRITER_BUNDLE", Bundle);
            Environment.SetEnvironmentVariable("PHONOWRITER_SERVER_PORT", ConfigurationTests.FreePort().ToString());
            // The app quits when another process bears its name: the test host gets a name of its own
            File.WriteAllText("/proc/self/comm", "pwt" + Environment.ProcessId);
            NSApplication.Init();
            Host.Start();
            App = ((AppDelegate)NSApplication.SharedApplication.Delegate).App;
            AppTest.Swap(Others, OthersDatabase);
        }

        public static string NewHome()
        {
            return Directory.CreateTempSubdirectory("pw-home-").FullName;
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    /// <summary>
    /// A test of the started client: the shared statics are the client's while it runs
    /// </summary>
    [Collection("App")]
    public abstract class AppTest : IDisposable
    {
        protected readonly AppFixture Fixture;
        protected Mac.App App => Fixture.App;

        protected AppTest(AppFixture fixture)
        {
            Fixture = fixture;
            Swap(App, App.DatabaseController);
        }

        public void Dispose() => Swap(Fixture.Others, Fixture.OthersDatabase);

        internal static void Swap(SharedApp app, DatabaseController database)
        {
            typeof(SharedApp).GetProperty(nameof(SharedApp.Current)).SetValue(null, app);
            DatabaseController.Current = database;
        }

        protected List<string> Predictions => App.PredictionsViewController.Predictions;

        protected static NSTableView PredictionsTable => Host.Find<NSTableView>("PredictionsTableView");

        /// <summary>
        /// Makes the pretend editor frontmost, empty, the current text provider, with no predictions shown
        /// </summary>
        protected void StartInAnEmptyOtherApplication()
        {
            Host.Type("{activate:TextEdit}");
            Host.Run(() => AXAPI.SetStringAttribute(((Default)App.SpyService.DefaultProcess).FocusedElement, AXAPI.AXAttributes.AXValue, ""));
            Host.Type("x{Backspace}");
            Host.Type("{Escape}");
        }

        protected static T Outlet<T>(object owner, string name) =>
            (T)owner.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

        protected static List<string> Screen(Action action)
        {
            var count = Host.Screen.Count;
            action();
            return Host.Screen.Skip(count).ToList();
        }
    }

    public class AppTests : AppTest
    {
        public AppTests(AppFixture fixture) : base(fixture)
        {
        }

        private PWTextView Editor => App.MainViewController.Editor;

        [Fact]
        public void StartCreatesTheUserFilesAndShowsTheWindows()
        {
            var constants = App.Constants;
            Assert.True(Directory.Exists(constants.IMAGES_CUSTOM_PATH));
            Assert.True(File.Exists(constants.DATABASE_USER_FILE));
            Assert.Contains("<Version>2.3.0</Version>", File.ReadAllText(constants.CONFIGURATION_FILE));
            Assert.True(App.Configuration.ShowEditor);

            var screen = Host.Screen.ToList();
            var shown = new[] { "Window shown: SplashScreenWindow", "Window closed: SplashScreenWindow", "Window shown: PredictionsWindow", "Window shown: MainWindow" }
                .Select(line => screen.FindIndex(l => l.StartsWith(line))).ToList();
            Assert.DoesNotContain(-1, shown);
            Assert.Equal(shown.OrderBy(i => i), shown);
        }

        [Fact]
        public void EditorPredictsAndAppliesTheChosenWord()
        {
            Host.Run(() =>
            {
                Editor.Value = string.Empty;
                App.MainWindow.Activate();
            });

            Host.Type("bonj");
            Assert.Equal("Bonjour", Predictions[0]);
            Host.Type("{F1}");
            Assert.Equal("Bonjour ", Editor.Value);

            Host.Type("bonj");
            Assert.Equal("bonjour", Predictions[0]);
            Host.DoubleClick("PredictionsTableView", 0);
            Assert.Equal("Bonjour bonjour ", Editor.Value);

            Host.Type("bonj");
            Assert.NotEqual(0, PredictionsTable.RowCount);
            // a function key held down chooses once released
            var f1 = (NSEvent)Activator.CreateInstance(typeof(NSEvent), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { (ushort)122, "\uf704", default(CGEventFlags) }, null);
            Host.Run(() => Editor.KeyDown(f1));
            Assert.Equal("Bonjour bonjour bonj", Editor.Value);
            Host.Type("{Escape}");
            Assert.Equal(0, PredictionsTable.RowCount);
            Assert.Equal("Bonjour bonjour bonj", Editor.Value);
        }

        [Fact]
        public void ToolbarSwitchesPanelsStatesAndIcons()
        {
            var configuration = App.Configuration;
            var toggles = new (string Item, string On, string Off, Func<bool> State)[]
            {
                ("DefinitionToolBarItem", "PredictionsDefinition.png", "PredictionsDefinitionOff.png", () => configuration.PredictionsDefinition),
                ("PictureToolBarItem", "PredictionsPicture.png", "PredictionsPictureOff.png", () => configuration.PictographicPrediction),
                ("AuditionToolBarItem", "PredictionsAudition.png", "PredictionsAuditionOff.png", () => configuration.PredictionsAudition),
                ("ReadingToolBarItem", "PredictionsReading.png", "PredictionsReadingOff.png", () => configuration.Reading),
                ("FollowCaretToolBarItem", "paperplane.fill", "paperplane", () => configuration.FollowCaret),
            };
            foreach (var (item, on, off, state) in toggles)
            {
                var before = state();
                Host.Click(item);
                Assert.Equal(!before, state());
                Assert.Equal(before ? off : on, Host.Find<NSToolbarItem>(item).Image.Name);
                Host.Click(item);
                Assert.Equal(before, state());
            }

            var (controller, view) = (App.PredictionsWindowController, App.PredictionsViewController);
            var definition = Outlet<NSTextView>(view, "DefinitionTextView");
            var picture = Outlet<WordImageView>(view, "PictoImageView");
            Host.Run(() =>
            {
                controller.PredictionsDefinition = controller.PredictionsPicture = true;
                App.PredictionsWindow.SetPredictions(new List<string> { "bonjour", "maison" });
            });
            Host.Select("PredictionsTableView", 0);
            Assert.Equal("Mot pour saluer quelqu'un pendant la journée.", definition.Value);
            Assert.False(definition.Hidden);
            Host.Select("PredictionsTableView", 1);
            Assert.Equal("maison.png", picture.Image.Name);
            Host.Run(() => controller.PredictionsDefinition = controller.PredictionsPicture = false);
            Assert.True(definition.Hidden && picture.Hidden);
            Host.Run(() => controller.PredictionsDefinition = controller.PredictionsPicture = true);

            var window = App.PredictionsWindowController.Window;
            Host.Type("{menu:TogglePredictionVisibility:}");
            Assert.False(window.IsVisible);
            Host.Type("{menu:TogglePredictionVisibility:}");
            Assert.True(window.IsVisible);
        }

        [Fact]
        public void AboutShowsTheBundleVersion()
        {
            var screen = Screen(() => Host.Type("{activate:PhonoWriter}{menu:showAboutWindow:}"));
            Assert.Contains("Window shown: AboutWindow (PhonoWriter | Version 2.3.0)", screen);
            Assert.Contains("Window closed: AboutWindow", Screen(() => Host.Type("{close}")));
        }

        internal static Process Launch(string home, string bundle = null) => Process.Start(new ProcessStartInfo(Path.Combine(AppFixture.Bundle, "Contents/MonoBundle/PhonoWriter"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            Environment = { ["HOME"] = home, ["PHONOWRITER_BUNDLE"] = bundle },
        });

        internal static string Quit(Process program, string input = "")
        {
            program.StandardInput.Write(input);
            program.StandardInput.Close();
            var output = program.StandardOutput.ReadToEnd();
            Assert.True(program.WaitForExit(60000));
            return output;
        }

        [Fact]
        public void SecondInstanceAlertsAlreadyRunning_EndOfInputHidesTheWindowsAndSavesTheConfiguration()
        {
            var home = AppFixture.NewHome();
            using var program = Launch(home);
            while (program.StandardOutput.ReadLine() is string line && !line.StartsWith("Window shown: MainWindow"))
            {
            }
            using var second = Launch(AppFixture.NewHome());
            Assert.Contains("Alert: PhonoWriter | There is already an instance running.", Quit(second));

            var output = Quit(program, "{activate:PhonoWriter}\nbonj\n");

            Assert.Equal(0, program.ExitCode);
            Assert.Contains("MainWindow: bonj", output);
            Assert.Contains("Window hidden: MainWindow", output);
            Assert.Contains("Window hidden: PredictionsWindow", output);
            Assert.Contains("<Version>2.3.0</Version>", File.ReadAllText(Path.Combine(home, ".local/share/PhonoWriter/configuration.xml")));
        }
    }
}
