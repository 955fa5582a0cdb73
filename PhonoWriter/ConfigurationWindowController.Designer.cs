using System.CodeDom.Compiler;
using Foundation;

namespace Jalmebex.PhonoWriter.Mac
{
	[Register("ConfigurationWindowController")]
	partial class ConfigurationWindowController
	{
		#region Designer Methods (Remove when Designer is updated)

		protected override void Dispose (bool disposing)
		{
			Window.WillClose -= Window_WillClose;

			ReleaseDesignerOutlets ();
            base.Dispose (disposing);
		}

		void ReleaseDesignerOutlets ()
		{
		}

		#endregion
	}
}
