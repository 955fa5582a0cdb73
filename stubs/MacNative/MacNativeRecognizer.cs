// Stands in for the binding Apple's generator makes from BindingsFramework with the maker's native recognizer framework:
// it recognizes a recording made by the NSSpeechSynthesizer stand-in.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using AppKit;
using Foundation;

namespace Jalmebex.PhonoWriter.SpeechEngines.MacNative
{
	public partial class MacNativeRecognizer : NSObject
	{
		private static readonly ConcurrentDictionary<string, (string Word, string Sound)[]> _sounds = new ConcurrentDictionary<string, (string, string)[]>();
		private readonly NSLocale _locale;
		private bool _authorized;

		public MacNativeRecognizer(NSLocale locale)
		{
			_locale = locale;
		}

		public void PromptPermissionIfNecessary() => _authorized = true;

		/// <summary>
		/// Each word heard in the recording, sure, then the words of the locale's language that sound closest to it
		/// </summary>
		public MacRecognizerResults[] RecognizeFromFile(NSUrl fileUrl)
		{
			if (!_authorized || !File.Exists(fileUrl.Path))
				return Array.Empty<MacRecognizerResults>();

			var words = _sounds.GetOrAdd(_locale.LanguageCode, language => WordLists.For(language).Select(w => (w, Sound(w))).ToArray());
			var results = new List<(string Text, float Value)>();
			foreach (var heard in File.ReadAllText(fileUrl.Path).Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
			{
				var sound = Sound(heard);
				var max = sound.Length > 5 ? 2 : 1;
				results.Add((heard, 1f));
				results.AddRange(words
					.Where(w => Math.Abs(w.Sound.Length - sound.Length) <= max && !w.Word.Equals(heard, StringComparison.OrdinalIgnoreCase))
					.Select(w => (w.Word, Distance: Distance(w.Sound, sound, max)))
					.Where(w => w.Distance <= max)
					.OrderBy(w => w.Distance)
					.Take(10)
					.Select(w => (w.Word, 1f - (float)w.Distance / (sound.Length + 1))));
			}
			return results.Select(r => new MacRecognizerResults { Text = r.Text, Value = new NSNumber(r.Value) }).ToArray();
		}

		/// <summary>
		/// What a word sounds like, roughly: lower case, no accents, no doubled letters
		/// </summary>
		private static string Sound(string word)
		{
			var sound = new StringBuilder();
			foreach (var c in word.ToLowerInvariant().Normalize(NormalizationForm.FormD))
				if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark && c != '-' && (sound.Length == 0 || sound[^1] != c))
					sound.Append(c);
			return sound.ToString();
		}

		private static int Distance(string a, string b, int max)
		{
			var previous = Enumerable.Range(0, b.Length + 1).ToArray();
			for (var i = 1; i <= a.Length; i++)
			{
				var current = new int[b.Length + 1];
				current[0] = i;
				for (var j = 1; j <= b.Length; j++)
					current[j] = Math.Min(Math.Min(current[j - 1], previous[j]) + 1, previous[j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
				if (current.Min() > max)
					return max + 1;
				previous = current;
			}
			return previous[b.Length];
		}
	}

	public partial class MacRecognizerResults : NSObject
	{
		public string Text { get; set; }

		public NSNumber Value { get; set; }
	}
}
