// Stands in for AppKit's views and controls (NSView, NSControl, NSCell, NSTextField, NSButton, NSComboBox, NSSlider, NSImageView,
// NSProgressIndicator, NSTabView, NSScrollView), toolbar and menu items, and key events (NSEvent, NSKey).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSCellStateValue : long { Off = 0, On = 1 }

	public enum NSLineBreakMode : ulong { TruncatingTail = 4 }

	public enum NSKey : ulong
	{
		Return = 36, Tab = 48, Delete = 51, Escape = 53, KeypadEnter = 76, LeftArrow = 123, RightArrow = 124, DownArrow = 125, UpArrow = 126,
	}

	public partial class NSEvent : NSObject
	{
		private readonly string _characters;
		private readonly CGEventFlags _modifiers;

		internal NSEvent(ushort keyCode, string characters, CGEventFlags modifiers)
		{
			KeyCode = keyCode;
			_characters = characters;
			_modifiers = modifiers;
		}

		public ushort KeyCode { get; }

		/// <summary>
		/// The text the key types: none for control and function keys or with Command or Control down
		/// </summary>
		internal string Typed => (_modifiers & (CGEventFlags.Command | CGEventFlags.Control)) != 0 ? ""
			: new string(_characters.Where(c => !char.IsControl(c) && (c < 0xF700 || c > 0xF8FF)).ToArray());
	}

	public partial class NSView : NSResponder
	{
		private readonly List<NSView> _subviews = new List<NSView>();
		internal NSWindow _window;
		internal NSViewController _controller;

		public NSView() { }
		public NSView(IntPtr handle) : base(handle) { }

		internal static IEnumerable<NSView> All(NSView view) => view == null ? Enumerable.Empty<NSView>() : view._subviews.SelectMany(All).Prepend(view);

		public NSView Superview { get; private set; }

		public NSWindow Window => Superview?.Window ?? _window;

		public bool Hidden { get; set; }

		public string Identifier { get; set; }

		public nint Tag { get; set; }

		public CGRect Frame { get; set; }

		public virtual bool NeedsPanelToBecomeKey => false;

		internal override NSResponder Next => (NSResponder)_controller ?? (NSResponder)Superview ?? _window;

		public void AddSubview(NSView view)
		{
			view.Superview?._subviews.Remove(view);
			_subviews.Add(view);
			view.Superview = this;
		}

		public virtual NSView ViewWithTag(nint tag) => All(this).FirstOrDefault(v => v.Tag == tag);

		public virtual bool AcceptsFirstMouse(NSEvent theEvent) => false;

		public virtual bool ShouldDelayWindowOrderingForEvent(NSEvent theEvent) => false;

		public virtual void ResizeSubviewsWithOldSize(CGSize oldSize)
		{
			foreach (var view in _subviews)
				view.ResizeSubviewsWithOldSize(view.Frame.Size);
		}

		public void Layout() => ResizeSubviewsWithOldSize(Frame.Size);
	}

	public partial class NSCell : NSObject
	{
		public string StringValue { get; set; } = "";

		public string Title { get => StringValue; set => StringValue = value; }

		public NSFont Font { get; set; }
	}

	public partial class NSControl : NSView
	{
		internal NSObject _target;
		internal string _action;

		public NSControl() { }
		public NSControl(IntPtr handle) : base(handle) { }

		public event EventHandler Activated;

		public NSCell Cell { get; set; } = new NSCell();

		public bool Enabled { get; set; } = true;

		public virtual NSFont Font { get => Cell.Font; set => Cell.Font = value; }

		public string StringValue { get => Cell.StringValue; set => Cell.StringValue = value ?? ""; }

		public double DoubleValue
		{
			get => double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
			set => StringValue = value.ToString(CultureInfo.InvariantCulture);
		}

		public float FloatValue { get => (float)DoubleValue; set => DoubleValue = value; }

		public int IntValue { get => (int)DoubleValue; set => DoubleValue = value; }

		public void PerformClick(NSObject sender)
		{
			if (Enabled && !Hidden)
				SendAction();
		}

		internal virtual void SendAction()
		{
			Activated?.Invoke(this, EventArgs.Empty);
			if (_action != null)
				NSApplication.SendAction(_action, _target, this);
		}
	}

	public partial class NSTextField : NSControl
	{
		public NSTextField() { }
		public NSTextField(IntPtr handle) : base(handle) { }

		public event EventHandler Changed;

		public event EventHandler EditingEnded;

		public bool Editable { get; set; } = true;

		public bool Selectable { get; set; } = true;

		public bool Bordered { get; set; } = true;

		public bool Highlighted { get; set; }

		public bool UsesSingleLineMode { get; set; }

		public NSLineBreakMode LineBreakMode { get; set; }

		public NSColor BackgroundColor { get; set; }

		public override bool AcceptsFirstResponder() => Editable && Enabled && !Hidden;

		/// <summary>
		/// Typing edits the text; Return ends editing and sends the action, Tab ends editing
		/// </summary>
		public override void KeyDown(NSEvent theEvent)
		{
			if (!Editable || theEvent.KeyCode == (ushort)NSKey.Escape)
			{
				base.KeyDown(theEvent);
				return;
			}
			switch ((NSKey)theEvent.KeyCode)
			{
				case NSKey.Return:
				case NSKey.KeypadEnter:
					EndEditing();
					SendAction();
					return;
				case NSKey.Tab:
					EndEditing();
					return;
				case NSKey.Delete:
					if (StringValue.Length > 0)
						StringValue = StringValue.Substring(0, StringValue.Length - 1);
					break;
				default:
					if (theEvent.Typed.Length == 0)
					{
						base.KeyDown(theEvent);
						return;
					}
					StringValue += theEvent.Typed;
					break;
			}
			TextChanged();
		}

		internal void TextChanged() => Changed?.Invoke(this, EventArgs.Empty);

		internal void EndEditing() => EditingEnded?.Invoke(this, EventArgs.Empty);
	}

	public partial class NSButton : NSControl
	{
		internal bool _toggles;

		public string Title { get => Cell.Title; set => Cell.Title = value; }

		public NSCellStateValue State { get; set; }

		internal override void SendAction()
		{
			if (_toggles)
				State = State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
			base.SendAction();
		}
	}

	public partial class NSComboBoxDataSource : NSObject
	{
		public virtual nint ItemCount(NSComboBox comboBox) => 0;

		public virtual NSObject ObjectValueForItem(NSComboBox comboBox, nint index) => null;

		public virtual nint IndexOfItem(NSComboBox comboBox, string value) => -1;

		public virtual string CompletedString(NSComboBox comboBox, string uncompletedString) => null;
	}

	public partial class NSComboBox : NSTextField
	{
		private readonly List<NSObject> _items = new List<NSObject>();

		public NSComboBox(IntPtr handle) : base(handle) { }

		public bool UsesDataSource { get; set; }

		public NSComboBoxDataSource DataSource { get; set; }

		public nint SelectedIndex { get; private set; } = -1;

		public nint Count => UsesDataSource ? DataSource?.ItemCount(this) ?? 0 : _items.Count;

		public void Add(NSObject item) => _items.Add(item);

		public void SelectItem(nint index)
		{
			SelectedIndex = index >= 0 && index < Count ? index : -1;
			if (SelectedIndex >= 0)
				StringValue = (UsesDataSource ? DataSource.ObjectValueForItem(this, index) : _items[(int)index])?.Description;
		}
	}

	public partial class NSSlider : NSControl { }

	public partial class NSImageView : NSControl
	{
		public NSImageView() { }
		public NSImageView(IntPtr handle) : base(handle) { }

		public NSImage Image { get; set; }
	}

	public partial class NSProgressIndicator : NSView
	{
		private double _value;

		/// <summary>
		/// A new value shows on the host's screen with the window's labels while the window is visible
		/// </summary>
		public double DoubleValue
		{
			get => _value;
			set
			{
				_value = value;
				if (Window?.IsVisible == true)
					Host.Out($"{Window.Name}: {string.Join(" | ", Window.Labels)} ({value:0}%)");
			}
		}

		public void StartAnimation(NSObject sender) { }

		public void StopAnimation(NSObject sender) { }
	}

	public partial class NSScrollView : NSView { }

	public partial class NSTabViewItem : NSObject
	{
		private NSView _view;
		internal NSTabView _tabView;

		public NSView View
		{
			get => _view;
			set
			{
				_view = value;
				_tabView?.AddSubview(value);
			}
		}
	}

	public partial class NSTabView : NSView
	{
		private readonly List<NSTabViewItem> _items = new List<NSTabViewItem>();

		public nint Count => _items.Count;

		public NSTabViewItem Selected { get; private set; }

		public NSTabViewItem Item(nint index) => _items[(int)index];

		public void Add(NSTabViewItem item)
		{
			_items.Add(item);
			item._tabView = this;
			Selected ??= item;
		}

		public void Remove(NSTabViewItem item)
		{
			_items.Remove(item);
			if (Selected == item)
				Selected = _items.FirstOrDefault();
		}

		public void SelectAt(nint index) => Selected = _items[(int)index];
	}

	public partial class NSToolbarItem : NSObject
	{
		internal NSObject _target;
		internal string _action;

		public NSImage Image { get; set; }

		public bool Enabled { get; set; } = true;

		public bool Autovalidates { get; set; } = true;

		/// <summary>
		/// A click: an autovalidating item is enabled when its action reaches a target
		/// </summary>
		internal void Click()
		{
			if (Autovalidates)
				Enabled = Selectors.Find(_target, _action) != null;
			if (Enabled)
				NSApplication.SendAction(_action, _target, this);
		}
	}

	public partial class NSMenuItem : NSObject { }
}
