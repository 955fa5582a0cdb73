using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Jalmebex.PhonoWriter.Shared;
using Jalmebex.PhonoWriter.Shared.Windows;
using Xunit;

// App.Current and DatabaseController.Current are static: tests share them one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalmebex.PhonoWriter.Tests
{
    /// <summary>
    /// The shared App on a temporary folder and a copy of the dictionaries database, its services started, no windows.
    /// </summary>
    public class TestApp : App
    {
        public static readonly TestApp Instance = new TestApp();

        private readonly TestConstants _constants = new TestConstants();

        private TestApp()
        {
            CheckFolders();
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(_constants.Root, true);
            File.Copy(Constants.DATABASE_FILE, Constants.DATABASE_USER_FILE);
            Configuration = Shared.Configuration.Open<Shared.Configuration>(Constants.CONFIGURATION_FILE);
            ((Task)typeof(App).GetMethod("InitializeServices", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null)).Wait();
        }

        public class TestConstants : Constants
        {
            public readonly string Root = Path.Combine(Path.GetTempPath(), "phonowriter-" + Guid.NewGuid().ToString("N"));
            public override string LOCAL_APP_PATH => Path.Combine(Root, "local");
            public override string COMMON_APP_PATH => Path.Combine(Root, "common");
            public override string RESOURCES_PATH => AppContext.BaseDirectory;
            public override string ENGINES_DIRECTORY_PATH => COMMON_APP_PATH;
        }

        public override Constants Constants => _constants;
        public override IConfiguration Configuration { get; protected set; }
        public override string Version => "2.3.0";
        public override IWindow AboutWindow { get; protected set; }
        public override IWindow ConfigurationWindow { get; protected set; }
        public override IProgressionWindow ProgressionWindow { get; protected set; }
        public override IMainWindow MainWindow { get; protected set; }
        public override IPredictionsWindow PredictionsWindow { get; protected set; }
        public override IWindow TextLearningWindow { get; protected set; }
        public override IWindow WordsManagementWindow { get; protected set; }
        protected override int KeyDown => 125;
        protected override int KeyEscape => 53;
        protected override int KeyEnter => 76;
        protected override int KeyF1 => 122;
        protected override int KeyF2 => 120;
        protected override int KeyF3 => 99;
        protected override int KeyF4 => 118;
        protected override int KeyF5 => 96;
        protected override int KeyF6 => 97;
        protected override int KeyF7 => 98;
        protected override int KeyF8 => 100;
        protected override int KeyF9 => 101;
        protected override int KeyF10 => 109;
        protected override int KeyF11 => 103;
        protected override int KeyF12 => 111;
        protected override int KeyReturn => 36;
        protected override int KeyUp => 126;
        protected override void AlertAlreadyRunning(string message) { }
        protected override void AlertNotConnected() { }
        protected override void AlertNoUpdate() { }
        protected override void AlertReinstall(string message) { }
        protected override void AlertUpdateDownloadError() { }
        protected override bool AlertUpdateDownload(string onlineVersion) => false;
        protected override void CloseSplashScreen() { }
        protected override void DispatchToUI(Action action) => action();
        protected override void InitializeSpyService() { }
        protected override void InitializeWindows() { }
        protected override void LoadConfiguration() { }
        protected override void LoadProgressionWindow() { }
        protected override void OnCrash() { }
        protected override void OnLanguageError() { }
        protected override void ShowSplashScreen() { }
        protected override void UpdateStartup() { }
    }
}
