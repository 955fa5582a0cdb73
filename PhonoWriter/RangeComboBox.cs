using System;
using Foundation;
using AppKit;

namespace Jalmebex.PhonoWriter.Mac
{
	[Register ("RangeComboBox")]
	public class RangeComboBox : NSComboBox
	{
		public RangeComboBox (IntPtr handle) : base (handle)
		{
		}
		void ReleaseDesignerOutlets ()
		{
		}
    }
}
