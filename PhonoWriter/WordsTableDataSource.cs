using System;
using AppKit;
using Foundation;
using Jalmebex.PhonoWriter.Core.Database.Models;
using System.Collections.Generic;

namespace Jalmebex.PhonoWriter.Mac
{
    public class WordsTableDataSource : NSObject, INSTableViewDataSource
    {
		public List<Word> Words = new List<Word>();

		[Export("numberOfRowsInTableView:")]
		public nint GetRowCount(NSTableView tableView)
		{
			return Words.Count;
		}
	}
}
