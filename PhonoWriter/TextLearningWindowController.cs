/*
 * Hosts the text learning view in a window that can run modally. Closing the window clears the
 * typed text and ends any modal session begun by ShowDialog.
 */
using System;
using AppKit;
using Foundation;
using Jalmebex.PhonoWriter.Shared.Windows;
using ObjCRuntime;

namespace Jalmebex.PhonoWriter.Mac
{
	[Register("TextLearnerWindowController")]
	public class TextLearningWindowController : NSWindowController, IWindow
	{
		public TextLearningViewController View { get; private set; }

		public TextLearningWindowController(IntPtr handle) : base(handle)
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
			NSApplication.SharedApplication.RunModalForWindow(Window);
		}

		public void ToggleVisibility()
		{

		}

		public override void WindowDidLoad()
		{
			// Cached once here, so View is null until the window has loaded.
			View = ContentViewController as TextLearningViewController;

			Window.WillClose += Window_WillClose;
		}

		private void Window_WillClose(object sender, EventArgs e)
		{
			View.Reset();

			// Pairs with the RunModalForWindow call in ShowDialog.
			NSApplication.SharedApplication.StopModal();
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
