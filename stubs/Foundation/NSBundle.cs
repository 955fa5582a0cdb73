// Stands in for Foundation's NSBundle: the PhonoWriter.app folder, its Info.plist and its Localizable.strings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Foundation
{
	public partial class NSBundle : NSObject
	{
		private static NSBundle _mainBundle;
		private NSDictionary _infoDictionary;
		private Dictionary<string, string> _strings;

		private NSBundle(string path) { BundlePath = path; }

		/// <summary>
		/// The app folder: PHONOWRITER_BUNDLE when set, else the one holding Contents/MonoBundle where the program runs
		/// </summary>
		public static NSBundle MainBundle => _mainBundle ??= new NSBundle(Path.GetFullPath(Environment.GetEnvironmentVariable("PHONOWRITER_BUNDLE")
			?? Path.Combine(AppContext.BaseDirectory, "..", "..")).TrimEnd('/'));

		public string BundlePath { get; }

		public string ResourcePath => Path.Combine(BundlePath, "Contents", "Resources");

		public NSDictionary InfoDictionary => _infoDictionary ??= ReadPlist(Path.Combine(BundlePath, "Contents", "Info.plist"));

		/// <summary>
		/// The text of Localizable.strings (the only table) for the key, else the value, else the key
		/// </summary>
		public NSString GetLocalizedString(string key, string value = null, string table = null)
		{
			var strings = _strings ??= ReadStrings(Path.Combine(ResourcePath, "Localizable.strings"));
			return new NSString(strings.TryGetValue(key, out var s) ? s : string.IsNullOrEmpty(value) ? key : value);
		}

		private static Dictionary<string, string> ReadStrings(string path)
		{
			const string quoted = "\"((?:[^\"\\\\]|\\\\.)*)\"";
			return !File.Exists(path) ? new Dictionary<string, string>() : Regex.Matches(File.ReadAllText(path), quoted + @"\s*=\s*" + quoted + @"\s*;")
				.GroupBy(m => Regex.Unescape(m.Groups[1].Value)).ToDictionary(g => g.Key, g => Regex.Unescape(g.Last().Groups[2].Value));
		}

		private static NSDictionary ReadPlist(string path)
		{
			var dict = new NSDictionary();
			if (File.Exists(path))
				foreach (var key in XDocument.Load(path).Root.Element("dict").Elements("key"))
					dict._map[new NSString(key.Value)] = new NSString(key.ElementsAfterSelf().First().Value);
			return dict;
		}
	}
}
