/*
 * Mac host for the shared application. It supplies storyboard-built windows, native alerts, key
 * codes, main-thread dispatch and the configuration file. InitializeWindows first re-adds remote
 * prediction providers from the configuration. It then builds every window controller on the main
 * thread, replaces the relationship predictor, starts a background prediction server and
 * subscribes to spy service events. Those events move the predictions window next to the caret or
 * toggle its visibility. Dispose stops the server before the shared teardown and then releases the
 * main and configuration view controllers.
 */
using AppKit;
using Jalmebex.PhonoWriter.Mac.Windows;
using Jalmebex.PhonoWriter.Core.Services.Log;
using Jalmebex.PhonoWriter.Shared;
using Jalmebex.PhonoWriter.Shared.Predictions.Providers;
using Jalmebex.PhonoWriter.Shared.Predictions.Predictors;
using Jalmebex.PhonoWriter.Shared.Services;
using Jalmebex.PhonoWriter.Shared.Services.SpyService;
using Jalmebex.PhonoWriter.Shared.Windows;
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using static System.Net.Mime.MediaTypeNames;

namespace Jalmebex.PhonoWriter.Mac
{
    public sealed class App : Shared.App
    {
        /// <summary>
        /// Constants
        /// </summary>
        private readonly Constants _constants = new Constants();
        /// <summary>
        /// The "Main" storyboard, loaded once in the constructor. Every window except the about box
        /// is instantiated from it by identifier.
        /// </summary>
        private NSStoryboard _storyboard;

        public override string Version
        {
            // Reads CFBundleVersion from the bundle's Info dictionary on every access.
            get { return Foundation.NSBundle.MainBundle.InfoDictionary[new Foundation.NSString("CFBundleVersion")].ToString(); }
        }

        public override Shared.Windows.IWindow AboutWindow { get; protected set; }
        public override Shared.Windows.IWindow ConfigurationWindow { get; protected set; }
        public override Shared.Windows.IMainWindow MainWindow { get; protected set; }
        public override Shared.IPredictionsWindow PredictionsWindow { get; protected set; }
        public override Shared.Windows.IProgressionWindow ProgressionWindow { get; protected set; }
        public override Shared.Windows.IWindow TextLearningWindow { get; protected set; }
        public override Shared.Windows.IWindow WordsManagementWindow { get; protected set; }

        public AboutWindowController AboutWindowController { get; private set; }
        public ConfigurationViewController ConfigurationViewController { get; private set; }
        public ConfigurationWindowController ConfigurationWindowController { get; private set; }
        public MainViewController MainViewController { get; private set; }
        public MainWindowController MainWindowController { get; private set; }
        public PredictionsViewController PredictionsViewController { get; private set; }
        public PredictionsWindowController PredictionsWindowController { get; private set; }
        public ProgressionViewController ProgressionViewController { get; private set; }
        public ProgressionWindowController ProgressionWindowController { get; private set; }
        public SplashScreenWindowController SplashScreenWindowController { get; private set; }
        public TextLearningViewController TextLearnerViewController { get; private set; }
        public TextLearningWindowController TextLearnerWindowController { get; private set; }
        public WordsManagerWindowController WordsManagerWindowController { get; private set; }


        /// <summary>
        /// Constructor
        /// </summary>
        public App()
            : base()
        {
            _storyboard = NSStoryboard.FromName("Main", null);
            // Turns off AppKit's check for mismatches between events and delegates.
            NSApplication.CheckForEventAndDelegateMismatches = false;
        }

        public override Shared.Constants Constants
        {
            get { return _constants; }
        }

        public override Shared.IConfiguration Configuration { get; protected set; }

