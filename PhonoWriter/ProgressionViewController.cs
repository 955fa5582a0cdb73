/*
 * Displays a message and a progress value in a progress panel; the window controller forwards its
 * Message, Value and Update calls here.
 */
using System;
using AppKit;
using Foundation;

namespace Jalmebex.PhonoWriter.Mac
{
	[Register("ProgressionViewController")]
	public class ProgressionViewController : NSViewController
	{
		public string Message
		{
			get
			{
				return TextField.StringValue;
			}
			set
			{
				TextField.StringValue = value;
				// Layout runs right after the change so the new text is laid out at once.
				TextField.Layout();
			}
		}

		public double Value
		{
			get
			{
				return ProgressIndicator.DoubleValue;
			}
			set
			{
				ProgressIndicator.DoubleValue = value;
				ProgressIndicator.Layout();
			}
		}

		[Outlet]
		NSProgressIndicator ProgressIndicator { get; set; }

		[Outlet]
		NSTextField TextField { get; set; }
		
		public ProgressionViewController(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Sets the message before the value.
		/// </summary>
		public void Update(double progression, string message)
		{
			Message = message;
			Value = progression;
		}

		/// <summary>
		/// Disposes each outlet and sets it to null; the null checks make a second call do nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (TextField != null)
			{
				TextField.Dispose();
				TextField = null;
			}

			if (ProgressIndicator != null)
			{
				ProgressIndicator.Dispose();
				ProgressIndicator = null;
			}
		}
	}
}
