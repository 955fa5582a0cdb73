using System;
using AppKit;
using Foundation;
using Jalmebex.PhonoWriter.Core.Database.Models;
using System.Linq;

namespace Jalmebex.PhonoWriter.Mac
{
    public class WordsAlternativeTableDelegate : NSTableViewDelegate
    {
        private const string _alternative_column_identifier = "AlternativeColumn";

        public WordsAlternativeTableDataSource datasource;

        public event EventHandler SelectionChanging;

        public event EventHandler WrongFormat;

        /// <summary>
        /// Triggered when an alternative is changed, mostly on Enter
        /// </summary>
        public event EventHandler<Alternative> AlternativeUpdated;

        public WordsAlternativeTableDelegate() { }

        public WordsAlternativeTableDelegate(WordsAlternativeTableDataSource dataSource)
        {
            datasource = dataSource;
        }
		public override void SelectionDidChange(NSNotification notification)
		{
			SelectionChanging?.Invoke(this, new EventArgs());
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
				view.Highlighted = true;
				view.Editable = tableColumn.Editable;
				view.EditingEnded += (sender, e) => {

					var index = (int)view.Tag;
					if(index < datasource.Alternatives.Count) {
                        switch (view.Identifier)
                        {
                                case _alternative_column_identifier:

                                    datasource.Alternatives[(int)view.Tag].Text = view.StringValue;

                                    break;
                            
                        }
                        
                        AlternativeUpdated?.Invoke(this, datasource.Alternatives[(int)view.Tag]);
					}
				};
			}

			view.Tag = row;

			switch (tableColumn.Identifier)
			{
				
				case _alternative_column_identifier:

					view.StringValue = datasource.Alternatives[(int)row].Text;

					break;

			}


			return view;
		}
	}
}
