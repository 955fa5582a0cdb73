using System;
using AppKit;
using Foundation;

namespace Jalmebex.PhonoWriter.Mac
{
    public class ProvidersTableDelegate : NSTableViewDelegate
    {
        private const string CellIdentifier = "Providers";

        public ProvidersTableDataSource DataSource;

        public EventHandler<string> ProviderSelected;

        public ProvidersTableDelegate(
            ProvidersTableDataSource datasource
        )
        {
            DataSource = datasource;
        }

        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            var txtView = (NSTextField)tableView.MakeView(CellIdentifier, this);
            if (txtView == null)
            {
                txtView = new NSTextField();
                txtView.Identifier = CellIdentifier;
                txtView.Bordered = false;
                txtView.Selectable = false;
                txtView.Editable = false;
            }

            txtView.StringValue = DataSource.Providers[(int)row];

            return txtView;
        }

        public override void SelectionDidChange(NSNotification notification)
        {
            var tableView = notification.Object as NSTableView;
            var index = (int)tableView.SelectedRow;
            if (index >= 0 && index < DataSource.Providers.Count)
            {
                ProviderSelected?.Invoke(this, DataSource.Providers[index]);
            }
        }
    }
}
