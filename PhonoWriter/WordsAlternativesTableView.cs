using System;
using AppKit;
using Jalmebex.PhonoWriter.Core.Database.Models;
using System.Collections.Generic;
using Foundation;

namespace Jalmebex.PhonoWriter.Mac {
    [Register("WordsAlternativeTableView")]
    public class WordsAlternativeTableView : NSTableView
    {
        private WordsAlternativeTableDataSource _dataSource;
        private WordsAlternativeTableDelegate _delegate;

		public event EventHandler SelectionIsChanging;

		public event EventHandler<Alternative> AlternativeUpdated;

		public event EventHandler WrongFormat;

        public WordsAlternativeTableView(IntPtr handle) : base(handle)
        {
        }

		public Alternative SelectedAlternative
		{
			get
			{
				if (SelectedRow > -1)
				{
					return _dataSource.Alternatives[(int)SelectedRow];
				}

				return null;
			}
		}

		public List<Alternative> WordsAlternative
		{
			get { return _dataSource.Alternatives; }
			set { 
				_dataSource.Alternatives = value;
				ReloadData();
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			ConfigureComponent();
		}

		#region Component listeners
		private void ConfigureComponent()
		{
			_dataSource = new WordsAlternativeTableDataSource();
			_delegate = new WordsAlternativeTableDelegate();

			_delegate.SelectionChanging += (sender, e) => {
				SelectionIsChanging?.Invoke(this, new EventArgs());
			};

			_delegate.AlternativeUpdated += (sender, e) => {
				AlternativeUpdated?.Invoke(this, e);
			};

			_delegate.WrongFormat += (sender, e) => {
				WrongFormat?.Invoke(this, new EventArgs());
			};

			DataSource = _dataSource;
			_delegate.datasource = _dataSource;
			Delegate = _delegate;
		}

		public void Add(Alternative alternative)
		{
			WordsAlternative.Add(alternative);
			ReloadData();
		}

		public void Clear()
		{
			WordsAlternative.Clear();
			ReloadData();
		}

		public bool Remove(Alternative alternative)
		{
			var ret = WordsAlternative.Remove(alternative);
			ReloadData();
			return ret;
		}

		public void EditLastCell()
		{
			var lastIndex = WordsAlternative.Count - 1;

			var cell = ViewWithTag(lastIndex);
			if (cell != null)
			{
				cell.BecomeFirstResponder();
			}

			SelectRow(lastIndex, false);
		}
		#endregion

		void ReleaseDesignerOutlets()
		{
		}
}
}
