/*
 * An AppKit window for the about box. Once its nib is loaded, it takes the shared background
 * colour and writes the bundle version into its version text field.
 */
using AppKit;
using Foundation;
using System;


namespace Jalmebex.PhonoWriter.Mac
{
	[Register ("AboutWindow")]
	public class AboutWindow : NSWindow
	{
		#region Constructors

		public AboutWindow (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AboutWindow (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib();
            BackgroundColor = ((Constants)App.Current.Constants).COLOR;
            // The bundle's CFBundleVersion value is inserted into the localized Version format
            // string. This runs in AwakeFromNib because the VersionTextField outlet is connected
            // only after the nib is loaded.
            VersionTextField.Cell.Title = string.Format(Jalmebex.PhonoWriter.Shared.Resources.Strings.Version, NSBundle.MainBundle.InfoDictionary[new NSString("CFBundleVersion")]);


        }
        #endregion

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
