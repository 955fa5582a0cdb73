// Stands in for AppKit's NSTextView with its text storage: typed keys edit the text and raise the text notifications.
using System;
using Foundation;

namespace AppKit
{
	public partial class NSTextStorage : NSMutableAttributedString { }

	public partial class NSTextView : NSView
	{
		private readonly NSUndoManager _undoManager = new NSUndoManager();
		private NSRange _selectedRange;
		private bool _editing;

		public NSTextView() { GetUndoManager = view => _undoManager; }
		public NSTextView(IntPtr handle) : base(handle) { GetUndoManager = view => _undoManager; }

		public event EventHandler TextDidBeginEditing;

		public event EventHandler TextDidChange;

		public event EventHandler TextDidEndEditing;

		public Func<NSTextView, NSUndoManager> GetUndoManager { get; set; }

		public NSTextStorage TextStorage { get; } = new NSTextStorage();

		public bool Editable { get; set; } = true;

		public bool AllowsUndo { get; set; }

		public NSFont Font { get; set; } = NSFont.UserFontOfSize(NSFont.SystemFontSize);

		/// <summary>
		/// The whole text; setting it puts the insertion point at the end
		/// </summary>
		public string Value
		{
			get => TextStorage.Value;
			set
			{
				TextStorage.MutableString.SetString(new NSString(value));
				_selectedRange = new NSRange(TextStorage.Length, 0);
			}
		}

		public NSRange SelectedRange
		{
			get
			{
				var location = Math.Min(_selectedRange.Location, TextStorage.Length);
				return new NSRange(location, Math.Min(_selectedRange.Length, TextStorage.Length - location));
			}
			set => _selectedRange = value;
		}

		public void SetFont(NSFont font, NSRange range) => Font = font;

		public void InsertText(NSObject text) => Edit(SelectedRange, text.Description);

		public override bool AcceptsFirstResponder() => Editable && !Hidden;

		public override bool ResignFirstResponder()
		{
			if (_editing)
			{
				_editing = false;
				TextDidEndEditing?.Invoke(this, EventArgs.Empty);
			}
			return true;
		}

		/// <summary>
		/// Typing inserts the characters over the selection; Delete removes the selection or the character before the caret
		/// </summary>
		public override void KeyDown(NSEvent theEvent)
		{
			var selection = SelectedRange;
			switch (Editable ? (NSKey)theEvent.KeyCode : NSKey.Escape)
			{
				case NSKey.Return:
				case NSKey.KeypadEnter:
					Edit(selection, "\n");
					break;
				case NSKey.Tab:
					Edit(selection, "\t");
					break;
				case NSKey.Delete:
					if (selection.Length == 0 && selection.Location > 0)
						selection = new NSRange(selection.Location - 1, 1);
					if (selection.Length > 0)
						Edit(selection, "");
					break;
				case NSKey.LeftArrow:
					_selectedRange = new NSRange(Math.Max(0, selection.Location - (selection.Length > 0 ? 0 : 1)), 0);
					break;
				case NSKey.RightArrow:
					_selectedRange = new NSRange(Math.Min(TextStorage.Length, selection.Location + (selection.Length > 0 ? selection.Length : 1)), 0);
					break;
				default:
					if (Editable && theEvent.Typed.Length > 0)
						Edit(selection, theEvent.Typed);
					else
						base.KeyDown(theEvent);
					break;
			}
		}

		private void Edit(NSRange range, string text)
		{
			if (!_editing)
			{
				_editing = true;
				TextDidBeginEditing?.Invoke(this, EventArgs.Empty);
			}
			if (AllowsUndo)
			{
				var before = Value;
				var selection = SelectedRange;
				_undoManager.Register(() =>
				{
					Value = before;
					SelectedRange = selection;
					TextDidChange?.Invoke(this, EventArgs.Empty);
				});
			}
			TextStorage.MutableString.Replace(range, text);
			_selectedRange = new NSRange(range.Location + text.Length, 0);
			TextDidChange?.Invoke(this, EventArgs.Empty);
		}
	}
}
