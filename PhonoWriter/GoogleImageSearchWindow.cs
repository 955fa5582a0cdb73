using System;
using AppKit;
using Foundation;

namespace Jalmebex.PhonoWriter.Mac
{
	[Register("GoogleImageSearchWindow")]
	public class GoogleImageSearchWindow : NSWindowController
	{
		public GoogleImageSearchWindow(IntPtr handle) : base(handle)
		{
		}

		public override void WindowDidLoad()
		{
			base.WindowDidLoad();

			Window.WillClose += (sender, e) => NSApplication.SharedApplication.StopModal();
		}
	}
}
