/*
 * Application delegate. It creates the shared App when the delegate is constructed and runs it
 * once launching finishes. Menu selectors exported to Objective-C are forwarded to App methods for
 * the about, configuration, text learning, words management, update and prediction-toggle
 * commands. On termination it calls App.Exit.
 */
using AppKit;
using Foundation;

namespace Jalmebex.PhonoWriter.Mac
{
    [Register("AppDelegate")]
    public class AppDelegate : NSApplicationDelegate
    {
        public App App { get; private set; }
        public AppDelegate()
        {
            // App exists before launch finishes, so no menu action finds it missing.
            App = new App();
        }

        [Export("applicationDidFinishLaunching:")]
        public override void DidFinishLaunching(Foundation.NSNotification notification)
        {
            App.Run();
            // Forces the Aqua appearance for the whole application after App.Run returns.
            NSApplication.SharedApplication.Appearance = NSAppearance.GetAppearance(NSAppearance.NameAqua);
        }  

        /// <summary>
        /// The exported selector string is what menu items bind to. The C# method name can change,
        /// but the selector must keep matching.
        /// </summary>
        [Export("showAboutWindow:")]
        public void ShowAboutWindow(NSObject sender)
        {
            App.ShowAbout();
        }

        [Export("showConfiguration:")]
        public void ShowConfiguration(NSObject sender)
        {
            App.ShowConfiguration();
        }

        [Outlet]
        AppKit.NSFontManager fontManager { get; set; }

        [Outlet]
        Foundation.NSUndoManager UndoManager { get; set; }

        [Export("showTextLearner:")]
        public void ShowTextLearner(NSObject sender)
        {
            App.ShowTextLearning();
        }
        [Export("showWordsManager:")]
        public void ShowWordsManager(NSObject sender)
        {
            App.ShowWordsManagement();
        }

        [Export("update:")]
        public void Update(NSObject sender)
        {
            // The returned task is not awaited, so the menu action returns at once.
            App.CheckForUpdateAsync(true);
        }

        /// <summary>
        /// Menu items bind to the capitalised selector, which differs from the method name.
        /// </summary>
        [Export("TogglePredictionVisibility:")]
       public void togglePredictionVisibility(NSObject sender)
        {
            App.TogglePredictionWindow();
        }

        [Outlet]
        AppKit.NSMenuItem menuItemTogglePredictionVisibility { get; set; }

        public override void WillTerminate(Foundation.NSNotification notification)
        {
            // Lets the shared application shut down as macOS terminates the process.
            App.Exit();        
        }

        /// <summary>
        /// Disposes each designer outlet that is set and clears the reference.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (fontManager != null)
            {
                fontManager.Dispose();
                fontManager = null;
            }

            if (menuItemTogglePredictionVisibility != null)
            {
                menuItemTogglePredictionVisibility.Dispose();
                menuItemTogglePredictionVisibility = null;
            }

            if (UndoManager != null)
            {
                UndoManager.Dispose();
                UndoManager = null;
            }
        }
    }
}
