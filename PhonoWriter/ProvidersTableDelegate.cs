using System;
using AppKit;
using Foundation;

namespace Jalmebex.PhonoWriter.Mac
{
    public class ProvidersTableDelegate : NSTableViewDelegate
    {
        private const string CellIdentifier = "Providers";

        public ProvidersTableDataSource DataSource;

        public EventHandler<string> PredictionSelected;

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
            var TableView = notification.Object as NSTableView;
            var index = (int)TableView.SelectedRow;
            if (index >= 0 && index < DataSource.Providers.Count)
            {
                var selected = DataSource.Providers[index];

                PredictionSelected?.Invoke(this, selected);
            }
        }
    }
}
