/*
 * Builds the label views of a predictions table and reports selection. Cell text comes from the
 * shared data source's Predictions list, optionally prefixed with a function-key hint. Each
 * selection that lands on a row inside the list is raised through SelectionChanging with the bare
 * prediction text, without that prefix.
 */
using System;
using AppKit;
using Foundation;

namespace Jalmebex.PhonoWriter.Mac
{
    public class PredictionsTableDelegate : NSTableViewDelegate
    {
        private int index = 0;

        public PredictionsTableDataSource DataSource;

        public NSFont Font;

        public EventHandler<string> SelectionChanging;

        public bool Shortcuts { get; set; }

        public PredictionsTableDelegate(PredictionsTableDataSource datasource)
        {
            DataSource = datasource;

            Font = NSFont.UserFontOfSize(NSFont.SystemFontSize);
        }

        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            // Views are recycled using the column title as identifier; a fresh one is set up as a
            // borderless, non-selectable, non-editable single-line label truncated at the tail.
            NSTextField view = (NSTextField)tableView.MakeView(tableColumn.Title, this);
            if (view == null)
            {
                view = new NSTextField();
                view.Identifier = tableColumn.Title;
                view.BackgroundColor = NSColor.Clear;
                view.Bordered = false;
                view.Selectable = false;
                view.Editable = false;
                view.UsesSingleLineMode = true;
                view.LineBreakMode = NSLineBreakMode.TruncatingTail;
            }

            string shortcut = string.Empty;
            // With Shortcuts on, rows 0 to 11 get F1 to F12: row 2 shows "F3  " before its
            // prediction, and row 12 and later get no prefix.
            if (Shortcuts && row < 12)
            {
                shortcut = string.Format("F{0}  ", row + 1);
            }
            view.Cell.Font = Font;
            if (DataSource.Predictions.Count > 0)
            {
                view.StringValue = shortcut + DataSource.Predictions[(int)row];
            }
            return view;
        }

        public override void SelectionDidChange(NSNotification notification)
        {
            NSTableView tableView = notification.Object as NSTableView;
            index = (int)tableView.SelectedRow;

            // SelectedRow is -1 when nothing is selected, so no event is raised then.
            if (index < 0) { return; }

            if (index < DataSource.Predictions.Count)
            {
                SelectionChanging?.Invoke(this, DataSource.Predictions[index]);
            }
        }
    }
}
