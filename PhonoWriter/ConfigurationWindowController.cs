using System;

using Foundation;
using AppKit;
using Jalmebex.PhonoWriter.Shared.Windows;

namespace Jalmebex.PhonoWriter.Mac
{
	public partial class ConfigurationWindowController : NSWindowController, IWindow
	{
		public ConfigurationViewController View
		{
			get
			{
				// Null when the content view controller is of another type.
				return ContentViewController as ConfigurationViewController;
			}
		}

		#region Constructors

		// Called when created from unmanaged code
		public ConfigurationWindowController(IntPtr handle) : base(handle)
		{
		}

		#endregion

		#region Public Methods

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
			// Blocks until StopModal runs, which happens when the window closes.
			NSApplication.SharedApplication.RunModalForWindow(Window);
		}

		public void ToggleVisibility()
		{
		}

        private void Window_WillClose(object sender, EventArgs e)
        {
            View.Save();
            // Ends the loop started by RunModalForWindow in ShowDialog, so closing the window
            // returns control to that caller.
            NSApplication.SharedApplication.StopModal();
        }

		#endregion

		#region Override Methods

		public override void WindowDidLoad()
		{
			base.WindowDidLoad();

			// Implement this method to handle any initialization after your window controller's window has been loaded from its nib file.
			Window.WillClose += Window_WillClose;
		}

		#endregion
	}
}
