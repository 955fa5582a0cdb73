/*
 * A predictions table that creates and owns its data source and delegate, exposes the prediction
 * list, font and shortcut flag through them, and re-raises the delegate's SelectionChanging as
 * SelectionIsChanging. It takes first clicks without its panel becoming key and cancels window
 * reordering on mouse down. Up and Down arrows move the selection with wraparound.
 */
using System;
using System.Collections.Generic;

using AppKit;
using ObjCRuntime;
using Foundation;
using CoreGraphics;


namespace Jalmebex.PhonoWriter.Mac
{
    [Register("PredictionsTableView")]
    public class PredictionsTableView : NSTableView
    {
        private PredictionsTableDelegate _delegate;
        private PredictionsTableDataSource _dataSource;

        public event EventHandler<string> SelectionIsChanging;

        public override bool AcceptsFirstMouse(NSEvent theEvent)
        {
            return true;
        }

        public override bool NeedsPanelToBecomeKey
        {
            get
            {
                return false;
            }
        }

        public override NSFont Font
        {
            get { return _delegate.Font; }
            set
            {
                _delegate.Font = value;
                // Rows are the font's point size plus 10, so a 13-point font gives 23-point rows.
                RowHeight = value.PointSize + 10;
                ReloadData();
                UpdateWidth();
            }
        }

        public List<string> Predictions
        {
            get { return _dataSource.Predictions; }
            set
            {
                // The list is stored by reference, not copied, so Clear later empties the caller's
                // list too; data source and delegate are reassigned before reloading.
                _dataSource.Predictions = value;
                DataSource = _dataSource;
                Delegate = _delegate;
                ReloadData();
                UpdateWidth();
            }
        }

        public string SelectedPrediction
        {
            get
            {
                int selectedIndex = (int)SelectedRow;
                // Out-of-range rows, including -1 for no selection, give an empty string rather
                // than throwing.
                if (selectedIndex >= _dataSource.Predictions.Count || selectedIndex < 0)
                {
                    return string.Empty;
                }
                return _dataSource.Predictions[selectedIndex];
            }
        }

        public bool Shortcuts
        {
            get { return _delegate.Shortcuts; }
            set { _delegate.Shortcuts = value; }
        }

        public PredictionsTableView(IntPtr handle) : base(handle)
        {
            _dataSource = new PredictionsTableDataSource();

            _delegate = new PredictionsTableDelegate(_dataSource);
            _delegate.SelectionChanging += (sender, e) => SelectionIsChanging?.Invoke(sender, e);

            DataSource = _dataSource;
            Delegate = _delegate;
            IntercellSpacing = new CGSize(0, 0);
        }

        public override void ResizeSubviewsWithOldSize(CGSize oldSize)
        {
            base.ResizeSubviewsWithOldSize(oldSize);
            UpdateWidth();
        }

        public void Clear()
        {
            _dataSource.Predictions.Clear();
            ReloadData();
        }

        public override void KeyUp(NSEvent theEvent)
        {

        }

        /// <summary>
        /// Only Up and Down are handled and base is not called, so other keys are ignored by this
        /// table; KeyUp is swallowed the same way.
        /// </summary>
        public override void KeyDown(NSEvent theEvent)
        {
            NSKey key = (NSKey)theEvent.KeyCode;
            if (key == NSKey.DownArrow)
            {
                SelectNext();
            }
            else if (key == NSKey.UpArrow)
            {
                SelectPrevious();
            }
        }

        public override void MouseDown(NSEvent theEvent)
        {
            NSApplication.SharedApplication.PreventWindowOrdering();
            // Window reordering is cancelled first, then base runs so the clicked row still gets
            // selected.
            base.MouseDown(theEvent);
        }

        public void SelectNext()
        {
            if (RowCount == 0) { return; }
            // Wraps around: with 3 rows, row 2 moves to 0, and with no selection (-1) the first
            // row is chosen. The false argument replaces the selection rather than extending it.
            if (SelectedRow < _dataSource.Predictions.Count - 1)
            {
                SelectRow(SelectedRow + 1, false);
            }
            else
            {
                SelectRow(0, false);
            }
        }

        public void SelectPrevious()
        {
            if (RowCount == 0) { return; }
            // From row 0 or from no selection, the last row is chosen.
            if (SelectedRow > 0)
            {
                SelectRow(SelectedRow - 1, false);
            }
            else
            {
                SelectRow(_dataSource.Predictions.Count - 1, false);
            }
        }

        private void UpdateWidth()
        {

        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
