using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using Jalmebex.PhonoWriter.Shared.Predictions.Providers;

namespace Jalmebex.PhonoWriter.Mac
{
	[Register ("ProvidersTableView")]
	public class ProvidersTableView : NSTableView
	{
		public ProvidersTableView (IntPtr handle) : base (handle)
		{
		}
		void ReleaseDesignerOutlets ()
		{
		}

	}
}
