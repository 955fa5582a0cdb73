using AppKit;
using Foundation;
using System;

namespace Jalmebex.PhonoWriter.Mac.Windows
{
    [Register("MainViewController")]
    public class MainViewController : NSViewController
    {
        #region Constructors
        public MainViewController(IntPtr handle)
            : base(handle)
        {
        }
        #endregion

        [Outlet]
        public PWTextView Editor { get; set; }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            var configuration = App.Current.Configuration;
            Editor.SetGlobalFont(NSFont.FromFontName(configuration.Font, configuration.FontSize));
        }
    }
}
