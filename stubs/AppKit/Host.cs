// Stands in for the Mac's keyboard and screen: standard input lines are typed into the frontmost application,
// standard output shows what the windows show; tests drive the same host in-process.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public static partial class Host
	{
		internal const string PhonoWriter = "PhonoWriter";
		private const string Ansi = "asdfhgzxcv\0bqweryt123465=97-80]ou[ip\0lj'k;\\,/nm.\t `";
		private const string ShiftedAnsi = "ASDFHGZXCV\0BQWERYT!@#$^%+(&_*)}OU{IP\0LJ\"K:|<?NM>\t ~";
		private static readonly Dictionary<string, (ushort Code, string Characters)> _keys = new Dictionary<string, (ushort, string)>(StringComparer.OrdinalIgnoreCase)
		{
			["Return"] = (36, "\r"), ["Enter"] = (76, "\u0003"), ["Tab"] = (48, "\t"), ["Space"] = (49, " "), ["Backspace"] = (51, "\u007f"),
			["Escape"] = (53, "\u001b"), ["Left"] = (123, "\uf702"), ["Right"] = (124, "\uf703"), ["Down"] = (125, "\uf701"), ["Up"] = (126, "\uf700"),
			["F1"] = (122, "\uf704"), ["F2"] = (120, "\uf705"), ["F3"] = (99, "\uf706"), ["F4"] = (118, "\uf707"), ["F5"] = (96, "\uf708"), ["F6"] = (97, "\uf709"),
			["F7"] = (98, "\uf70a"), ["F8"] = (100, "\uf70b"), ["F9"] = (101, "\uf70c"), ["F10"] = (109, "\uf70d"), ["F11"] = (103, "\uf70e"), ["F12"] = (111, "\uf70f"),
		};
		private static readonly Dictionary<string, (ushort Code, CGEventFlags Flag)> _modifierKeys = new Dictionary<string, (ushort, CGEventFlags)>(StringComparer.OrdinalIgnoreCase)
		{
			["Shift"] = (56, CGEventFlags.Shift), ["Control"] = (59, CGEventFlags.Control), ["Option"] = (58, CGEventFlags.Alternate), ["Command"] = (55, CGEventFlags.Command),
		};
		private static readonly List<(string Name, NSObject Object)> _names = new List<(string, NSObject)>();
		private static readonly Dictionary<NSTableView, string> _shownTables = new Dictionary<NSTableView, string>();
		private static readonly HashSet<NSTableView> _reloadedTables = new HashSet<NSTableView>();
		private static readonly object _startLock = new object();
		private static bool _inProcess;

		private const string OtherApplicationName = "TextEdit";
		internal static string Frontmost = OtherApplicationName;
		internal static event Action<string> FrontmostChanged;

		/// <summary>What the host's screen showed, line by line</summary>
		public static readonly ConcurrentQueue<string> Screen = new ConcurrentQueue<string>();
		internal static readonly ConcurrentQueue<nint> AlertAnswers = new ConcurrentQueue<nint>();
		internal static readonly ConcurrentQueue<string> OpenPanelFiles = new ConcurrentQueue<string>();
		internal static readonly ManualResetEventSlim Launched = new ManualResetEventSlim();

		#region Screen

		internal static void Out(string line)
		{
			lock (Screen)
			{
				Screen.Enqueue(line);
				Console.WriteLine(line);
			}
		}

		internal static void Name(string name, NSObject obj)
		{
			if (name != null && obj != null)
				lock (_names)
					_names.Add((name, obj));
		}

		/// <summary>
		/// Shows a reloaded table of a visible window, when its rows changed, once the main loop is done with the work at hand
		/// </summary>
		internal static void Reloaded(NSTableView table)
		{
			lock (_shownTables)
				if (!_reloadedTables.Add(table))
					return;
			MainLoop.Post(() =>
			{
				string name;
				lock (_names)
					name = _names.FirstOrDefault(n => n.Object == table).Name ?? table.GetType().Name;
				var text = table.RowCount == 0 ? $"{name}: (empty)" : $"{name}:" + string.Concat(table.Rows().Select(r => "\n  " + r));
				lock (_shownTables)
				{
					_reloadedTables.Remove(table);
					if (table.Window?.IsVisible != true || text == (_shownTables.TryGetValue(table, out var shown) ? shown : $"{name}: (empty)"))
						return;
					_shownTables[table] = text;
				}
				Out(text);
			});
		}

		#endregion

		#region Keyboard

		internal static void Activate(string name)
		{
			if (Frontmost == name)
				return;
			Frontmost = name;
			FrontmostChanged?.Invoke(name);
		}

		/// <summary>
		/// Reads standard input line by line once the application has launched; its end quits the application
		/// </summary>
		internal static void StartKeyboard()
		{
			if (_inProcess)
				return;
			new Thread(() =>
			{
				Launched.Wait();
				Settle(0);
				for (string line; (line = Console.ReadLine()) != null;)
				{
					Out("> " + line);
					try
					{
						if (!Act(line))
							Type(line);
					}
					catch (ArgumentException e) { Console.Error.WriteLine(e.Message); }
				}
				MainLoop.Post(() => NSApplication.SharedApplication.Terminate(null));
			}) { IsBackground = true, Name = "Keyboard" }.Start();
		}

		/// <summary>
		/// Types one line into the frontmost application and waits for what it started to settle:
		/// characters, {Key} and {Modifier+Key} tokens, {activate:NAME}, {menu:selector:}, {close}
		/// </summary>
		public static void Type(string line)
		{
			var busy = Busy();
			foreach (var step in Steps(line))
				MainLoop.Post(step);
			Settle(busy);
			if (Frontmost != PhonoWriter)
				Out($"{OtherApplicationName}: {OtherApplicationText()}");
			else if (Frontmost == PhonoWriter && NSWindow.Key?.FirstResponder is NSTextView editor)
				Out($"{NSWindow.Key.Name}: {editor.Value}");
		}

		/// <summary>
		/// Does a line that is one host action token: {click:NAME}, {doubleclick:TABLE:ROW}, {select:NAME:INDEX}, {enter:NAME:TEXT},
		/// {edit:TABLE:ROW:COLUMN:VALUE}, {answer:N}, {file:PATH}, {font:NAME:SIZE}, {look:NAME}; false for a line to type
		/// </summary>
		private static bool Act(string line)
		{
			var match = Regex.Match(line, @"^\{(click|doubleclick|select|enter|edit|answer|file|font|look):(.*)\}$");
			if (!match.Success)
				return false;
			var value = match.Groups[2].Value;
			var last = value.LastIndexOf(':');
			var (head, tail) = last < 0 ? (value, "") : (value.Substring(0, last), value.Substring(last + 1));
			int Number(string text) => int.TryParse(text, out var number) ? number : throw new ArgumentException($"Not a number in {line}");
			switch (match.Groups[1].Value)
			{
				case "click": Click(value); break;
				case "doubleclick": DoubleClick(head, Number(tail)); break;
				case "select": Select(head, Number(tail)); break;
				case "enter": var pair = value.Split(':', 2); Enter(pair[0], pair.Length > 1 ? pair[1] : ""); break;
				case "edit":
					var parts = value.Split(':', 4);
					if (parts.Length < 4)
						throw new ArgumentException($"Expected {{edit:TABLE:ROW:COLUMN:VALUE}}, not {line}");
					EndEditing(parts[0], Number(parts[1]), parts[2], parts[3]);
					break;
				case "answer": AnswerAlert(Number(value)); break;
				case "file": ChooseFile(value); break;
				case "font": ChooseFont(head, double.TryParse(tail, NumberStyles.Float, CultureInfo.InvariantCulture, out var size) ? size : throw new ArgumentException($"Not a size in {line}")); break;
				case "look": Run(() => Out($"LOOK {value}: {Look(Named<NSObject>(value))}")); break;
			}
			return true;
		}

		/// <summary>
		/// What the object shows, on one line
		/// </summary>
		private static string Look(NSObject obj) => obj switch
		{
			NSTableView t => $"selected row {t.SelectedRow}; rows: " + string.Join("; ", t.Rows()),
			NSTextView t => $"text \"{t.Value.Replace("\n", "\\n")}\", hidden {t.Hidden}",
			NSImageView i => $"image {i.Image?.Name ?? "none"}, hidden {i.Hidden}",
			NSButton b => $"title \"{b.Title}\", state {b.State}, enabled {b.Enabled}, hidden {b.Hidden}",
			NSControl c => $"value \"{c.StringValue}\", enabled {c.Enabled}, hidden {c.Hidden}",
			NSToolbarItem i => $"image {i.Image?.Name ?? "none"}, enabled {i.Enabled}",
			NSWindowController c => Look(c.Window),
			NSWindow w => $"visible {w.IsVisible}, frame {w.Frame.X}, {w.Frame.Y}, {w.Frame.Width}, {w.Frame.Height}",
			_ => obj.GetType().Name,
		};

		private static IEnumerable<Action> Steps(string line)
		{
			foreach (Match match in Regex.Matches(line, @"\{([^{}]+)\}|."))
			{
				var token = match.Groups[1].Success ? match.Groups[1].Value : match.Value;
				if (token == "close")
					yield return () => NSWindow.Key?.Close();
				else if (token.StartsWith("activate:"))
					yield return () => Activate(token.Substring(9));
				else if (token.StartsWith("menu:"))
					yield return () => Selectors.Send(NSApplication.SharedApplication.Delegate, token.Substring(5), null);
				else
				{
					var parts = token.Length > 1 ? token.Split('+') : new[] { token };
					var key = parts[^1];
					var modifiers = parts.Take(parts.Length - 1).Select(m => _modifierKeys.TryGetValue(m, out var modifier) ? modifier : throw new ArgumentException("Unknown modifier {" + token + "}")).ToList();
					var shift = modifiers.Any(m => m.Flag == CGEventFlags.Shift);
					(ushort Code, string Characters, CGEventFlags Flag) press;
					if (_keys.TryGetValue(key, out var special))
						press = (special.Code, special.Characters, 0);
					else if (key.Length == 1 && Ansi.IndexOf(key[0]) is var i and >= 0 && key[0] != '\0')
						press = ((ushort)i, shift ? ShiftedAnsi[i].ToString() : key, 0);
					else if (key.Length == 1 && ShiftedAnsi.IndexOf(key[0]) is var j and >= 0 && key[0] != '\0')
						press = ((ushort)j, key, CGEventFlags.Shift);
					else if (key.Length == 1)
						press = (10, key, 0);
					else
						throw new ArgumentException("Unknown key {" + token + "}");
					foreach (var step in Press(modifiers, press.Code, press.Characters, press.Flag))
						yield return step;
				}
			}
		}

		private static IEnumerable<Action> Press(List<(ushort Code, CGEventFlags Flag)> modifiers, ushort code, string characters, CGEventFlags flag)
		{
			CGEventFlags held = 0;
			foreach (var modifier in modifiers)
			{
				var flags = held |= modifier.Flag;
				yield return () => Deliver(modifier.Code, "", true, flags);
			}
			var all = held | flag;
			yield return () => Deliver(code, characters, true, all);
			yield return () => Deliver(code, characters, false, all);
			foreach (var modifier in Enumerable.Reverse(modifiers))
			{
				var flags = held &= ~modifier.Flag;
				yield return () => Deliver(modifier.Code, "", false, flags);
			}
		}

		/// <summary>
		/// A key goes through the event taps, then to the frontmost application: PhonoWriter's key window's first responder,
		/// or the other application (modifier keys alone type nothing in either)
		/// </summary>
		private static void Deliver(ushort code, string characters, bool down, CGEventFlags flags)
		{
			if (ThroughTaps(code, characters, down, flags) || characters.Length == 0)
				return;
			if (Frontmost != PhonoWriter)
			{
				if (down)
					TypeInOtherApplication(code, characters);
				return;
			}
			var window = NSWindow.Key;
			var responder = window?.FirstResponder ?? window;
			var keyEvent = new NSEvent(code, characters, flags);
			if (down)
				responder?.KeyDown(keyEvent);
			else
				responder?.KeyUp(keyEvent);
		}

		#endregion

		#region In-process runs

		/// <summary>
		/// Starts the application on its own main thread, without standard input, and returns when it has launched and settled
		/// </summary>
		public static void Start()
		{
			lock (_startLock)
			{
				if (_inProcess)
					return;
				_inProcess = true;
				Exception failure = null;
				new Thread(() =>
				{
					try { NSApplication.Main(Array.Empty<string>()); }
					catch (Exception e) { failure = e; Launched.Set(); }
				}) { IsBackground = true, Name = "Main" }.Start();
				Launched.Wait();
				if (failure != null)
					ExceptionDispatchInfo.Capture(failure).Throw();
				Settle(0);
			}
		}

		/// <summary>
		/// Runs the action on the main loop and waits for what it started to settle
		/// </summary>
		public static void Run(Action action)
		{
			var busy = Busy();
			Exception failure = null;
			MainLoop.Post(() =>
			{
				try { action(); }
				catch (Exception e) { failure = e; }
			});
			Settle(busy);
			if (failure != null)
				ExceptionDispatchInfo.Capture(failure).Throw();
		}

		/// <summary>
		/// The object loaded last under that outlet, identifier, title or action name, one of a visible window first
		/// </summary>
		public static T Find<T>(string name) where T : NSObject
		{
			lock (_names)
				return _names.Where(n => n.Name == name && n.Object is T).OrderBy(n => Visible(n.Object)).LastOrDefault().Object as T;
		}

		private static bool Visible(NSObject obj) => obj switch
		{
			NSView view => view.Window?.IsVisible == true,
			NSWindow window => window.IsVisible,
			NSWindowController controller => controller.Window?.IsVisible == true,
			_ => false,
		};

		private static T Named<T>(string name) where T : NSObject => Find<T>(name) ?? throw new ArgumentException($"Nothing named {name}");

		private static nint Row(NSTableView table, string name, int row) => row >= 0 && row < table.RowCount ? row : throw new ArgumentException($"No row {row} in {name}");

		public static void Click(string name) => Run(() =>
		{
			switch (Find<NSObject>(name))
			{
				case NSControl control: control.PerformClick(null); break;
				case NSToolbarItem item: item.Click(); break;
				default: throw new ArgumentException("Nothing to click named " + name);
			}
		});

		public static void DoubleClick(string table, int row) => Run(() =>
		{
			var view = Named<NSTableView>(table);
			view.DoubleClickRow(Row(view, table, row));
		});

		/// <summary>
		/// Chooses a combo box item (which sends its action) or selects a table row
		/// </summary>
		public static void Select(string name, int index) => Run(() =>
		{
			switch (Find<NSObject>(name))
			{
				case NSComboBox box when index >= 0 && index < box.Count: box.SelectItem(index); box.SendAction(); break;
				case NSComboBox: throw new ArgumentException($"No item {index} in {name}");
				case NSTableView table: table.SelectRow(Row(table, name, index), false); break;
				default: throw new ArgumentException("Nothing to select named " + name);
			}
		});

		/// <summary>
		/// Types a text into a field (Changed) or over the whole of a text view, or sets a slider's value (its action)
		/// </summary>
		public static void Enter(string name, string text) => Run(() =>
		{
			var target = Find<NSObject>(name);
			if (target is NSView view)
				view.Window?.MakeFirstResponder(view);
			switch (target)
			{
				case NSTextView textView:
					textView.SelectedRange = new NSRange(0, textView.TextStorage.Length);
					textView.InsertText(new NSString(text));
					break;
				case NSTextField field: field.StringValue = text; field.TextChanged(); break;
				case NSControl control: control.StringValue = text; control.SendAction(); break;
				default: throw new ArgumentException("Nothing to type into named " + name);
			}
		});

		/// <summary>
		/// Ends the editing of a table cell with a new value
		/// </summary>
		public static void EndEditing(string table, int row, string column, string value) => Run(() =>
		{
			var view = Named<NSTableView>(table);
			var cell = view.Cell((int)Row(view, table, row), column) as NSTextField ?? throw new ArgumentException($"No column {column} in {table}");
			cell.StringValue = value;
			cell.EndEditing();
		});

		/// <summary>
		/// The next alert is answered with that button (0 = first)
		/// </summary>
		public static void AnswerAlert(int button) => AlertAnswers.Enqueue((nint)NSAlertButtonReturn.First + button);

		public static void ChooseFile(string path) => OpenPanelFiles.Enqueue(path);

		/// <summary>
		/// Chooses a font in the font panel: changeFont: goes along the responder chain
		/// </summary>
		public static void ChooseFont(string name, double size) => Run(() =>
		{
			NSFontManager.SharedFontManager.SelectedFont = NSFont.FromFontName(name, size);
			NSApplication.SendAction("changeFont:", null, NSFontManager.SharedFontManager);
		});

		private static int Busy()
		{
			ThreadPool.GetMaxThreads(out var max, out _);
			ThreadPool.GetAvailableThreads(out var available, out _);
			return max - available;
		}

		/// <summary>
		/// Waits until the main loop and the thread pool have been idle for a while (longer when a worker stays busy)
		/// </summary>
		private static void Settle(int busy)
		{
			var watch = Stopwatch.StartNew();
			for (var quiet = 0; watch.ElapsedMilliseconds < 20000; Thread.Sleep(10))
			{
				quiet = MainLoop.Idle && ThreadPool.PendingWorkItemCount == 0 ? quiet + 10 : 0;
				if (quiet >= 300 && Busy() <= busy || quiet >= 2000)
					return;
			}
		}

		#endregion
	}
}
