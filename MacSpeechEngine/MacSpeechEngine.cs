/*
 * Provides the macOS speech engine through NSSpeechSynthesizer, using one synthesizer for playback
 * and a second to render text into audio for recognition. The constructor runs on the main thread
 * and builds the voice lists, the map from voice names to voice identifiers, and the per-language
 * recognizers. Speak, SetVoiceToUse, Stop and IsPlaying all work on the playback synthesizer.
 * Recognize picks a voice for the target language, speaks the filtered text into a temporary AIFF
 * file, and passes that file to the matching NativeSpeechRecognizer. It deletes the file on every
 * path that reaches it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using Foundation;

namespace Jalmebex.PhonoWriter.SpeechEngines.Mac
{
    [System.ComponentModel.Composition.Export(typeof(SpeechEngine))]
    public class MacSpeechEngine : SpeechEngine
    {
        private RecognizersManager _recognizersManager;
        private NSSpeechSynthesizer _synthesizer;
        private NSSpeechSynthesizer _recogSynthesizer;
        /// <summary>
        /// Holds either a voice identifier, set by the constructor, or a two-letter language code,
        /// set by Recognize. Recognize searches for a voice whenever its language differs from this
        /// value.
        /// </summary>
        private string _lastUsedVoice;

        /// <summary>
        /// Maps each voice's display name to its synthesizer identifier. SetVoiceToUse reads it
        /// after stripping the "(xx)" suffix.
        /// </summary>
        private Dictionary<string, string> _voices;
        public override bool IsPlaying { get => _synthesizer.IsSpeaking; }

        public MacSpeechEngine()
        {
            // InvokeOnMainThread waits until the delegate has finished. The fields are therefore
            // filled by the time the constructor returns.
            NSApplication.SharedApplication.InvokeOnMainThread(() =>
                {
                    _voices = new Dictionary<string, string>();

                    _synthesizer = new NSSpeechSynthesizer();
                    _recognizersManager = new RecognizersManager();
                    _recognizersManager.Initialize();
                    AvailableCultures = new List<string>();
                    AvailableLanguages = new List<string>();
                    AvailableVoices = new List<string>();

                    HashSet<string> languages = new HashSet<string>();
                    foreach (string voice in NSSpeechSynthesizer.AvailableVoices)
                    {
                        string name = NSSpeechSynthesizer.AttributesForVoice(voice)["VoiceName"].ToString();
                        string lang = NSSpeechSynthesizer.AttributesForVoice(voice)["VoiceLanguage"].ToString();

                        // Entries read like "Thomas (fr)": the display name plus the first two
                        // characters of the voice language, or nothing when the language has fewer
                        // than two characters.
                        AvailableVoices.Add(string.Format("{0} ({1})", name, lang.Length > 1 ? lang.Substring(0, 2) : ""));
                        // Keyed by display name, so Add throws if two voices report the same name.
                        _voices.Add(name, voice);
                        languages.Add(lang);
                    }
                    AvailableLanguages = languages.ToList();
                    _recogSynthesizer = new NSSpeechSynthesizer();

                    // The first voice whose identifier contains "thomas" becomes the recognition
                    // voice at rate 160. The return ends only this lambda. If no voice matches,
                    // _lastUsedVoice stays null and the second synthesizer keeps its default
                    // voice.
                    foreach (string voice in NSSpeechSynthesizer.AvailableVoices)
                    {
                        if (voice.Contains("thomas"))
                        {
                            _lastUsedVoice = voice;
                            _recogSynthesizer.Voice = voice;
                            _recogSynthesizer.Rate = 160f;
                            return;
                        }
                    }
                });
        }

        public override string ShortName
        {
            get
            {
                return "MacSpeechEngine";
            }
        }

        public override string FullName
        {
            get
            {
                return "Speech Synthesis in macOS";
            }
        }

        /// <summary>
        /// Only the recognizers are disposed here; the synthesizers are left alone.
        /// </summary>
        public override void Dispose()
        {
            _recognizersManager.Dispose();
        }
        public override void Speak(string text, string lang, float volume, float speed)
        {
            NSApplication.SharedApplication.InvokeOnMainThread(() =>
            {
                // Rate and volume are applied on every call. StartSpeakingString returns without
                // waiting for playback to finish.
                _synthesizer.Rate = speed;
                _synthesizer.Volume = volume;
                _synthesizer.StartSpeakingString(text);
            });
        }

        public override List<Result> Recognize(string text, string lang, string voice, ParallelOptions parallelOptions)
        {
            // Text of zero or one character yields no results, and nothing is synthesized.
            if (text.Length <= 1)
            {
                return new List<Result>();
            }

            // Keeps the two-letter prefix, so "fr-FR" becomes "fr". The language must have at
            // least two characters.
            lang = lang.Substring(0, 2);
            string idealVoice = "";
            // Each value is matched as a case-insensitive substring of "Name (xx)". For example,
            // "(de)" matches any German voice. Any value that matches no voice leads to the
            // fallback below.
            switch (lang)
            {
                case "fr":
                    idealVoice = "thomas";
                    break;
                case "de":
                    idealVoice = "(de)";
                    break;
                case "en":
                    idealVoice = "daniel";
                    break;
                case "es":
                    idealVoice = "paulina";
                    break;
                case "it":
                    idealVoice = "(it)";
                    break;
                default:
                    idealVoice = "-this-should-not-work";
                    break;
            }

            if (lang != _lastUsedVoice)
            {
                NSApplication.SharedApplication.InvokeOnMainThread(() =>
                    {
                        bool found = false;
                        foreach (string voiceId in NSSpeechSynthesizer.AvailableVoices)
                        {
                            string name = NSSpeechSynthesizer.AttributesForVoice(voiceId)["VoiceName"].ToString();
                            string voiceLanguage = NSSpeechSynthesizer.AttributesForVoice(voiceId)["VoiceLanguage"].ToString().Substring(0, 2);

                            string availableVoice = string.Format("{0} ({1})", name, voiceLanguage.Length > 1 ? voiceLanguage : "");
                            if (voiceLanguage == lang && availableVoice.ToLower().Contains(idealVoice.ToLower()))
                            {
                                _recogSynthesizer.Voice = voiceId;
                                _lastUsedVoice = lang;
                                _recogSynthesizer.Rate = 160f;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            // Falls back to the playback voice without updating _lastUsedVoice.
                            // The search then runs again on the next call for this language.
                            _recogSynthesizer.Voice = _synthesizer.Voice;
                        }
                    });
            }

            // Keeps only letters, digits, whitespace and hyphens. For example, "l'été!" becomes
            // "lété".
            text = new string(text.Where(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c) || c == '-').ToArray());

            // The file name comes from the string hash, so identical filtered texts map to the
            // same temporary path.
            string filename = text.GetHashCode().ToString();
            NSUrl url = new NSUrl(Path.Combine(Path.GetTempPath(), filename + ".aiff"), false);

            NSApplication.SharedApplication.InvokeOnMainThread(() =>
                {
                    _recogSynthesizer.StartSpeakingStringtoURL(text, url);
                    // Polls every 50 ms until rendering ends. The file is complete when
                    // InvokeOnMainThread returns.
                    while (_recogSynthesizer.IsSpeaking)
                    {
                        Thread.Sleep(50);
                    }
                    _recogSynthesizer.StopSpeaking();
                });
            if (!File.Exists(url.Path))
            {
                return new List<Result>();
            }
            FileInfo fileInfo = new FileInfo(url.Path);
            // An empty file is deleted and gives no results. Exceptions from reading the length or
            // deleting the file are swallowed, and processing continues.
            try
            {
                if (fileInfo.Length == 0)
                {
                    File.Delete(url.Path);
                    return new List<Result>();
                }
            }
            catch (Exception)
            { }

            // Cancellation is checked only after synthesis, just before the costlier recognition
            // step.
            if (parallelOptions.CancellationToken.IsCancellationRequested)
            {
                File.Delete(url.Path);
                return new List<Result>();
            }

            // GetRecognizer throws for any code other than the five created by
            // RecognizersManager.Initialize. The results are capped at 20.
            List<Result> results = _recognizersManager.GetRecognizer(lang).Process(url, parallelOptions).Take(20).ToList();
            File.Delete(url.Path);
            return results;
        }

        public override void SetVoiceToUse(string voiceName)
        {
            NSApplication.SharedApplication.InvokeOnMainThread(() =>
                {
                    string voice = voiceName;
                    int index = voiceName.LastIndexOf('(');
                    if (index > 0)
                    {
                        // For "Thomas (fr)", index is 7, and the substring of length 6 gives
                        // "Thomas", which also drops the space. A name without "(" is used whole.
                        voice = voiceName.Substring(0, index - 1);
                    }

                    if (_voices.ContainsKey(voice))
                    {
                        _synthesizer.Voice = _voices[voice];
                    }
                    else
                    {
                        _synthesizer.Voice = NSSpeechSynthesizer.DefaultVoice;
                    }
                });
        }

        public override void Stop()
        {
            // The null-conditional guards against _synthesizer not having been created yet.
            _synthesizer?.StopSpeaking();
        }
    }
}
