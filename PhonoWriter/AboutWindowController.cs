/*
 * Wraps the about window in the shared IWindow interface so the shared application code can show,
 * hide or run it modally. Show and Hide work without blocking. ShowDialog starts a modal loop that
 * ends only when the window's WillClose handler, hooked up in WindowDidLoad, calls StopModal.
 * Dispose releases the designer outlet before the base controller disposes.
 */
using AppKit;
using Foundation;
using Jalmebex.PhonoWriter.Shared.Windows;
using System;
using System.Timers;

namespace Jalmebex.PhonoWriter.Mac
{
    [Register("AboutWindowController")]
    public class AboutWindowController : NSWindowController, Jalmebex.PhonoWriter.Shared.Windows.IWindow
    {

        public new AboutWindow Window { get { return (AboutWindow)base.Window; } }

        #region Constructors
        [Export("initWithCoder:")]
        public AboutWindowController(NSCoder coder)
            : base(coder)
        {
        }

        public AboutWindowController(IntPtr handle)
            : base(handle)
        {
        }

        /// <summary>
        /// Loads the nib named AboutWindow. App builds the about controller this way instead of
        /// through the storyboard.
        /// </summary>
        public AboutWindowController()
          : base("AboutWindow")
        {

        }
        #endregion

        /// <summary>
        /// The outlet is disposed and cleared first, so the base disposal never sees a live text
        /// field reference.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ReleaseDesignerOutlets();
            base.Dispose(disposing);
        }

        public void Hide()
        {
            // OrderOut only takes the window off screen. It is not closed, so WillClose does not
            // fire and no modal loop is stopped.
            Window.OrderOut(this);
        }

        public void Show()
        {
            this.ShowWindow(this);
        }

        public void ShowDialog()
        {
            // Blocks the caller in a modal session until Window_WillClose calls StopModal.
            NSApplication.SharedApplication.RunModalForWindow(Window);
        }

        public void ToggleVisibility()
        {
        }

        public override void WindowDidLoad()
        {

            base.WindowDidLoad();
            // Hooked up once the window exists. Without it, closing the window would leave
            // RunModalForWindow running.
            Window.WillClose += Window_WillClose;
        }

        private void Window_WillClose(object sender, EventArgs e)
        {
            // Ends whatever modal session is running. It is called on every close, including
            // closes of a window shown with Show.
            NSApplication.SharedApplication.StopModal();
        }

        [Outlet]
        AppKit.NSTextField VersionTextField { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (VersionTextField != null)
            {
                VersionTextField.Dispose();
                VersionTextField = null;
            }
        }
    }
}
