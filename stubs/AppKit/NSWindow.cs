// Stands in for AppKit's windows and their controllers (NSWindow, NSWindowController, NSViewController) and NSScreen.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSWindowLevel : long
	{
		Normal = 0,
		PopUpMenu = 101,
	}

	public enum NSModalResponse : long
	{
		OK = 1,
		Cancel = 0,
		Stop = -1000,
	}

	public partial class NSWindow : NSResponder
	{
		private static readonly List<NSWindow> _keyOrder = new List<NSWindow>();
		private NSView _contentView;
		private NSViewController _contentViewController;
		private bool _visible;
		internal string _name;

		public NSWindow() { }
		public NSWindow(IntPtr handle) : base(handle) { }
		public NSWindow(NSCoder coder) : base(coder) { }

		/// <summary>
		/// The visible window that was last made key
		/// </summary>
		internal static NSWindow Key => _keyOrder.LastOrDefault(w => w.IsVisible);

		internal string Name => _name ?? Title ?? GetType().Name;

		public event EventHandler WillClose;

		public string Title { get; set; }

		public NSColor BackgroundColor { get; set; }

		public NSWindowLevel Level { get; set; }

		public CGRect Frame { get; private set; } = new CGRect(0, 0, 480, 360);

		public bool IsVisible => _visible && !IsMiniaturized;

		public bool IsMiniaturized { get; private set; }

		public NSWindowController WindowController { get; set; }

		public NSResponder FirstResponder { get; private set; }

		public NSView ContentView
		{
			get => _contentView;
			set
			{
				_contentView = value;
				if (value != null)
					value._window = this;
			}
		}

		public NSViewController ContentViewController
		{
			get => _contentViewController;
			set
			{
				_contentViewController = value;
				ContentView = value?.View;
			}
		}

		internal override NSResponder Next => WindowController;

		public void SetFrame(CGRect frameRect, bool display, bool animate) => Frame = frameRect;

		public bool MakeFirstResponder(NSResponder responder)
		{
			if (FirstResponder != null && !FirstResponder.ResignFirstResponder())
				return false;
			if (responder != null && !responder.BecomeFirstResponder())
				return false;
			FirstResponder = responder;
			return true;
		}

		public void MakeKeyAndOrderFront(NSObject sender)
		{
			Show();
			_keyOrder.Remove(this);
			_keyOrder.Add(this);
			if (FirstResponder == null)
				MakeFirstResponder(NSView.All(ContentView).FirstOrDefault(v => v.AcceptsFirstResponder()));
		}

		public void OrderFront(NSObject sender) => Show();

		public void OrderOut(NSObject sender) => Hide("hidden");

		public void Close()
		{
			WillClose?.Invoke(this, EventArgs.Empty);
			Hide("closed");
		}

		public void SetIsMiniaturized(bool flag)
		{
			if (flag == IsMiniaturized)
				return;
			IsMiniaturized = flag;
			if (_visible)
				Host.Out($"Window {(flag ? "miniaturized" : "restored")}: {Name}");
		}

		private void Show()
		{
			SetIsMiniaturized(false);
			if (_visible)
				return;
			ContentViewController?.ViewWillAppear();
			_visible = true;
			var labels = Labels;
			Host.Out($"Window shown: {Name}" + (labels.Count > 0 ? $" ({string.Join(" | ", labels)})" : ""));
			foreach (var table in NSView.All(ContentView).OfType<NSTableView>())
				Host.Reloaded(table);
		}

		/// <summary>
		/// What the window's labels read
		/// </summary>
		internal List<string> Labels => NSView.All(ContentView).OfType<NSTextField>().Where(t => !(t is NSComboBox) && !t.Editable && !t.Hidden && t.StringValue != "").Select(t => t.StringValue).ToList();

		private void Hide(string how)
		{
			_keyOrder.Remove(this);
			if (!_visible)
				return;
			_visible = false;
			Host.Out($"Window {how}: {Name}");
		}
	}

	public partial class NSWindowController : NSResponder
	{
		private readonly string _windowNibName;
		private NSWindow _window;
		private bool _nibLoaded;

		public NSWindowController(IntPtr handle) : base(handle) { }
		public NSWindowController(NSCoder coder) : base(coder) { }
		public NSWindowController(string windowNibName) { _windowNibName = windowNibName; }

		/// <summary>
		/// The window; a controller made with a nib name loads it from Resources/&lt;name&gt;.xib the first time
		/// </summary>
		public NSWindow Window
		{
			get
			{
				if (_window == null && _windowNibName != null && !_nibLoaded)
				{
					_nibLoaded = true;
					NSStoryboard.LoadNib(_windowNibName, this);
				}
				return _window;
			}
			set
			{
				_window = value;
				if (value != null)
					value.WindowController = this;
			}
		}

		public NSViewController ContentViewController
		{
			get => Window?.ContentViewController;
			set => Window.ContentViewController = value;
		}

		public string WindowFrameAutosaveName { get; set; }

		public virtual void WindowDidLoad() { }

		public virtual void ShowWindow(NSObject sender) => Window.MakeKeyAndOrderFront(sender);
	}

	public partial class NSViewController : NSResponder
	{
		private NSView _view;

		public NSViewController() { }
		public NSViewController(IntPtr handle) : base(handle) { }

		public NSView View
		{
			get => _view;
			set
			{
				_view = value;
				if (value != null)
					value._controller = this;
			}
		}

		public virtual NSObject RepresentedObject { get; set; }

		internal override NSResponder Next => (NSResponder)_view?.Superview ?? _view?.Window;

		public virtual void ViewDidLoad() { }

		public virtual void ViewWillAppear() { }
	}

	public partial class NSScreen : NSObject
	{
		public static NSScreen[] Screens { get; set; } = { new NSScreen() };

		public CGRect Frame { get; set; } = new CGRect(0, 0, 1440, 900);
	}
}
