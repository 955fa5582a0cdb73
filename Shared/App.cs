/*
 * Runs the shared core of a word-prediction assistant: it watches typed text through pluggable
 * text providers, requests word predictions, shows them in a predictions window, and can read text
 * and predictions aloud. Platform subclasses supply key codes, windows, configuration, the spy
 * service and UI dispatching, while this class wires them together. Run fixes the start order:
 * logging, single-instance check, folders, update service pre-migration, configuration, database
 * check and migration, services, windows, event wiring, then the spy service starts. Text events
 * feed prediction requests, found predictions come back through an event to the window, and
 * selection or keys then apply a prediction to the current provider. Fields such as the current
 * input, the last fetch type and the prediction list are shared state between these handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalmebex.PhonoWriter.Core.Exceptions;
using Jalmebex.PhonoWriter.Core.Services;
using Jalmebex.PhonoWriter.Core.Services.Log;
using Jalmebex.PhonoWriter.Core.Enumerations;
using Jalmebex.PhonoWriter.Core.Database.Models;
using Jalmebex.PhonoWriter.Core.Database;
using Jalmebex.PhonoWriter.Shared.Classes;
using Jalmebex.PhonoWriter.Shared.Managers;
using Jalmebex.PhonoWriter.Shared.Predictions;
using Jalmebex.PhonoWriter.Shared.Predictions.Providers;
using Jalmebex.PhonoWriter.Shared.Resources;
using Jalmebex.PhonoWriter.Shared.Utils;
using Jalmebex.PhonoWriter.Shared.Windows;

namespace Jalmebex.PhonoWriter.Shared
{
    public abstract class App : IDisposable
    {
        /// <summary>
        /// Kind of fetch behind the last prediction request; TypingBuffer disables relationship
        /// learning in Apply and suppresses next-word requests on separators.
        /// </summary>
        private FetchTypeEnum _lastFetchType;
        private Log _log;
        /// <summary>
        /// False right after new predictions arrive, so the first selection change that follows is
        /// not spoken; later changes are.
        /// </summary>
        private bool _predictionIsSelected;
        private string _previousInput;
        private String _context;
        /// <summary>
        /// Text last reported by a provider, assigned at the end of TextProvidersManager_TextFound
        /// and emptied on separators; the delayed reading compares against it.
        /// </summary>
        private String _currentInput;
        /// <summary>
        /// Latest prediction passed to the selection handler; a delayed speech task only speaks if
        /// this still matches its own prediction.
        /// </summary>
        private String _selectedPrediction;
        private DateTime _lastLog;
        /// <summary>
        /// Predictions currently shown, in window order; function keys index into it and
        /// HasPredictions reads its count.
        /// </summary>
        private List<String> _predictions;
        /// <summary>
        /// Last text spoken by the reading feature, so the same text is not read twice in a row.
        /// </summary>
        private String _lastReadText;

        #region Virtual Keys
        /// <summary>
        /// Platform key codes. They are read in the base constructor, before any derived
        /// constructor body runs, so implementations must not depend on derived constructor state.
        /// </summary>
        protected abstract Int32 KeyDown { get; }
        protected abstract Int32 KeyEscape { get; }
        protected abstract Int32 KeyEnter { get; }
        protected abstract Int32 KeyF1 { get; }
        protected abstract Int32 KeyF2 { get; }
        protected abstract Int32 KeyF3 { get; }
        protected abstract Int32 KeyF4 { get; }
        protected abstract Int32 KeyF5 { get; }
        protected abstract Int32 KeyF6 { get; }
        protected abstract Int32 KeyF7 { get; }
        protected abstract Int32 KeyF8 { get; }
        protected abstract Int32 KeyF9 { get; }
        protected abstract Int32 KeyF10 { get; }
        protected abstract Int32 KeyF11 { get; }
        protected abstract Int32 KeyF12 { get; }
        protected abstract Int32 KeyReturn { get; }
        protected abstract Int32 KeyUp { get; }
        #endregion Virtual Keys

        #region Start Stop

        /// <summary>
        /// The key lists are built here from the abstract key properties, so every later key check
        /// (blocking, F-key index lookup, Enter detection) uses the platform's codes.
        /// </summary>
        protected App()
        {
            _lastLog = new DateTime(1990, 05, 26);
            _predictions = new List<string>();

            ArrowKeys = new List<int>()
            {
                KeyDown,
                KeyUp
            };

            EnterKeys = new List<int>()
            {
                KeyEnter,
                KeyReturn
            };

            // Order matters: the index of a key in this list is the index of the prediction it
            // applies, F1 for the first, F12 for the twelfth.
            FunctionKeys = new List<int>()
            {
                KeyF1,
                KeyF2,
                KeyF3,
                KeyF4,
                KeyF5,
                KeyF6,
                KeyF7,
                KeyF8,
                KeyF9,
                KeyF10,
                KeyF11,
                KeyF12
            };

            //we have to manually instantiate this service as soon as possible
            //because using some classes, for examples all "Managers"
            //need a log system
            LogService = new LogService(Constants.LOG_FILE, 3);

            // Published as the single static instance; Run also reads Constants through it.
            Current = this;
        }

        /// <summary>
        /// Execute Migration from old (1.x) databases to new format
        /// </summary>
        private async Task CheckDatabase()
        {
            // If the shipped database is missing the app alerts and exits; otherwise a user copy
            // is created once and later runs keep it.
            _log.Info("Checking database");

            if (!File.Exists(Constants.DATABASE_FILE))
            {
                AlertReinstall();
                // Exit ends the process, so the copy below never runs without a source file.
                Exit();
            }

            if (!File.Exists(Constants.DATABASE_USER_FILE))
            {
                File.Copy(Constants.DATABASE_FILE, Constants.DATABASE_USER_FILE);
            }

            // A stored version of "0" means no earlier run recorded a version, so there is nothing
            // to migrate.
            if (Configuration.Version == "0")
                return; //nothing to do, not even default database file

            var oldVersion = new Version(Configuration.Version);
            var currentVersion = new Version(Version);

            // Migration runs only for a stored version from 2.0 up to below 2.1 that is also older
            // than the running one; for example stored 2.0.5 with 2.3 running migrates, while 1.9
            // or 2.2 return early.
            if (oldVersion < new Version("2.0"))
            {
                //for these versions, database was allways up2date
                return;
            }
            if (oldVersion >= currentVersion)
            {
                //no change in database since last updates, we don't need to check
                return;
            }
            if (oldVersion >= new Version("2.1"))
            {
                //For some time I wrongly set database versionning
                //I thought I did major changes so I updated the minor number
                //that was wrong (2.2.1 database didn't change)
                //I fixed it in 2.3 release.
                //this check is here to prevent well updated database to be reupdated
                //and save some time to clients
                return;
            }

            // The progression window must be loaded before the progress handler can update it
            // through DispatchToUI.
            LoadProgressionWindow();

            UpdateService.DatabaseMigrationProgressChanged += UpdateService_DatabaseMigrationProgressChanged;

            ProgressionWindow.Show();
            // Migration runs off the UI thread, and the caller awaits it so services are not built
            // on a database still being migrated.
            await Task.Run(() =>
            {
                UpdateService.MigrateDatabase();
                DispatchToUI(ProgressionWindow.Hide);
            });
        }

        private void ConfigureUpdateService()
        {
            // Messages handed to the update service for migration progress; their order is the
            // order the service indexes them.
            UpdateService.MigrationStrings = new string[]
            {
                Strings.DatabaseMigration0,
                Strings.DatabaseMigration1,
                Strings.DatabaseMigration2,
                Strings.DatabaseMigration3,
                Strings.DatabaseMigration4,
                Strings.DatabaseMigration5,
                Strings.DatabaseMigration6,
            };
        }

        /// <summary>
        /// Creates the local, common and custom image folders if missing; it must run before the
        /// update service and database use these paths.
        /// </summary>
        public void CheckFolders()
        {
            if (!Directory.Exists(Constants.LOCAL_APP_PATH))
            {
                Directory.CreateDirectory(Constants.LOCAL_APP_PATH);
            }

            if (!Directory.Exists(Constants.COMMON_APP_PATH))
            {
                Directory.CreateDirectory(Constants.COMMON_APP_PATH);
            }

            if (!Directory.Exists(Constants.IMAGES_CUSTOM_PATH))
            {
                Directory.CreateDirectory(Constants.IMAGES_CUSTOM_PATH);
            }
        }

        /// <summary>
        /// With notifications on, the predictions window loses topmost while alerts may show and
        /// regains it afterwards; at startup it is called without notifications, so only a found
        /// update produces an alert.
        /// </summary>
        public async void CheckForUpdateAsync(bool notifications = false)
        {
            if (notifications)
            {
                PredictionsWindow.SetTopmost(false);
            }

            try
            {
                if (await UpdateService.CheckForNewerVersion())
                {
                    // The download starts only if the user accepts the alert; a download exception
                    // is reported with an alert instead of escaping.
                    if (AlertUpdateDownload(UpdateService.OnlineVersion.ToString()))
                    {
                        try
                        {
                            UpdateService.Download();
                        }
                        catch
                        {
                            AlertUpdateDownloadError();
                        }
                    }
                }
                else if (notifications)
                {
                    AlertNoUpdate();
                }
            }
            catch (NoConnectionAvailableException)
            {
                if (notifications)
                {
                    AlertNotConnected();
                }
            }

            if (notifications)
            {
                PredictionsWindow.SetTopmost(true);
            }
        }

        /// <summary>
        /// Counts processes sharing this process name on the same machine; more than one means
        /// another instance already runs, so the user is alerted and this one exits.
        /// </summary>
        public virtual void CheckIfAlreadyRunning()
        {
            _log.Info("Check for existing process");

            Process current = Process.GetCurrentProcess();

            if (Process.GetProcessesByName(current.ProcessName, current.MachineName).Length > 1)
            {
                AlertAlreadyRunning();
                Exit();
            }
        }

        /// <summary>
        /// Forgets the shown predictions and releases every key that prediction handling may have
        /// blocked, so Enter, arrows and function keys reach the target application again.
        /// </summary>
        private void ClearPredictions(bool fromApplicationSwitch = false)
        {
            _selectedPrediction = string.Empty;
            _predictions.Clear();

            // When the switch lands on this app's own process the window keeps its list; any other
            // switch or a plain clear empties it.
            if (!(SpyService.IsCurrentProcessPhonoWriter && fromApplicationSwitch))
            {
                PredictionsWindow.Clear();
            }

            DispatchToUI(() =>
            {
                TextProvidersManager.UnblockKeys(EnterKeys);
                TextProvidersManager.UnblockKeys(FunctionKeys);
                TextProvidersManager.UnblockKeys(ArrowKeys);
            });
        }

        /// <summary>
        /// Each member is nulled after release, so a second call skips what was already released.
        /// </summary>
        public virtual void Dispose()
        {
            if (DatabaseService != null)
            {
                DatabaseService.CloseConnection();
                DatabaseService = null;
            }

            if (PredictionsService != null)
            {
                PredictionsService.Dispose();
                PredictionsService = null;
            }

            if (SpyService != null)
            {
                SpyService.Stop();
                SpyService = null;
            }

            if (MainWindow != null)
            {
                MainWindow.Dispose();
                MainWindow = null;
            }

            if (PredictionsWindow != null)
            {
                PredictionsWindow.Dispose();
                PredictionsWindow = null;
            }

            if (ConfigurationWindow != null)
            {
                ConfigurationWindow.Dispose();
                ConfigurationWindow = null;
            }

            if (WordsManagementWindow != null)
            {
                WordsManagementWindow.Dispose();
                WordsManagementWindow = null;
            }

            if (TextLearningWindow != null)
            {
                TextLearningWindow.Dispose();
                TextLearningWindow = null;
            }

            // Save configuration at closing, to ensure that no configuration is lost
            if (Configuration != null)
            {
                // The handler is detached before saving so the save itself cannot trigger a
                // reconfiguration on half-disposed windows.
                Configuration.ConfigurationChanged -= Configuration_Changed;
                Configuration.Save();
                Configuration = null;
            }
        }

        /// <summary>
        /// Hides every window, disposes, then ends the process with exit code 0; callers such as
        /// CheckIfAlreadyRunning rely on it never returning.
        /// </summary>
        public void Exit()
        {
            _log.Info("Closing application...");

            MainWindow?.Hide();
            PredictionsWindow?.Hide();
            ConfigurationWindow?.Hide();
            AboutWindow?.Hide();
            WordsManagementWindow?.Hide();
            TextLearningWindow?.Hide();

            Dispose();

            _log.Info("Bye !");

            Environment.Exit(0);
        }

        /// <summary>
        /// Built on a worker thread. The database service comes first since the controller wraps
        /// it; the spy service and local prediction provider are created only after the managers
        /// and predictions service exist.
        /// </summary>
        private async Task InitializeServices()
        {
            await Task.Run(() =>
            {
                DatabaseService = new DatabaseService(Constants.DATABASE_USER_FILE, LogService);
                DatabaseController = new DatabaseController(DatabaseService);

                LanguagesManager = new LanguagesManager();
                SpeechEnginesManager = new SpeechEnginesManager();
                TextProvidersManager = new TextProvidersManager();
                PredictionsProvidersManager = new PredictionsProvidersManager();
                PredictionsService = new PredictionsService();

                InitializeSpyService();

                LanguagesManager.Initialize();
                // The local provider is registered under the key "localhost" and answers from the
                // predictions service.
                PredictionsProvidersManager.AddProvider("localhost", new LocalProvider(PredictionsService));

            });
        }

        /// <summary>
        /// The spy service and the main window are the two text sources; RegisterTextProviders
        /// needs both, so it runs after InitializeWindows.
        /// </summary>
        private void RegisterTextProviders()
        {
            TextProvidersManager.RegisterProvider(SpyService);
            TextProvidersManager.RegisterProvider(MainWindow);
        }

        /// <summary>
        /// The order below is required: _log must exist before CheckIfAlreadyRunning logs, and the
        /// database check needs the update service and configuration it reads.
        /// </summary>
        public async Task Run()
        {
            _log = new Log(LogService, GetType().Name);
            _log.Info("{0} {1}", Name, Version);
            _log.Info("Starting...");

            CheckIfAlreadyRunning();

            CheckFolders();

            //we could create these objects right away but we need the current version number
            //and configuration file path to prepare Windows Service settings
            //maybe the ordering could change later
            UpdateService = new DesktopUpdateService(LogService, new Version(Version), Constants.CONFIGURATION_FILE, Current.Constants.IMAGES_CUSTOM_PATH, Current.Constants.DATABASE_FILE, Current.Constants.DATABASE_USER_FILE);

            ConfigureUpdateService();

            // These 2 functions have to be called first, especially PreMigration function !!
            // They check and migrate configuration and database files, so next calls are faster and more secured by paths
            UpdateService.PreMigration();
            LoadConfiguration();

            ShowSplashScreen();

            await CheckDatabase();
            await InitializeServices();

            InitializeWindows();

            // Event handlers are attached only after services and windows exist, since every
            // handler touches them.
            RegisterTextProviders();

            UpdateService.PostMigration();

            Configuration.ConfigurationChanged += Configuration_Changed;

            MainWindow.KeyDown += ITextProvider_KeyDown;
            MainWindow.KeyUp += ITextProvider_KeyUp;

            PredictionsWindow.PredictionSelected += PredictionsWindow_PredictionSelected;
            PredictionsWindow.SelectionDidChange += PredictionsWindow_SelectionChanged;

            PredictionsProvidersManager.PredictionsFound += PredictionsProvidersManager_PredictionsFound;

            TextProvidersManager.PunctuationFound += TextProvidersManager_PunctuationFound;
            TextProvidersManager.SeparatorFound += TextProvidersManager_SeparatorFound;
            TextProvidersManager.TextFound += TextProvidersManager_TextFound;

            SpyService.CurrentApplicationChanged += SpyService_CurrentApplicationChanged;
            SpyService.KeyDown += ITextProvider_KeyDown;
            SpyService.KeyUp += ITextProvider_KeyUp;

            CloseSplashScreen();

            ShowWindows();

            // The spy service starts last, once all its handlers are attached.
            SpyService.Start(false);

            if (Configuration.CheckForUpdatesAtStartup)
            {
                CheckForUpdateAsync(false);
            }

            // Storing the running version here is what the next start's CheckDatabase compares
            // against.
            Configuration.Version = Version;
            Configuration.Save();
        }

        /// <summary>
        /// Runs on the UI thread: learns from the choice, then writes it into the active provider.
        /// </summary>
        public void Apply(string prediction)
        {
            DispatchToUI(() =>
            {
                var previousInput = TextProvidersManager.CurrentProvider.GetPreviousWord();

                _log.Debug("Apply [_currentInput : '{0}', _previousInput : '{1}', prediction : '{2}']", _currentInput, previousInput, prediction);

                // Dictionary is 1-based; a setting of 1 selects Languages[0].
                var language = LanguagesManager.Languages[Configuration.Dictionary - 1];

                // The previous-word relationship is only strengthened for predictions that came
                // from typed text or separators, not from the typing buffer.
                if (!String.IsNullOrWhiteSpace(previousInput) && _lastFetchType != FetchTypeEnum.TypingBuffer)
                {
                    PredictionsService.UpdateRelationship(language, previousInput, prediction);
                }

                // Words are looked up in lower case, so applying "Bonjour" updates the count of
                // "bonjour".
                Word word = language.Words.Find(w => w.Text == prediction.ToLower());

                if (word != null)
                {
                    word.Occurrence++;
                    language.Update(word);
                }

                // The provider is activated before Apply so the text goes to the window the user
                // was typing in.
                if (_lastFetchType == FetchTypeEnum.TypingBuffer)
                {
                    TextProvidersManager.CurrentProvider.Activate();
                    TextProvidersManager.CurrentProvider.Apply(_currentInput, prediction);
                }
                else
                {
                    TextProvidersManager.CurrentProvider.Activate();
                    TextProvidersManager.CurrentProvider.Apply(_currentInput, prediction);
                }
            });
        }

        /// <summary>
        /// Unlike the other dialogs the spy service keeps running here.
        /// </summary>
        public virtual void ShowAbout()
        {
            PredictionsWindow.SetTopmost(false);

            AboutWindow.ShowDialog();

            PredictionsWindow.SetTopmost(true);

            TextProvidersManager.CurrentProvider.Activate();
        }

        /// <summary>
        /// The spy service is paused while the modal dialog is open, then resumed, and focus
        /// returns to the provider the user was typing in.
        /// </summary>
        public void ShowConfiguration()
        {
            SpyService.Pause();
            PredictionsWindow.SetTopmost(false);

            ConfigurationWindow.ShowDialog();

            PredictionsWindow.SetTopmost(true);
            SpyService.Resume();

            TextProvidersManager.CurrentProvider.Activate();
        }

        public void ShowTextLearning()
        {
            SpyService.Pause();
            PredictionsWindow.SetTopmost(false);

            TextLearningWindow.ShowDialog();

            PredictionsWindow.SetTopmost(true);
            SpyService.Resume();

            TextProvidersManager.CurrentProvider.Activate();
        }

        public void ShowWordsManagement()
        {
            SpyService.Pause();
            PredictionsWindow.SetTopmost(false);

            WordsManagementWindow.ShowDialog();

            PredictionsWindow.SetTopmost(true);
            SpyService.Resume();

            TextProvidersManager.CurrentProvider.Activate();
        }

        /// <summary>
        /// The predictions window always shows; the editor only when configured.
        /// </summary>
        protected void ShowWindows()
        {
            PredictionsWindow.Show();

            if (Configuration.ShowEditor)
            {
                MainWindow.Show();
            }
        }

        public void TogglePredictionWindow()
        {
            PredictionsWindow.ToggleVisibility();
        }

        #endregion Start Stop

        #region Abstract Methods

        // These methods are interfaces between Shared and Desktop or MobileiOS UI

        protected abstract void AlertAlreadyRunning(String message);
        /// <summary>
        /// Passes the localized already-running message to the platform alert.
        /// </summary>
        private void AlertAlreadyRunning()
        {
            AlertAlreadyRunning(Strings.AlertAlreadyRunning);
        }

        protected abstract void AlertNotConnected();
        protected abstract void AlertNoUpdate();

        protected abstract void AlertReinstall(String message);
        /// <summary>
        /// Passes the localized reinstall message to the platform alert.
        /// </summary>
        private void AlertReinstall()
        {
            AlertReinstall(Strings.AlertReinstall);
        }

        protected abstract void AlertUpdateDownloadError();

        protected abstract bool AlertUpdateDownload(String onlineVersion);
        protected abstract void CloseSplashScreen();
        /// <summary>
        /// Every window and provider call from background tasks or event handlers goes through this
        /// so it runs on the UI thread.
        /// </summary>
        protected abstract void DispatchToUI(Action action);
        protected abstract void InitializeSpyService();
        protected abstract void InitializeWindows();
        protected abstract void LoadConfiguration();
        protected abstract void LoadProgressionWindow();
        protected abstract void OnCrash();
        protected abstract void OnLanguageError();
        protected abstract void ShowSplashScreen();
        protected abstract void UpdateStartup();

        #endregion Abstract Methods

        #region Abstract Static Properties and Static Properties

        /// <summary>
        /// Settings source; the handlers below read it on every event and Dispose saves it.
        /// </summary>
        public abstract IConfiguration Configuration { get; protected set; }
        public abstract String Version { get; }
        public abstract Constants Constants { get; }

        #endregion Abstract Static Properties and Static Properties

        #region Abstract Properties

        #region WindowsAbstractProperty

        public abstract IWindow AboutWindow { get; protected set; }
        public abstract IWindow ConfigurationWindow { get; protected set; }
        public abstract IProgressionWindow ProgressionWindow { get; protected set; }
        public abstract IMainWindow MainWindow { get; protected set; }
        public abstract IPredictionsWindow PredictionsWindow { get; protected set; }
        public abstract IWindow TextLearningWindow { get; protected set; }
        public abstract IWindow WordsManagementWindow { get; protected set; }
        #endregion

        #endregion Abstract Properties


        /// <summary>
        /// Static access to the running instance, assigned by the constructor.
        /// </summary>
        public static App Current { get; protected set; }

        public String Name
        {
            get => "PhonoWriter";
        }

        public DatabaseController DatabaseController { get; private set; }
        public LanguagesManager LanguagesManager { get; private set; }
        public SpeechEnginesManager SpeechEnginesManager { get; private set; }
        public PredictionsProvidersManager PredictionsProvidersManager { get; private set; }
        public TextProvidersManager TextProvidersManager { get; private set; }

        public LogService LogService { get; protected set; }
        public DatabaseService DatabaseService { get; set; }
        public PredictionsService PredictionsService { get; protected set; }
        /// <summary>
        /// Watches other applications for keys, typed text and application switches; registered as
        /// a text provider.
        /// </summary>
        public Services.SpyService.SpyService SpyService { get; protected set; }
        public DesktopUpdateService UpdateService { get; protected set; }

        public List<int> ArrowKeys { get; private set; }
        public List<int> EnterKeys { get; private set; }
        public List<int> FunctionKeys { get; private set; }


        #region Events

        /// <summary>
        /// Reapplies settings after any configuration change: startup entry, voice, current
        /// language (1-based Dictionary), editor visibility and prediction window fonts and
        /// shortcut display.
        /// </summary>
        protected void Configuration_Changed(object sender, EventArgs e)
        {
            UpdateStartup();

            if (SpeechEnginesManager.CurrentEngine != null)
            {
                SpeechEnginesManager.CurrentEngine.SetVoiceToUse(Configuration.VoiceName);
            }

            LanguagesManager.CurrentLanguage = LanguagesManager.Languages[Configuration.Dictionary - 1];

            if (Configuration.ShowEditor)
            {
                MainWindow.Show();
            }
            else
            {
                MainWindow.Hide();
            }

            PredictionsWindow.DefinitionsFont = Configuration.DefinitionsFont;
            PredictionsWindow.DefinitionsFontSize = Configuration.DefinitionsFontSize;
            PredictionsWindow.PredictionsFont = Configuration.PredictionsFont;
            PredictionsWindow.PredictionsFontSize = Configuration.PredictionsFontSize;
            PredictionsWindow.Shortcuts = Configuration.UseFunctionButtons;
        }

        protected void PredictionsWindow_PredictionSelected(object sender, string prediction)
        {
            Apply(prediction);
        }

        /// <summary>
        /// When audition is on, each selection is spoken after a 200 ms pause; if another selection
        /// arrives within that pause, the earlier task returns without speaking.
        /// </summary>
        protected void PredictionsWindow_SelectionChanged(object sender, String prediction)
        {
            if (Configuration.PredictionsAudition)
            {
                if (_predictionIsSelected)
                {
                    _selectedPrediction = prediction;

                    //Introduce 200ms lag to stop speech spam when typing long word with fast predictions
                    Task.Delay(200).ContinueWith(task =>
                    {
                        // Example: selecting "maison" then "maisons" within 200 ms leaves only
                        // "maisons" spoken.
                        if (_selectedPrediction != prediction)
                            return;

                        DispatchToUI(() =>
                        {
                            // Any speech in progress is stopped so spoken predictions never
                            // overlap.
                            if (SpeechEnginesManager.CurrentEngine.IsPlaying)
                            {
                                SpeechEnginesManager.CurrentEngine.Stop();
                            }

                            var language = LanguageUtil.ConvertLanguageToString(Configuration.Dictionary, true);
                            SpeechEnginesManager.CurrentEngine.Speak(prediction, language, Configuration.VoiceVolume, Configuration.VoiceSpeed);
                        });
                    });
                }
                else
                {
                    _predictionIsSelected = true;
                }
            }
        }

        // This function contains the main logic on predictions handling
        private void PredictionsProvidersManager_PredictionsFound(object sender, PredictionsFoundArgs e)
        {
            // Moves the window after the caret when configured, then clears it before the new
            // list.
            if (Configuration.FollowCaret)
            {
                SpyService.GetTextPositionAsync();
            }

            _predictionIsSelected = false;
            DispatchToUI(PredictionsWindow.Clear);

            // Using Linq for concatening predictions lists from different predictions plugins
            List<String> predictions = e.Predictions.Distinct().ToList();

            // With this option, only predictions whose word has an image id above zero are kept;
            // matching is on exact text, so case must match the stored word.
            if (Configuration.PictographicHidePictureless)
            {
                var illustratedPredictions = new List<string>();
                var words = LanguagesManager.GetLanguage(Configuration.Dictionary).Words;

                for (var i = 0; i < predictions.Count; i++)
                {
                    var word = words.Where(w => w.Text == predictions[i]);
                    if (word.Any() && word.First().Image > 0)
                    {
                        illustratedPredictions.Add(predictions[i]);
                    }
                }

                predictions = illustratedPredictions;
            }

            String previousWord = "";

            // Read on the UI thread; an empty previous word signals the start of a text for the
            // capitalization rule.
            DispatchToUI(() =>
            {
                previousWord = TextProvidersManager.CurrentProvider.GetPreviousWord().ToLowerInvariant();
            });

            // Capitalizes every prediction when the typed input starts upper case, or at the start
            // of a text outside typing-buffer fetches; each prediction must be non-empty since its
            // first character is read.
            if ((!string.IsNullOrWhiteSpace(e.Input) && Char.IsUpper(e.Input[0]))
                || (previousWord == "" && _lastFetchType != FetchTypeEnum.TypingBuffer))
            {
                predictions = predictions.Select(s => Char.ToUpper(s[0]) + s.Substring(1)).ToList();
            }

            // Deduplicated again because capitalizing can merge entries, for example "paris" and
            // "Paris" both becoming "Paris".
            predictions = predictions.Distinct().ToList();

            _predictions = predictions;

            // Enter, function and arrow keys are intercepted only while predictions exist and
            // their option is on; otherwise they pass through to the target application.
            DispatchToUI(() =>
            {
                PredictionsWindow.SetPredictions(predictions);

                if (HasPredictions && Configuration.UseReturnButton)
                {
                    TextProvidersManager.BlockKeys(EnterKeys);
                }
                else
                {
                    TextProvidersManager.UnblockKeys(EnterKeys);
                }

                if (HasPredictions && Configuration.UseFunctionButtons)
                {
                    TextProvidersManager.BlockKeys(FunctionKeys);
                }
                else
                {
                    TextProvidersManager.UnblockKeys(FunctionKeys);
                }

                if (HasPredictions && Configuration.UseArrowKeys)
                {
                    TextProvidersManager.BlockKeys(ArrowKeys);
                }
                else
                {
                    TextProvidersManager.UnblockKeys(ArrowKeys);
                }
            });
        }

        #region SpyService Events

        /// <summary>
        /// Switching application invalidates predictions made for the previous window.
        /// </summary>
        protected void SpyService_CurrentApplicationChanged(object sender, EventArgs e)
        {
            ClearPredictions(true);
        }

        #endregion

        #region Text and Keys Listeners

        /// <summary>
        /// Any key stops current speech. With arrow navigation on and Shift held, Up and Down move
        /// the selection in the predictions window.
        /// </summary>
        protected void ITextProvider_KeyDown(object sender, int key)
        {
            if (SpeechEnginesManager.CurrentEngine.IsPlaying)
            {
                SpeechEnginesManager.CurrentEngine.Stop();
            }

            if (Configuration.UseArrowKeys && SpyService.ShiftKeyIsDown()) //if configuration allow use of arrows to navigate in predictions
            {
                if (key == KeyUp)
                {
                    PredictionsWindow.SelectPrevious();
                }
                else if (key == KeyDown)
                {
                    PredictionsWindow.SelectNext();
                }
            }
        }

        /// <summary>
        /// Shift plus Enter applies the selected prediction, Escape alone clears, and an F-key
        /// applies the prediction at its index.
        /// </summary>
        protected void ITextProvider_KeyUp(object sender, int key)
        {
            if (Configuration.UseReturnButton && EnterKeys.Contains(key) && HasPredictions && SpyService.ShiftKeyIsDown())
            {
                Apply(PredictionsWindow.SelectedPrediction);
            }
            else if (key == KeyEscape && !SpyService.OptionKeyIsDown())//if escape key is pressed, clear current predictions
            {
                ClearPredictions();
            }
            else
            {
                if (Configuration.UseFunctionButtons && FunctionKeys.Contains(key))
                {
                    int index = FunctionKeys.IndexOf(key);

                    // With three predictions, F1 to F3 apply them and F4 to F12 do nothing.
                    if (index < _predictions.Count)
                    {
                        Apply(_predictions[index]);
                    }
                }
            }
        }

        /// <summary>
        /// Punctuation ends the current word, so predictions are dropped.
        /// </summary>
        protected void TextProvidersManager_PunctuationFound(object sender, EventArgs e)
        {
            Console.WriteLine("TextProvidersManager_PunctuationFound");
            ClearPredictions();
        }

        /// <summary>
        /// A separator ends the word: the input is reset and, if next-word prediction is on, a
        /// request is made from the previous word and sentence only.
        /// </summary>
        protected void TextProvidersManager_SeparatorFound(object sender, SeparatorFoundArgs e)
        {
            Console.WriteLine("TextProvidersManager_SeparatorFound");

            _currentInput = string.Empty;
            ClearPredictions();

            if (!Configuration.NextWordPredictionActivated)
                return;

            //This looks odd, because fired twice in a row for every keypress (With emtpy and empty+separator inputs)

            if (_lastFetchType == FetchTypeEnum.TypingBuffer)
                return;

            _previousInput = e.PreviousWord;

            _context = TextProvidersManager.CurrentProvider.GetCurrentSentence();

            //Predictions based on previous word relationship
            PredictionsProvidersManager.Request(_previousInput, _context, "",
                (LanguagesEnum)Configuration.Dictionary,
                0,
                0,
                0,
                Configuration.NextWordPredictionsNumber);

            // Marked as Separator after the request so a following separator event with a
            // typing-buffer fetch type is not treated as the same case.
            _lastFetchType = FetchTypeEnum.Separator;
        }


        #endregion

        #region Update Service events

        /// <summary>
        /// Logs each progress step with two decimals and forwards it to the progression window on
        /// the UI thread.
        /// </summary>
        private void UpdateService_DatabaseMigrationProgressChanged(double progression,
            string message)
        {
            _log.Info("{0} : {1:0.00}%", message, progression);
            DispatchToUI(() => ProgressionWindow.Update(progression, message));
        }

        #endregion

        /// <summary>
        /// Called for each text change: may schedule reading, moves the window with the caret, and
        /// requests predictions when the text differs from the last one seen.
        /// </summary>
        protected void TextProvidersManager_TextFound(object sender, TextFoundArgs e)
        {
            if (Configuration.Reading && !SpyService.IsUsingBufferFallBack())
            {
                // If no action for 600 milliseconds, read the text
                Task.Run(() =>
                {
                    Thread.Sleep(600);
                    if (_currentInput != e.Text)
                    {
                        return;
                    }
                    if (e.Text == _lastReadText)
                    {
                        return;
                    }

                    DispatchToUI(() =>
                    {
                        if (SpeechEnginesManager.CurrentEngine.IsPlaying)
                        {
                            SpeechEnginesManager.CurrentEngine.Stop();
                        }

                        _lastReadText = e.Text;

                        var language = LanguageUtil.ConvertLanguageToString(Configuration.Dictionary, true);
                        SpeechEnginesManager.CurrentEngine.Speak(e.Text, language, Configuration.VoiceVolume, Configuration.VoiceSpeed);
                    });
                });
            }

            if (Configuration.FollowCaret && !SpyService.IsUsingBufferFallBack())
            {
                SpyService.GetTextPositionAsync();
            }

            if (_currentInput != e.Text)
            {
                // Each kind contributes only when enabled, and classic and phonetic also need a
                // minimum length; with classic count 5 and minimum 2, "b" asks for 0 and "bo" for
                // 5. The total equals the classic count, so fuzzy is not length-gated but also not
                // counted in it.
                int classicPredictionsNumber = (Configuration.ClassicPredictionActivated && e.Text.Length >= Configuration.ClassicPredictionsMinCharNumber) ? Configuration.ClassicPredictionsNumber : 0;
                int fuzzyPredictionNumber = (Configuration.FuzzyPredictionActivated) ? Configuration.FuzzyPredictionNumber : 0;
                int phoneticPredictionNumber = (Configuration.PhoneticPredictionActivated && e.Text.Length >= Configuration.PhoneticMinCharNumber) ? Configuration.PhoneticPredictionNumber : 0;
                int totalPredictionNumber = classicPredictionsNumber;

                string previousWord = TextProvidersManager.CurrentProvider.GetPreviousWord();
                string context = TextProvidersManager.CurrentProvider.GetCurrentSentence();

                // Stored before the request so the predictions handler sees the fetch type of this
                // text.
                _lastFetchType = e.FetchType;

                PredictionsProvidersManager.Request(
                    previousWord,
                    context,
                    e.Text,
                    (LanguagesEnum)Configuration.Dictionary,
                    classicPredictionsNumber,
                    fuzzyPredictionNumber,
                    phoneticPredictionNumber,
                    totalPredictionNumber
                );
            }

            // Updated after the request so the change check above compares with the previous text,
            // and the delayed reading task sees the newest text.
            _currentInput = e.Text;
        }


        #endregion

        #region Properties

        /// <summary>
        /// True while any prediction is shown; key blocking and Shift plus Enter depend on it.
        /// </summary>
        private bool HasPredictions
        {
            get => _predictions.Count > 0;
        }

        #endregion
    }
}
