// Stands in for AppKit's fonts, colors, images and standard panels (NSFont, NSFontManager, NSFontPanel, NSColor, NSImage, NSAlert, NSOpenPanel).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Foundation;

namespace AppKit
{
	public enum NSAlertStyle : ulong { Warning, Informational, Critical }

	public enum NSAlertButtonReturn : long { First = 1000 }

	public partial class NSFont : NSObject
	{
		private NSFont(string name, double size)
		{
			FontName = name;
			PointSize = size > 0 ? size : SystemFontSize;
		}

		public static double SystemFontSize => 13;

		public string FontName { get; }

		public double PointSize { get; }

		public override string Description => $"{FontName} {PointSize}";

		public static NSFont FromFontName(string fontName, double fontSize) => new NSFont(fontName, fontSize);

		public static NSFont UserFontOfSize(double fontSize) => new NSFont("Helvetica", fontSize);

		public static NSFont SystemFontOfSize(double fontSize) => new NSFont(".AppleSystemUIFont", fontSize);
	}

	public partial class NSFontManager : NSObject
	{
		public static NSFontManager SharedFontManager { get; } = new NSFontManager();

		public NSFont SelectedFont { get; internal set; } = NSFont.UserFontOfSize(NSFont.SystemFontSize);
	}

	public partial class NSFontPanel : NSWindow
	{
		public static NSFontPanel SharedFontPanel { get; } = new NSFontPanel { Title = "Fonts" };

		public void SetPanelFont(NSFont fontObj, bool isMultiple) => NSFontManager.SharedFontManager.SelectedFont = fontObj;
	}

	public partial class NSColor : NSObject
	{
		public static NSColor Clear => new NSColor();

		public static NSColor ControlBackground => new NSColor();

		public static NSColor FromRgb(int red, int green, int blue) => new NSColor();
	}

	public partial class NSImage : NSObject
	{
		public NSImage(string fileName) { Name = Path.GetFileName(fileName); }

		public string Name { get; }

		/// <summary>
		/// An image of the app's Resources folder, by file name with or without its extension
		/// </summary>
		public static NSImage ImageNamed(string name)
		{
			var folder = new DirectoryInfo(NSBundle.MainBundle.ResourcePath);
			var file = folder.Exists ? folder.GetFiles().FirstOrDefault(f => f.Name == name || Path.GetFileNameWithoutExtension(f.Name) == name) : null;
			return file == null ? null : new NSImage(file.FullName);
		}

		public static NSImage GetSystemSymbol(string symbolName, string accessibilityDescription) => new NSImage(symbolName);
	}

	public partial class NSAlert : NSObject
	{
		private readonly List<string> _buttons = new List<string>();

		public NSAlertStyle AlertStyle { get; set; }

		public string MessageText { get; set; } = "";

		public string InformativeText { get; set; } = "";

		public NSButton AddButton(string title)
		{
			_buttons.Add(title);
			return new NSButton { Title = title };
		}

		/// <summary>
		/// Shows the alert on the host's screen and answers with the button the host was told to press, else the first one
		/// </summary>
		public nint RunModal()
		{
			Host.Out($"Alert: {MessageText}" + (string.IsNullOrEmpty(InformativeText) ? "" : $" | {InformativeText}") + (_buttons.Count > 0 ? $" [{string.Join("/", _buttons)}]" : ""));
			return Host.AlertAnswers.TryDequeue(out var answer) ? answer : (nint)NSAlertButtonReturn.First;
		}

		public nint RunSheetModal(NSWindow window) => RunModal();

		public void BeginSheet(NSWindow window) => RunModal();
	}

	public partial class NSOpenPanel : NSObject
	{
		public static NSOpenPanel OpenPanel => new NSOpenPanel();

		public bool CanChooseFiles { get; set; } = true;

		public bool CanChooseDirectories { get; set; }

		public bool AllowsMultipleSelection { get; set; }

		public string[] AllowedFileTypes { get; set; }

		public NSUrl[] Urls { get; private set; } = Array.Empty<NSUrl>();

		/// <summary>
		/// Chooses the file the host was told to choose, when the panel allows it; cancels otherwise
		/// </summary>
		public nint RunModal()
		{
			var chosen = Host.OpenPanelFiles.TryDequeue(out var file) && (Directory.Exists(file) ? CanChooseDirectories
				: CanChooseFiles && (AllowedFileTypes == null || AllowedFileTypes.Contains(Path.GetExtension(file).TrimStart('.'))));
			Urls = chosen ? new[] { NSUrl.FromFilename(file) } : Array.Empty<NSUrl>();
			Host.Out(chosen ? $"Open panel: {file}" : "Open panel: cancelled");
			return (nint)(chosen ? NSModalResponse.OK : NSModalResponse.Cancel);
		}
	}
}
