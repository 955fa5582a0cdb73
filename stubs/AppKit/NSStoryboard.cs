// Stands in for AppKit's storyboard and nib loading: builds the objects of Apple's storyboard and xib XML, connects outlets,
// actions, segues and bindings, then wakes them (AwakeFromNib, ViewDidLoad, WindowDidLoad).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSStoryboard : NSObject
	{
		private static readonly Dictionary<string, XDocument> _documents = new Dictionary<string, XDocument>();
		private readonly XDocument _document;

		private NSStoryboard(XDocument document) { _document = document; }

		public static NSStoryboard FromName(string name, NSBundle storyboardBundleOrNil) => new NSStoryboard(Document(name + ".storyboard"));

		public NSObject InstantiateControllerWithIdentifier(string identifier)
		{
			var element = _document.Descendants().FirstOrDefault(e => (string)e.Attribute("storyboardIdentifier") == identifier)
				?? throw new ArgumentException($"Storyboard doesn't contain a controller with identifier '{identifier}'");
			return new NibLoader(_document, null).Load(element.Ancestors("scene").First(), element);
		}

		internal void LoadApplicationScene() => new NibLoader(_document, null).Load(_document.Descendants("scene").First(s => s.Descendants("application").Any()), null);

		internal static void LoadNib(string name, NSWindowController owner)
		{
			var document = Document(name + ".xib");
			new NibLoader(document, owner).Load(document.Root, null);
			if (owner.Window != null)
				owner.Window._name ??= name;
		}

		private static XDocument Document(string file)
		{
			var path = Path.Combine(NSBundle.MainBundle.ResourcePath, file);
			lock (_documents)
				return _documents.TryGetValue(path, out var document) ? document : _documents[path] = XDocument.Load(path);
		}
	}

	internal sealed class NibLoader
	{
		private static readonly Dictionary<string, Type> _elementClasses = new Dictionary<string, Type>
		{
			["window"] = typeof(NSWindow), ["view"] = typeof(NSView), ["customView"] = typeof(NSView), ["clipView"] = typeof(NSView),
			["scrollView"] = typeof(NSScrollView), ["textField"] = typeof(NSTextField), ["searchField"] = typeof(NSTextField), ["button"] = typeof(NSButton),
			["comboBox"] = typeof(NSComboBox), ["slider"] = typeof(NSSlider), ["imageView"] = typeof(NSImageView), ["progressIndicator"] = typeof(NSProgressIndicator),
			["textView"] = typeof(NSTextView), ["tableView"] = typeof(NSTableView), ["tableColumn"] = typeof(NSTableColumn), ["tabView"] = typeof(NSTabView),
			["tabViewItem"] = typeof(NSTabViewItem), ["toolbarItem"] = typeof(NSToolbarItem), ["menuItem"] = typeof(NSMenuItem), ["arrayController"] = typeof(NSArrayController),
			["customObject"] = typeof(NSObject), ["windowController"] = typeof(NSWindowController), ["viewController"] = typeof(NSViewController),
		};
		private static readonly Dictionary<string, Type> _registered = new Dictionary<string, Type>();
		private readonly XDocument _document;
		private readonly NSObject _owner;
		private readonly Dictionary<string, NSObject> _objects = new Dictionary<string, NSObject>();
		private readonly List<(XElement Element, NSObject Object)> _built = new List<(XElement, NSObject)>();
		private readonly HashSet<XElement> _scenes = new HashSet<XElement>();

		internal NibLoader(XDocument document, NSObject owner)
		{
			_document = document;
			_owner = owner;
		}

		internal NSObject Load(XElement scene, XElement root)
		{
			Build(scene);
			Connect();
			Awake();
			return root == null ? null : _objects[(string)root.Attribute("id")];
		}

		/// <summary>
		/// Creates the scene's objects, and those of the scenes its segues lead to
		/// </summary>
		private void Build(XElement scene)
		{
			_scenes.Add(scene);
			foreach (var element in scene.Elements("objects").Elements())
				Create(element, null, "objects");
			foreach (var segue in scene.Descendants("segue"))
			{
				var destination = _document.Descendants().FirstOrDefault(e => (string)e.Attribute("id") == (string)segue.Attribute("destination"))?.Ancestors("scene").FirstOrDefault();
				if (destination != null && !_scenes.Contains(destination))
					Build(destination);
			}
		}

		private void Create(XElement element, NSObject parent, string container)
		{
			var id = (string)element.Attribute("id");
			var key = (string)element.Attribute("key");
			var obj = id == null || _objects.ContainsKey(id) ? null : Make(element, id, container);
			if (obj != null)
			{
				_objects[id] = obj;
				_built.Add((element, obj));
				Attach(parent, obj);
				Apply(element, obj);
			}
			else if (key == "cell" && parent is NSControl || key == "headerCell" && parent is NSTableColumn)
				Apply(element, parent);
			else if (key == "contentRect" && parent is NSWindow window)
				window.SetFrame(new CGRect(Number(element, "x"), Number(element, "y"), Number(element, "width"), Number(element, "height")), false, false);
			foreach (var child in element.Elements())
				if (child.Name != "connections" && child.Name != "prototypeCellViews")
					Create(child, obj ?? parent, element.Name.LocalName);
		}

		private NSObject Make(XElement element, string id, string container)
		{
			var name = element.Name.LocalName;
			if (id == "-1" || (string)element.Attribute("sceneMemberID") == "firstResponder")
				return null;
			if (id == "-2")
				return _owner;
			if (id == "-3" || name == "application")
				return NSApplication.SharedApplication;

			var customClass = (string)element.Attribute("customClass");
			var type = customClass == null ? null : Registered(customClass);
			if (customClass != null && type == null)
				Console.Error.WriteLine($"Unknown class {customClass} in Interface Builder file.");
			type ??= _elementClasses.TryGetValue(name, out var t) ? t : container == "subviews" ? typeof(NSView) : null;
			if (type == null)
				return null;

			var withHandle = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr) }, null);
			var obj = (NSObject)(withHandle != null ? withHandle.Invoke(new object[] { IntPtr.Zero }) : Activator.CreateInstance(type, true));
			if (obj is NSTextField field && !(obj is NSComboBox))
				field.Editable = false;
			if (obj is NSApplicationDelegate appDelegate)
				NSApplication.SharedApplication.Delegate ??= appDelegate;
			return obj;
		}

		/// <summary>
		/// The managed class registered under an Objective-C class name
		/// </summary>
		private static Type Registered(string name)
		{
			lock (_registered)
			{
				if (!_registered.ContainsKey(name))
				{
					foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
						try { AppDomain.CurrentDomain.Load(AssemblyName.GetAssemblyName(file)); }
						catch (Exception) { }
					foreach (var type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).Where(typeof(NSObject).IsAssignableFrom))
						_registered.TryAdd(type.GetCustomAttribute<RegisterAttribute>(false)?.Name ?? type.Name, type);
				}
				return _registered.TryGetValue(name, out var registered) ? registered : null;
			}
		}

		private static IEnumerable<Type> Types(Assembly assembly)
		{
			try { return assembly.GetTypes(); }
			catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
		}

		private static void Attach(NSObject parent, NSObject child)
		{
			switch (parent, child)
			{
				case (NSWindowController controller, NSWindow window): controller.Window = window; break;
				case (NSWindow window, NSView view): window.ContentView = view; break;
				case (NSViewController controller, NSView view): controller.View = view; break;
				case (NSTabViewItem item, NSView view): item.View = view; break;
				case (NSTabView tabs, NSTabViewItem item): tabs.Add(item); break;
				case (NSTableView table, NSTableColumn column): table.AddColumn(column); break;
				case (NSView superview, NSView view): superview.AddSubview(view); break;
			}
		}

		private static void Apply(XElement element, NSObject o)
		{
			foreach (var attribute in element.Attributes())
			{
				var value = attribute.Value;
				var yes = value == "YES";
				switch (attribute.Name.LocalName, o)
				{
					case ("identifier", NSView x): x.Identifier = value; break;
					case ("identifier", NSTableColumn x): x.Identifier = value; break;
					case ("title", NSControl x): x.StringValue = value; break;
					case ("title", NSWindow x): x.Title = value; break;
					case ("title", NSTableColumn x): x.Title = value; break;
					case ("hidden", NSView x): x.Hidden = yes; break;
					case ("editable", NSTextField x): x.Editable = yes; break;
					case ("editable", NSTextView x): x.Editable = yes; break;
					case ("editable", NSTableColumn x): x.Editable = yes; break;
					case ("enabled", NSControl x): x.Enabled = yes; break;
					case ("enabled", NSToolbarItem x): x.Enabled = yes; break;
					case ("autovalidates", NSToolbarItem x): x.Autovalidates = yes; break;
					case ("state", NSButton x): x.State = value == "on" ? NSCellStateValue.On : NSCellStateValue.Off; break;
					case ("type", NSButton x): x._toggles = value == "check" || value == "radio"; break;
					case ("image", NSImageView x): x.Image = NSImage.ImageNamed(value); break;
					case ("image", NSToolbarItem x): x.Image = NSImage.ImageNamed(value); break;
					case ("doubleValue", NSControl x): x.DoubleValue = Number(element, "doubleValue"); break;
					case ("doubleValue", NSProgressIndicator x): x.DoubleValue = Number(element, "doubleValue"); break;
					case ("allowsEmptySelection", NSTableView x): x.AllowsEmptySelection = yes; break;
				}
				if (attribute.Name.LocalName is "identifier" or "storyboardIdentifier" or "title" or "label")
					Host.Name(value, o);
			}
		}

		private static double Number(XElement element, string attribute) => double.Parse((string)element.Attribute(attribute) ?? "0", CultureInfo.InvariantCulture);

		private NSObject Find(string id) => id != null && _objects.TryGetValue(id, out var obj) ? obj : null;

		/// <summary>
		/// Sets the outlets, wires the actions to their targets, gives window controllers their content and applies the bindings
		/// </summary>
		private void Connect()
		{
			foreach (var (element, obj) in _built)
			{
				if (obj is NSTableColumn column)
					column._boundKey = element.Descendants("binding").Where(b => (string)b.Attribute("name") == "value").Select(b => ((string)b.Attribute("keyPath")).Split('.').Last()).FirstOrDefault();
				foreach (var connection in element.Elements("connections").Elements())
				{
					var destination = Find((string)connection.Attribute("destination"));
					var keyPath = (string)connection.Attribute("keyPath");
					switch (connection.Name.LocalName, obj, destination)
					{
						case ("outlet", _, NSObject value):
							Selectors.SetOutlet(obj, (string)connection.Attribute("property"), value);
							Host.Name((string)connection.Attribute("property"), value);
							break;
						case ("action", _, _):
							var selector = (string)connection.Attribute("selector");
							var target = Find((string)connection.Attribute("target"));
							if (obj is NSControl control)
								(control._target, control._action) = (target, selector);
							else if (obj is NSToolbarItem item)
								(item._target, item._action) = (target, selector);
							Host.Name(selector, obj);
							break;
						case ("segue", NSWindowController controller, NSViewController content):
							controller.ContentViewController = content;
							break;
						case ("binding", NSArrayController arrayController, NSObject source) when (string)connection.Attribute("name") == "contentArray":
							arrayController.BindContent(source, keyPath);
							break;
						case ("binding", NSTableView table, NSArrayController arrayController) when (string)connection.Attribute("name") == "content":
							table._content = arrayController;
							arrayController._tables.Add(table);
							table.ReloadData();
							break;
					}
				}
			}
		}

		private void Awake()
		{
			foreach (var (element, obj) in _built)
				if (obj is NSWindowController controller && controller.Window != null)
					controller.Window._name ??= (string)element.Attribute("storyboardIdentifier");
			foreach (var (_, obj) in _built)
				obj.AwakeFromNib();
			foreach (var controller in _built.Select(b => b.Object).OfType<NSViewController>())
				controller.ViewDidLoad();
			foreach (var controller in _built.Select(b => b.Object).OfType<NSWindowController>())
				controller.WindowDidLoad();
		}
	}
}
