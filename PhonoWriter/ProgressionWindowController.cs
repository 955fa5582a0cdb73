/*
 * Implements IProgressionWindow by passing message and progress to its ProgressionViewController
 * and by showing or hiding the window.
 */
using System;
using AppKit;
using Foundation;
using Jalmebex.PhonoWriter.Shared.Windows;

namespace Jalmebex.PhonoWriter.Mac
{
	[Register("ProgressionWindowController")]
	public class ProgressionWindowController : NSWindowController, IProgressionWindow
	{
		ProgressionViewController View => ContentViewController as ProgressionViewController;

		public string Message
		{
			get
			{
				return View.Message;
			}
			set
			{
				View.Message = value;
			}
		}

		public double Value
		{
			get
			{
				return View.Value;
			}
			set
			{
				View.Value = value;
			}
		}

		public ProgressionWindowController(IntPtr handle) : base(handle)
		{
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
			// Behaves like Show: the window opens without a modal session, so the caller is not
			// blocked.
			ShowWindow(this);
		}

		/// <summary>
		/// Has no effect for this window.
		/// </summary>
		public void ToggleVisibility()
		{			
		}

		public void Update(double progression, string message)
		{
			View.Update(progression, message);
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
