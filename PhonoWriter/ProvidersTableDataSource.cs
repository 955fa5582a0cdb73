/*
 * Reports a table's row count from the public Providers list; it supplies no cell content itself.
 */
using AppKit;

using System.Collections.Generic;

namespace Jalmebex.PhonoWriter.Mac
{
    public class ProvidersTableDataSource : NSTableViewDataSource
    {
        public List<string> Providers = new List<string>();

        public override nint GetRowCount(NSTableView tableView)
        {
            return Providers.Count;
        }
    }
}
