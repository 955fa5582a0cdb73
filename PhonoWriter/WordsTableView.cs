using System;
using AppKit;
using Jalmebex.PhonoWriter.Core.Database.Models;
using System.Collections.Generic;
using Foundation;

namespace Jalmebex.PhonoWriter.Mac {
    [Register("WordsTableView")]
    public class WordsTableView : NSTableView
    {
        private WordsTableDataSource _dataSource;
        private WordsTableDelegate _delegate;

		public event EventHandler SelectionIsChanging;

		public event EventHandler<Word> WordUpdated;

		public event EventHandler WrongFormat;

		public Word SelectedWord {
			get
			{
				if (SelectedRow > -1)
				{
					return _dataSource.Words[(int)SelectedRow];
				}

				return null;
			}
		}

		public List<Word> Words
		{
			get { return _dataSource.Words; }
			set { 
				_dataSource.Words = value;
				ReloadData();
			}
		}

		public WordsTableView(IntPtr handle) : base(handle)
        {
        }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			ConfigureComponent();
		}

		#region Component listeners
		private void ConfigureComponent()
		{
			_dataSource = new WordsTableDataSource();
			_delegate = new WordsTableDelegate();

			_delegate.SelectionChanging += (sender, e) =>
			{
				SelectionIsChanging?.Invoke(this, new EventArgs());
			};

			_delegate.WordUpdated += (sender, e) => {
				WordUpdated?.Invoke(this, e);
			};

            _delegate.WrongFormat += (sender, e) => {
                WrongFormat?.Invoke(this, new EventArgs());
            };

			DataSource = _dataSource;
			_delegate.datasource = _dataSource;
			Delegate = _delegate;
		}

		public void Add(Word word)
		{
			Words.Add(word);
			ReloadData();
		}

		public void Clear()
		{
			Words.Clear();
			ReloadData();
		}

		public bool Remove(Word word)
		{
			var ret = Words.Remove(word);
			ReloadData();
			return ret;
		}
		#endregion

        void ReleaseDesignerOutlets()
        {
            
        }
    }
}