        /// <summary>
        /// Arrow, escape, enter and return keys come from NSKey members. The function keys below
        /// return fixed numeric codes.
        /// </summary>
        protected override int KeyDown { get { return (int)NSKey.DownArrow; } }
        protected override int KeyEscape { get { return (int)NSKey.Escape; } }
        /// <summary>
        /// Enter is mapped to the keypad Enter key. The main Return key is reported separately by
        /// KeyReturn.
        /// </summary>
        protected override int KeyEnter { get { return (int)NSKey.KeypadEnter; } }
        protected override int KeyF1 { get { return 122; } }
        protected override int KeyF2 { get { return 120; } }
        protected override int KeyF3 { get { return 99; } }
        protected override int KeyF4 { get { return 118; } }
        protected override int KeyF5 { get { return 96; } }
        protected override int KeyF6 { get { return 97; } }
        protected override int KeyF7 { get { return 98; } }
        protected override int KeyF8 { get { return 100; } }
        protected override int KeyF9 { get { return 101; } }
        protected override int KeyF10 { get { return 109; } }
        protected override int KeyF11 { get { return 103; } }
        protected override int KeyF12 { get { return 111; } }
        protected override int KeyReturn { get { return (int)NSKey.Return; } }
        protected override int KeyUp { get { return (int)NSKey.UpArrow; } }

        protected override void AlertAlreadyRunning(string message)
        {
            // Informative alert whose title is the localized "PhonoWriter" string and whose body
            // is the supplied message.
            var alert = new NSAlert
            {
                AlertStyle = NSAlertStyle.Informational,
                InformativeText = message,
                MessageText = Foundation.NSBundle.MainBundle.GetLocalizedString("PhonoWriter")
            };
            // Shown with no parent window.
            alert.RunSheetModal(null);
        }

        protected override void AlertNotConnected()
        {
            // Not being connected shows the same "update not available" alert as AlertNoUpdate.
            AlertNoUpdate();
        }

        protected override void AlertNoUpdate()
        {
            var alert = new NSAlert
            {
                AlertStyle = NSAlertStyle.Informational,
                MessageText = Foundation.NSBundle.MainBundle.GetLocalizedString("UpdateNotAvailable")
            };
            alert.RunSheetModal(null);
        }

        /// <summary>
        /// Critical-style alert whose title is the message text.
        /// </summary>
        protected override void AlertReinstall(string message)
        {
            var alert = new NSAlert
            {
                AlertStyle = NSAlertStyle.Critical,
                MessageText = message
            };
            alert.RunSheetModal(null);
        }

        /// <summary>
        /// Returns true only when the first button is pressed. Buttons are added Yes then No, so
        /// First means Yes. With "UpdateAvailable" formatted around onlineVersion, a No click or
        /// any other return yields false.
        /// </summary>
        protected override bool AlertUpdateDownload(string onlineVersion)
        {
            var alert = new NSAlert
            {
                AlertStyle = NSAlertStyle.Informational,
                MessageText = string.Format(Foundation.NSBundle.MainBundle.GetLocalizedString("UpdateAvailable"), onlineVersion)
            };
            alert.AddButton(Foundation.NSBundle.MainBundle.GetLocalizedString("Yes"));
            alert.AddButton(Foundation.NSBundle.MainBundle.GetLocalizedString("No"));
            return alert.RunSheetModal(null) == (long)NSAlertButtonReturn.First;
        }
        protected override void AlertUpdateDownloadError()
        {
        }

        /// <summary>
        /// The splash controller must exist, so ShowSplashScreen has to run first. It is cleared to
        /// null so a later ShowSplashScreen builds a new one.
        /// </summary>
        protected override void CloseSplashScreen()
        {
            SplashScreenWindowController.Window.Close();
            SplashScreenWindowController.Dispose();
            SplashScreenWindowController = null;
        }

        /// <summary>
        /// InvokeOnMainThread runs the action synchronously. Any field the action assigns is set by
        /// the time this returns, which the code after each DispatchToUI call depends on.
        /// </summary>
        protected override void DispatchToUI(Action action)
        {
            NSApplication.SharedApplication.InvokeOnMainThread(action);
        }


        /// <summary>
        /// The server is stopped before the shared teardown. The null check covers the case where
        /// InitializeWindows never ran and so no server exists.
        /// </summary>
        public override void Dispose()
        {
            _serverService?.Stop();
            base.Dispose();
            if (MainViewController != null)
            {
                MainViewController.Dispose();
                MainViewController = null;
            }

            if (ConfigurationViewController != null)
            {
                ConfigurationViewController.Dispose();
                ConfigurationViewController = null;
            }

        }
        /// <summary>
        /// Created on the main thread. InitializeWindows subscribes to SpyService events, so this
        /// must already have run, or that subscription has no service to attach to.
        /// </summary>
        protected override void InitializeSpyService()
        {
            this.DispatchToUI(() =>
            {
                SpyService = new Services.SpyService.SpyService();
            });
        }

