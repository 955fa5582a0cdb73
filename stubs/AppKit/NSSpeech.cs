// Stands in for the macOS speech and spelling services (NSSpeechSynthesizer, NSSpellChecker) with the Debian word lists.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// The words of a language, from the Debian word list installed for it (wfrench, wamerican)
	/// </summary>
	internal static class WordLists
	{
		private static readonly ConcurrentDictionary<string, string[]> _lists = new ConcurrentDictionary<string, string[]>();

		internal static string[] For(string language)
		{
			var file = (language ?? "").Length < 2 ? null : language.Substring(0, 2).ToLowerInvariant() switch
			{
				"fr" => "french",
				"en" => "american-english",
				_ => null,
			};
			return file == null ? Array.Empty<string>() : _lists.GetOrAdd(file, f => File.Exists("/usr/share/dict/" + f)
				? File.ReadLines("/usr/share/dict/" + f).Where(w => w.Length > 0 && w.All(c => char.IsLetter(c) || c == '-')).ToArray()
				: Array.Empty<string>());
		}
	}

	public partial class NSSpeechSynthesizer : NSObject
	{
		private const string VoicePrefix = "com.apple.speech.synthesis.voice.";
		private static readonly string[][] _voices =
		{
			new[] { "thomas", "Thomas", "fr_FR" }, new[] { "amelie", "Amélie", "fr_CA" }, new[] { "daniel", "Daniel", "en_GB" }, new[] { "samantha", "Samantha", "en_US" },
		};
		private DateTime _speakingUntil;

		public static string[] AvailableVoices => _voices.Select(v => VoicePrefix + v[0]).ToArray();

		public static string DefaultVoice => VoicePrefix + "samantha";

		public static NSDictionary AttributesForVoice(string voice)
		{
			var v = _voices.FirstOrDefault(x => VoicePrefix + x[0] == voice);
			return v == null ? new NSDictionary() : NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(v[1]), new NSString(v[2]) },
				new NSObject[] { new NSString("VoiceName"), new NSString("VoiceLanguage") });
		}

		public string Voice { get; set; } = DefaultVoice;

		/// <summary>
		/// Words per minute
		/// </summary>
		public float Rate { get; set; } = 175;

		public float Volume { get; set; } = 1;

		public bool IsSpeaking => DateTime.UtcNow < _speakingUntil;

		/// <summary>
		/// Speaks on the host's screen, for as long as the text takes at this rate
		/// </summary>
		public bool StartSpeakingString(string text)
		{
			Host.Out($"Speaking: {text}");
			_speakingUntil = DateTime.UtcNow.AddMinutes(Math.Max(1, text.Length / 5.0) / Math.Max(Rate, 1));
			return true;
		}

		/// <summary>
		/// Records the speech to the file: the stand-in's recording is the text itself
		/// </summary>
		public bool StartSpeakingStringtoURL(string text, NSUrl url)
		{
			File.WriteAllText(url.Path, text);
			return true;
		}

		/// <summary>
		/// Stops the speech; one cut short shows on the host's screen
		/// </summary>
		public void StopSpeaking()
		{
			if (IsSpeaking)
				Host.Out("Speech stopped");
			_speakingUntil = DateTime.MinValue;
		}
	}

	public partial class NSSpellChecker : NSObject
	{
		public static NSSpellChecker SharedSpellChecker { get; } = new NSSpellChecker();

		/// <summary>
		/// The words of the language's list that complete the partial word in the range, shortest first, in its case
		/// </summary>
		public string[] CompletionsForPartialWordRange(NSRange range, string text, string language, nint inSpellDocumentWithTag)
		{
			var partial = text.Substring((int)range.Location, (int)range.Length);
			if (partial.Length == 0)
				return Array.Empty<string>();
			var capital = char.IsUpper(partial[0]);
			return WordLists.For(language).Where(w => w.Length > partial.Length && w.StartsWith(partial, StringComparison.OrdinalIgnoreCase))
				.Select(w => capital ? char.ToUpper(w[0]) + w.Substring(1) : w).Distinct().OrderBy(w => w.Length).ThenBy(w => w, StringComparer.Ordinal).ToArray();
		}
	}
}
