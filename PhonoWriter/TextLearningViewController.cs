/*
 * Learns word sequences from text the user types. On every edit, UpdateStatus splits the text into
 * words, rebuilds the list of consecutive word pairs and shows the word and distinct-pair counts.
 * The button saves each word into the current dictionary and records every pair as a relationship.
 * The pairs list is the state shared between these two steps.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using Jalmebex.PhonoWriter.Core.Database.Models;
using Jalmebex.PhonoWriter.Core.Utils;
using Jalmebex.PhonoWriter.Shared.Predictions.Algorithms.Fuzzy;

namespace Jalmebex.PhonoWriter.Mac
{
	[Register("TextLearnerViewController")]
	public class TextLearningViewController : NSViewController
	{
		/// <summary>
		/// Holds the consecutive word pairs from the last UpdateStatus, duplicates included.
		/// </summary>
		List<Tuple<string, string>> pairs;
		Regex regex;

		Shared.App App => PhonoWriter.Shared.App.Current;

		[Outlet]
		NSButton Button { get; set; }

		[Outlet]
		NSProgressIndicator Spinner { get; set; }

		[Outlet]
		NSTextField StatsTextField { get; set; }

		[Outlet]
		NSTextView TextView { get; set; }

		public TextLearningViewController(IntPtr handle) : base(handle)
		{
			pairs = new List<Tuple<string, string>>();
			// Matches runs of word characters, so "l'eau, 2 fois" yields "l", "eau", "2" and
			// "fois".
			regex = new Regex("(\\w+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
		}


		protected override void Dispose(bool disposing)
		{
			ReleaseDesignerOutlets();
			base.Dispose(disposing);
		}



		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
			StatsTextField.StringValue = string.Format(NSBundle.MainBundle.GetLocalizedString("TextLearningStats"), 0, 0);
			TextView.TextDidChange += TextView_TextDidChange;
			UpdateStatus();
		}

		public void Reset()
		{
			// The status is refreshed directly after clearing so that the pairs and counts follow
			// the empty text.
			TextView.TextStorage.MutableString.SetString(NSString.Empty);
			UpdateStatus();
		} 

		private void Save()
		{
			// Configuration.Dictionary is used as a 1-based index into Languages.
			var dictionary = App.LanguagesManager.Languages[App.Configuration.Dictionary - 1];
			var matches = regex.Matches(TextView.TextStorage.MutableString.ToString());

			// A single word makes no pair, so it is created on its own; with two or more words,
			// the pairs loop below creates every word.
			if (matches.Count == 1)
			{
				CreateWordInCurrentDictionary(matches[0].Value);
			}

			foreach (var pair in pairs)
			{
				var firstWord = CreateWordInCurrentDictionary(pair.Item1);
				var secondWord = CreateWordInCurrentDictionary(pair.Item2);

				// Relationships are sent once per pair occurrence, so a repeated pair is sent
				// again.
				App.PredictionsService.UpdateRelationship(dictionary, firstWord.Text, secondWord.Text);
			}
		}

		private Word CreateWordInCurrentDictionary(string word)
		{
			var dictionary = App.LanguagesManager.Languages[App.Configuration.Dictionary - 1];
			// The fuzzy key is computed with the dictionary's Id taken as a language value.
			var fuzzy = Fuzzy.GetKey(word, (Core.Enumerations.LanguagesEnum)dictionary.Id);
			return dictionary.Create(new Word(dictionary.Id, word, fuzzy));
		}

		private void UpdateStatus()
		{ 
			var matches = regex.Matches(TextView.Value);
			
			pairs.Clear();
			
			int nbPairs = 0;

			// Pairs each word with the next. For "a b a b" the list holds (a,b), (b,a), (a,b), and
			// nbPairs is 2 because Tuple compares by value.
			for (int i = 0; i < matches.Count - 1; i++)
			{
				var pair = new Tuple<string, string>(matches[i].Value, matches[i + 1].Value);
				
				if (!pairs.Contains(pair))
				{
					nbPairs++;
				}

				pairs.Add(pair);
			}

			StatsTextField.StringValue = string.Format(NSBundle.MainBundle.GetLocalizedString("TextLearningStats"), matches.Count, nbPairs);

			// Saving needs at least one word.
			Button.Enabled = matches.Count > 0;
		}

		private void TextView_TextDidChange(object sender, EventArgs e)
		{
			UpdateStatus();
		}

		[Action("Button_Clicked:")]
		void Button_Clicked(NSButton sender)
		{
			Button.Enabled = false;

			Spinner.StartAnimation(this);

			// The save is queued back onto the main thread through a worker task. The click
			// handler therefore returns with the button disabled and the spinner started before
			// the save runs.
			Task.Run(() =>
			{
				System.Threading.Thread.Sleep(20);

				InvokeOnMainThread(() =>
				{
					Save();
					Spinner.StopAnimation(this);

					Button.Enabled = true;
					var alert = new NSAlert()
					{
						AlertStyle = NSAlertStyle.Informational,
						InformativeText = NSBundle.MainBundle.GetLocalizedString("TextLearningSave"),
						MessageText = NSBundle.MainBundle.GetLocalizedString("TextLearning"),
					};

					// The confirmation is shown as a sheet on this view's window.
					alert.RunSheetModal(View.Window);
				});
			});
		}

		void ReleaseDesignerOutlets()
		{
			if (Button != null)
			{
				Button.Dispose();
				Button = null;
			}

			if (TextView != null)
			{
				TextView.Dispose();
				TextView = null;
			}

			if (StatsTextField != null)
			{
				StatsTextField.Dispose();
				StatsTextField = null;
			}

			if (Spinner != null)
			{
				Spinner.Dispose();
				Spinner = null;
			}
		}
	}
}