        /// <summary>
        /// Moves the predictions window so it sits beside the caret and stays on the screen that
        /// holds it. Nothing is done when FollowCaret is off.
        /// </summary>
        private void SpyService_CaretPositionFound(object sender, SimpleRectArg e)
        { //we get new screen coordinates, need to check if they are not too close the monitor border so thet the window is still fully displayed on the screen :
            if (Configuration.FollowCaret == false)
                return;
            this.DispatchToUI(() =>
            {
                float caretLeft = e.X;
                // The screen used is the last one whose horizontal range contains the caret X. If
                // none does, the first screen is kept.
                var displays = AppKit.NSScreen.Screens;
                var screenFrame = displays[0].Frame;
                foreach (var screen in displays)
                    if (caretLeft >= screen.Frame.X)
                        if (caretLeft <= screen.Frame.X + screen.Frame.Width)
                            screenFrame = screen.Frame;

                var predictionsWindowSize = this.PredictionsWindowController.Window.Frame.Size;
                // Example: caret X 1900 on a 1920-wide screen at X 0, with a 300-wide window.
                // newLeft is 1890, and since 1890 + 300 > 1920 it is pulled back to 1620.
                double newLeft = e.X - 10; //10 pix left of caret X
                if ((newLeft + predictionsWindowSize.Width) > screenFrame.X + screenFrame.Width) //prediction window
                {
                    newLeft = screenFrame.X + screenFrame.Width - predictionsWindowSize.Width;
                }

                // Counts down from the screen height to place the window 40 points past the caret.
                // Example: height 1080, caret Y 100, window height 200 gives 1080 − 100 − 200 − 40
                // = 740.
                double newTop = screenFrame.Height - e.Y - predictionsWindowSize.Height - 40;
                // With caret Y 900 the formula gives −60. The window then goes to 1080 − 900 + 10
                // = 190, on the other side of the caret.
                if (newTop < 0)
                {
                    newTop = screenFrame.Height - e.Y + 10; //10 px over the caret.
                }

                var frame = new CoreGraphics.CGRect(newLeft, newTop, predictionsWindowSize.Width, predictionsWindowSize.Height);
                // Applied without redrawing the window's contents and without animation.
                this.PredictionsWindowController.Window.SetFrame(frame, false, false);
            });
        }

        protected override void InitializeWindows()
        {
            // Runs before the windows exist. It reads the configuration, so LoadConfiguration must
            // already have run.
            AddRemoteProviders();

            this.DispatchToUI(() =>
            {

                // Each controller comes from the storyboard by identifier. Its View property gives
                // the matching view controller.
                MainWindowController = _storyboard.InstantiateControllerWithIdentifier("MainWindow") as MainWindowController;
                MainViewController = MainWindowController.View;

                PredictionsWindowController = _storyboard.InstantiateControllerWithIdentifier("PredictionsWindow") as PredictionsWindowController;
                PredictionsViewController = PredictionsWindowController.View;
                // The predictions list uses the font name and size from the configuration.
                PredictionsViewController.PredictionsFont = NSFont.FromFontName(Configuration.Font, Configuration.FontSize);
                PredictionsViewController.PredictionSelected += (sender, e) => { };

                ConfigurationWindowController = _storyboard.InstantiateControllerWithIdentifier("ConfigurationWindow") as ConfigurationWindowController;
                ConfigurationViewController = ConfigurationWindowController.View;
                // Closing the configuration window puts the predictions window back on top. The
                // words manager window below gets the same treatment.
                ConfigurationWindowController.Window.WillClose += (sender, e) => PredictionsWindow.SetTopmost(true);

                WordsManagerWindowController = _storyboard.InstantiateControllerWithIdentifier("WordsManagerWindow") as WordsManagerWindowController;
                WordsManagerWindowController.Window.WillClose += (sender, e) => PredictionsWindow.SetTopmost(true);

                TextLearnerWindowController = _storyboard.InstantiateControllerWithIdentifier("TextLearnerWindow") as TextLearningWindowController;

                // Built from its own nib, not from the storyboard.
                AboutWindowController = new AboutWindowController();

                // The shared interface properties point at the same controller objects, so shared
                // code and Mac code act on one set of windows.
                MainWindow = MainWindowController;
                PredictionsWindow = PredictionsWindowController;
                WordsManagementWindow = WordsManagerWindowController;
                ConfigurationWindow = ConfigurationWindowController;
                TextLearningWindow = TextLearnerWindowController;
                AboutWindow = AboutWindowController;
            });

            // Replaces the prediction service's relationship predictor with the Mac one. The
            // instance is kept in a field.
            _macRelationshipPredictor = new MacRelationshipPredictor();
            PredictionsService.OverrideRelationshipPredictor(_macRelationshipPredictor);

            StartServer();

            // Subscribed outside the main-thread block. SpyService already exists because
            // InitializeSpyService dispatched synchronously.
            SpyService.CaretPositionFound += SpyService_CaretPositionFound;
            SpyService.TogglePredictionWindowsRequested += SpyService_TogglePredictionWindowsRequested;
        }
        MacRelationshipPredictor _macRelationshipPredictor;
        /// <summary>
        /// Kept so Dispose can stop the server started by StartServer.
        /// </summary>
        ServerService _serverService;

