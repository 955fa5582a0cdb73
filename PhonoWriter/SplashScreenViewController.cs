/*
 * Holds the splash screen's status text field outlet, released with the usual dispose-and-null
 * pattern.
 */
using System;

using AppKit;
using Foundation;

namespace Jalmebex.PhonoWriter.Mac
{
	[Register("SplashScreenViewController")]
	public class SplashScreenViewController : NSViewController
	{
		[Outlet]
		NSTextField StatusTextField { get; set; }

		public SplashScreenViewController(IntPtr handle) : base(handle)
		{
		}

		void ReleaseDesignerOutlets()
		{
			if (StatusTextField != null)
			{
				StatusTextField.Dispose();
				StatusTextField = null;
			}
		}
	}
}
