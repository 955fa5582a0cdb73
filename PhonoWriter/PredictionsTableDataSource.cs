/*
 * Reports row counts for a predictions table from the public Predictions list, which
 * PredictionsTableDelegate reads for cell text.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;

namespace Jalmebex.PhonoWriter.Mac
{
    public class PredictionsTableDataSource : NSTableViewDataSource
    {
        public List<string> Predictions = new List<string>();

        [Export("numberOfRowsInTableView:")]
        public override nint GetRowCount(NSTableView tableView)
        {
            return Predictions.Count;
        }
    }
}