        /// <summary>
        /// Adds back the remote providers kept in the configuration, as the configuration window adds them
        /// </summary>
        private void AddRemoteProviders()
        {
            // Each entry must look like host:port, with a 4- or 5-digit port. For example,
            // "server:8080" gives host "server" and port 8080. Entries that do not match are
            // skipped. The full entry string is the key passed to AddProvider.
            foreach (string url in ((Configuration)Configuration).Providers)
            {
                Match match = Regex.Match(url, "([^\\:]+):([0-9]{4,5})");
                if (match.Success)
                    PredictionsProvidersManager.AddProvider(url, new RemoteProvider(match.Groups[1].Value, Int32.Parse(match.Groups[2].Value)));
            }
        }

        /// <summary>
        /// Serves predictions to other PhonoWriter clients until the application exits
        /// </summary>
        private void StartServer()
        {
            // Listens on every local interface at the configured port, with the request limits
            // from Constants.
            var server = _serverService = new ServerService(LogService, PredictionsService, IPAddress.Any, Constants.SERVER_PORT,
                Constants.SERVER_MAX_INCOMPLETE_REQUESTS, Constants.SERVER_MIN_TIME_BETWEEN_REQUESTS);
            // Start runs on its own background thread, so the thread does not keep the process
            // alive at exit. Dispose stops the server through _serverService.
            new Thread(() =>
            {
                try
                {
                    server.Start();
                }
                catch (SocketException e) // port already taken
                {
                    // A socket error such as the port already being in use is only logged. The
                    // application keeps running without serving predictions.
                    new Log(LogService, nameof(ServerService)).Info(e.Message);
                }
            }) { IsBackground = true, Name = nameof(ServerService) }.Start();
        }

        private void SpyService_TogglePredictionWindowsRequested(object sender, EventArgs e)
        {
            PredictionsWindow.ToggleVisibility();
        }

        protected override void LoadConfiguration()
        {
            // Opens the configuration file as the Mac Configuration type. AddRemoteProviders
            // relies on that by casting to it.
            Configuration = Shared.Configuration.Open<Configuration>(Constants.CONFIGURATION_FILE);
        }

        protected override void LoadProgressionWindow()
        {
            // The progression controller is created only on the first call and reused afterwards.
            if (ProgressionWindowController == null)
            {
                ProgressionWindowController = _storyboard.InstantiateControllerWithIdentifier("ProgressionWindow") as ProgressionWindowController;
            }
            ProgressionWindow = ProgressionWindowController;
        }

        protected override void OnCrash()
        {

        }

        protected override void OnLanguageError()
        {
        }


        /// <summary>
        /// Reuses an existing splash controller if one has not yet been closed.
        /// </summary>
        protected override void ShowSplashScreen()
        {
            if (SplashScreenWindowController == null)
            {
                SplashScreenWindowController = _storyboard.InstantiateControllerWithIdentifier("SplashScreenWindow") as SplashScreenWindowController;
            }
            SplashScreenWindowController.Show();
        }

        protected override void UpdateStartup()
        {
        }
    }
}
