/*
 * Shows and hides the splash window through IWindow. ShowDialog just calls Show, so it never
 * blocks, and ToggleVisibility does nothing.
 */
using System;
using AppKit;
using Foundation;
using Jalmebex.PhonoWriter.Shared.Windows;

namespace Jalmebex.PhonoWriter.Mac
{
	[Register("SplashScreenWindowController")]
	public class SplashScreenWindowController : NSWindowController, IWindow
	{
		public SplashScreenWindowController(IntPtr handle) : base(handle)
		{
		}

		public void Hide()
		{
			Window.OrderOut(this);
		}

		public void Show()
		{
			Window.MakeKeyAndOrderFront(this);
		}

		public void ShowDialog()
		{
			Show();
		}

		public void ToggleVisibility()
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
