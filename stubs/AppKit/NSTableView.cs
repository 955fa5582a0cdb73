// Stands in for AppKit's view-based NSTableView (data source, delegate, content binding through NSArrayController).
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public interface INSTableViewDataSource { }

	public partial class NSTableViewDataSource : NSObject, INSTableViewDataSource
	{
		[Export("numberOfRowsInTableView:")]
		public virtual nint GetRowCount(NSTableView tableView) => 0;
	}

	public partial class NSTableViewDelegate : NSObject
	{
		public virtual NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row) => null;

		public virtual void SelectionDidChange(NSNotification notification) { }
	}

	public partial class NSTableColumn : NSObject
	{
		internal string _boundKey;

		public string Identifier { get; set; }

		public string Title { get; set; } = "";

		public bool Editable { get; set; } = true;
	}

	/// <summary>
	/// Arranges the array its contentArray binding reads; the tables bound to it reload when the array changes
	/// </summary>
	public partial class NSArrayController : NSObject
	{
		internal readonly List<NSTableView> _tables = new List<NSTableView>();
		internal NSObject[] _arranged = Array.Empty<NSObject>();

		internal void BindContent(NSObject source, string keyPath)
		{
			void Read()
			{
				_arranged = (Selectors.Value(source, keyPath) as NSArray)?._contents.ToArray() ?? Array.Empty<NSObject>();
				_tables.ForEach(t => t.ReloadData());
			}
			source.Observe(keyPath.StartsWith("self.") ? keyPath.Substring(5) : keyPath, Read);
			Read();
		}
	}

	public partial class NSTableView : NSControl
	{
		private readonly List<NSTableColumn> _columns = new List<NSTableColumn>();
		private NSView[][] _cells = Array.Empty<NSView[]>();
		internal NSArrayController _content;

		public NSTableView() { }
		public NSTableView(IntPtr handle) : base(handle) { }

		public event EventHandler DoubleClick;

		public INSTableViewDataSource DataSource { get; set; }

		public NSTableViewDelegate Delegate { get; set; }

		public nint RowCount { get; private set; }

		public nint SelectedRow { get; private set; } = -1;

		public nint SelectedRowCount => SelectedRow < 0 ? 0 : 1;

		public double RowHeight { get; set; } = 17;

		public CGSize IntercellSpacing { get; set; }

		public bool UsesAlternatingRowBackgroundColors { get; set; }

		public bool AllowsEmptySelection { get; set; } = true;

		/// <summary>
		/// The row last scrolled to visible (ScrollRowToVisible)
		/// </summary>
		internal nint TopRow { get; private set; }

		public NSTableColumn[] TableColumns() => _columns.ToArray();

		public void AddColumn(NSTableColumn column) => _columns.Add(column);

		public NSView MakeView(string identifier, NSObject owner) => null;

		public override bool AcceptsFirstResponder() => true;

		public override NSView ViewWithTag(nint tag) => _cells.SelectMany(r => r).FirstOrDefault(v => v?.Tag == tag) ?? base.ViewWithTag(tag);

		public void ScrollRowToVisible(nint row) => TopRow = Math.Clamp(row, 0, Math.Max(0, RowCount - 1));

		/// <summary>
		/// Asks the rows again from the bound content or the data source, and each cell's view from the delegate
		/// </summary>
		public void ReloadData()
		{
			RowCount = _content != null ? _content._arranged.Length : DataSource == null ? 0 : (nint)(Selectors.Call(DataSource, "numberOfRowsInTableView:", this) ?? (nint)0);
			if (SelectedRow >= RowCount)
				SelectedRow = -1;
			_cells = Enumerable.Range(0, (int)RowCount).Select(row => _columns.Select(column => CellView(column, row)).ToArray()).ToArray();
			Host.Reloaded(this);
			if (!AllowsEmptySelection && SelectedRow < 0 && RowCount > 0)
				SelectRow(0, false);
		}

		public void SelectRow(nint row, bool byExtendingSelection)
		{
			if (row == SelectedRow || row < -1 || row >= RowCount)
				return;
			SelectedRow = row;
			Delegate?.SelectionDidChange(new NSNotification(this));
		}

		internal void DoubleClickRow(nint row)
		{
			SelectRow(row, false);
			DoubleClick?.Invoke(this, EventArgs.Empty);
		}

		internal NSView Cell(int row, string column) => _columns.FindIndex(c => c.Identifier == column) is var index and >= 0 ? _cells[row][index] : null;

		internal IEnumerable<string> Rows() => _cells.Select(row => string.Join(" | ", row.Select(Text)));

		private NSView CellView(NSTableColumn column, int row)
		{
			if (_content == null)
				return Delegate?.GetViewForItem(this, column, row);
			var value = Selectors.Value(_content._arranged[row], column._boundKey ?? "");
			return new NSTextField { StringValue = value?.ToString() ?? "", Editable = false, Tag = row };
		}

		private static string Text(NSView view) => view is NSImageView image ? image.Image?.Name ?? "" : (view as NSControl)?.StringValue ?? "";
	}
}
