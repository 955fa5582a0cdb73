using System;
using AppKit;
using Foundation;
using Jalmebex.PhonoWriter.Core.Database.Models;
using System.Collections.Generic;

namespace Jalmebex.PhonoWriter.Mac
{
    public class WordsAlternativeTableDataSource : NSObject, INSTableViewDataSource
    {
		public List<Alternative> Alternatives = new List<Alternative>();

		[Export("numberOfRowsInTableView:")]
		public nint GetRowCount(NSTableView tableView)
		{
			return Alternatives.Count;
		}
	}
}
