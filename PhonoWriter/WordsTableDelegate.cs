using System;
using AppKit;
using Foundation;
using Jalmebex.PhonoWriter.Core.Database.Models;

namespace Jalmebex.PhonoWriter.Mac
{
    public class WordsTableDelegate : NSTableViewDelegate
    {
        public WordsTableDataSource datasource;

        public event EventHandler SelectionChanging;

		/// <summary>
		/// Triggered when a word is changed, mostly on Enter
		/// </summary>
		public event EventHandler<Word> WordUpdated;

        public event EventHandler WrongFormat;

        public WordsTableDelegate() { }

        public WordsTableDelegate(WordsTableDataSource dataSource)
        {
            datasource = dataSource;
        }

        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            var view = (NSTextField)tableView.MakeView(tableColumn.Title, this);

            if (view == null)
            {
                view = new NSTextField();
                view.Identifier = tableColumn.Identifier;
                view.BackgroundColor = NSColor.Clear;
                view.Bordered = false;
                view.Editable = tableColumn.Editable;
                view.EditingEnded += (sender, e) =>
                {
                    switch (view.Identifier)
                    {
                        case "BalancingColumn":
                            var intVal = 0;
                            if (Int32.TryParse(view.StringValue, out intVal))
                            {
                                datasource.Words[(int)view.Tag].Occurrence = intVal;
                                WordUpdated?.Invoke(this, datasource.Words[(int)view.Tag]);
                            } else {
                                view.StringValue = datasource.Words[(int)view.Tag].Occurrence.ToString();
                                WrongFormat?.Invoke(this, new EventArgs());
                            }

                            break;

                        case "CorrectionColumn":
                        default:
							WordUpdated?.Invoke(this, datasource.Words[(int)view.Tag]);
                            break;
                    }
                };
            }

            view.Tag = row;

            switch (tableColumn.Identifier)
            {
                case "WordColumn":

                    view.StringValue = datasource.Words[(int)row].Text;

                    break;

                case "BalancingColumn":
                    view.StringValue = datasource.Words[(int)row].Occurrence.ToString();
                    break;

                case "CorrectionColumn":
                    break;
            }


            return view;
        }

		public override void SelectionDidChange(NSNotification notification)
		{
			SelectionChanging?.Invoke(this, new EventArgs());
		}
	}
}
