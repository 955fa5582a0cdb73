/*
 * Controls the words manager window. After the window loads it hands the window to the
 * WordsManagerViewController content and hooks WillClose. On close, that handler saves pending
 * edits, resets the view and stops the application's current modal session, which ends ShowDialog.
 */
using System;
using AppKit;
using Foundation;
using Jalmebex.PhonoWriter.Core;
using Jalmebex.PhonoWriter.Shared;
using Jalmebex.PhonoWriter.Shared.Windows;
using System.Xml.Serialization;

namespace Jalmebex.PhonoWriter.Mac
{
    [Register("WordsManagerWindowController")]
    public class WordsManagerWindowController : NSWindowController, IWindow
    {
        private WordsManagerViewController view;

        public WordsManagerWindowController(IntPtr handle) : base(handle)
        {
        }

        protected override void Dispose(bool disposing)
        {
            ReleaseDesignerOutlets();
            base.Dispose(disposing);
        }

        public void Hide()
        {
            Window.OrderOut(this);
        }

        public void Show()
        {
            ShowWindow(this);
        }

        public void ShowDialog()
        {
            // Blocks until StopModal is called, which Window_WillClose does when the window
            // closes.
            NSApplication.SharedApplication.RunModalForWindow(Window);
        }

        public void ToggleVisibility()
        {

        }

        public override void WindowDidLoad()
        {
            // Exceptions here, such as a content controller of another type leaving view null, are
            // only written to the console.
            try
            {
                view = ContentViewController as WordsManagerViewController;
                view.Window = Window;
                Window.WillClose += Window_WillClose;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        private void Window_WillClose(object sender, EventArgs e)
        {
            // Save must come before Reset, since Reset discards the queued word and alternative
            // edits without writing them.
            view.Save();
            view.Reset();

            NSApplication.SharedApplication.StopModal();
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
