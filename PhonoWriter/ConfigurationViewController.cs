/*
 * Drives the configuration view. ViewDidLoad fills every control from Configuration and from the
 * App's language, speech and provider managers. The action handlers in the Actions part apply
 * font, voice and provider changes to the running app as they happen. Save copies the control
 * states back into Configuration and persists it; ConfigurationWindowController calls Save when
 * its window closes. Font edits go through the shared font panel, and the modifier field records
 * which target the next changeFont: message updates. The provider rows live in an NSMutableArray
 * exposed under the key providerModelArray, and every mutator brackets its change with change
 * notifications so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;
using Jalmebex.PhonoWriter.Shared.Predictions.Providers;
using Jalmebex.PhonoWriter.Mac.Models;

namespace Jalmebex.PhonoWriter.Mac
{
	public partial class ConfigurationViewController : NSViewController
	{
		/// <summary>
		/// Identifies which of the three fonts (editor, definitions or predictions) the shared font
		/// panel is editing.
		/// </summary>
		private enum FontModifier
		{
			EDITOR,
			DEFINITIONS,
			PREDICTIONS,
		}

		/// <summary>
		/// Each font button sets this before opening the panel; until then it holds the first
		/// member, EDITOR.
		/// </summary>
		private FontModifier modifier;

		/// <summary>
		/// Looked up through the application delegate on every access rather than stored.
		/// </summary>
		public App App { get => ((AppDelegate)NSApplication.SharedApplication.Delegate).App; }

		/// <summary>
		/// The as cast yields null if App.Configuration is another configuration type, and every
		/// member access through this property would then throw.
		/// </summary>
		private Configuration Configuration { get => App.Configuration as Configuration; }

		#region Constructors

		/// <summary>
		/// Called when created from unmanaged code
		/// </summary>
		public ConfigurationViewController(IntPtr handle) : base(handle)
		{
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Release all designer outlets
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Outlets are released before the provider array, and the array reference is cleared
			// after disposal so the controller keeps no handle to it.
			ReleaseDesignerOutlets();
			_providers.Dispose();
			_providers = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Releases the designer outlets.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			// Every outlet below follows the same pattern: dispose it only when set, then clear
			// the reference, so a second run does nothing.
			if (ClassicalLengthComboBox != null)
			{
				ClassicalLengthComboBox.Dispose();
				ClassicalLengthComboBox = null;
			}

			if (ClassicalNumberComboBox != null)
			{
				ClassicalNumberComboBox.Dispose();
				ClassicalNumberComboBox = null;
			}

			if (ClassicalNumberLabel != null)
			{
				ClassicalNumberLabel.Dispose();
				ClassicalNumberLabel = null;
			}

			if (ClassicalPredictionButton != null)
			{
				ClassicalPredictionButton.Dispose();
				ClassicalPredictionButton = null;
			}

			if (DefinitionsFontButton != null)
			{
				DefinitionsFontButton.Dispose();
				DefinitionsFontButton = null;
			}

			if (DictionaryComboBox != null)
			{
				DictionaryComboBox.Dispose();
				DictionaryComboBox = null;
			}

			if (DictionaryLabel != null)
			{
				DictionaryLabel.Dispose();
				DictionaryLabel = null;
			}

			if (FontButton != null)
			{
				FontButton.Dispose();
				FontButton = null;
			}

			if (fontManager != null)
			{
				fontManager.Dispose();
				fontManager = null;
			}

			if (FuzzyNumberComboBox != null)
			{
				FuzzyNumberComboBox.Dispose();
				FuzzyNumberComboBox = null;
			}

			if (FuzzyPredictionButton != null)
			{
				FuzzyPredictionButton.Dispose();
				FuzzyPredictionButton = null;
			}

			if (LanguagesComboBox != null)
			{
				LanguagesComboBox.Dispose();
				LanguagesComboBox = null;
			}

			if (NextWordPredictionButton != null)
			{
				NextWordPredictionButton.Dispose();
				NextWordPredictionButton = null;
			}

			if (NextWordPredictionComboBox != null)
			{
				NextWordPredictionComboBox.Dispose();
				NextWordPredictionComboBox = null;
			}

			if (PhoneticLengthComboBox != null)
			{
				PhoneticLengthComboBox.Dispose();
				PhoneticLengthComboBox = null;
			}

			if (PhoneticNumberComboBox != null)
			{
				PhoneticNumberComboBox.Dispose();
				PhoneticNumberComboBox = null;
			}

			if (PhoneticPredictionButton != null)
			{
				PhoneticPredictionButton.Dispose();
				PhoneticPredictionButton = null;
			}

			if (PictographicPredictionButton != null)
			{
				PictographicPredictionButton.Dispose();
				PictographicPredictionButton = null;
			}

			if (PictographicPredictionHidePicturelessButton != null)
			{
				PictographicPredictionHidePicturelessButton.Dispose();
				PictographicPredictionHidePicturelessButton = null;
			}

			if (PredictionsFontButton != null)
			{
				PredictionsFontButton.Dispose();
				PredictionsFontButton = null;
			}

			if (providersArrayController != null)
			{
				providersArrayController.Dispose();
				providersArrayController = null;
			}

			if (ProvidersTableView != null)
			{
				ProvidersTableView.Dispose();
				ProvidersTableView = null;
			}

			if (ProviderTextField != null)
			{
				ProviderTextField.Dispose();
				ProviderTextField = null;
			}

			if (TabView != null)
			{
				TabView.Dispose();
				TabView = null;
			}

			if (UseArrowKeysButton != null)
			{
				UseArrowKeysButton.Dispose();
				UseArrowKeysButton = null;
			}

			if (UseEnterButton != null)
			{
				UseEnterButton.Dispose();
				UseEnterButton = null;
			}

			if (UseFunctionalButtons != null)
			{
				UseFunctionalButtons.Dispose();
				UseFunctionalButtons = null;
			}

			if (VoiceComboBox != null)
			{
				VoiceComboBox.Dispose();
				VoiceComboBox = null;
			}

			if (VoiceSpeedSlider != null)
			{
				VoiceSpeedSlider.Dispose();
				VoiceSpeedSlider = null;
			}

			if (VoiceVolumeSlider != null)
			{
				VoiceVolumeSlider.Dispose();
				VoiceVolumeSlider = null;
			}

			if (EnabledEditorButton != null)
			{
				EnabledEditorButton.Dispose();
				EnabledEditorButton = null;
			}
		}

		private void RefreshVoiceCombobox()
		{
			// The dictionary combo box is filled from LanguagesManager.Languages in the same
			// order, so its selected index also indexes that list. SelectedIndex must therefore be
			// non-negative here.
			string currentIso = App.LanguagesManager.Languages[(int)DictionaryComboBox.SelectedIndex].Iso;
			List<string> voices = App.SpeechEnginesManager.CurrentEngine.AvailableVoices;
			// Keeps only voices whose name contains the language code in parentheses. For example,
			// an Iso of "xx" keeps a voice named "Name (xx)".
			List<string> filteredVoices = voices.Where(voice => voice.Contains("(" + currentIso + ")")).ToList();
			// When no voice names the language, the full unfiltered list is shown instead of an
			// empty one.
			if (filteredVoices.Count > 0)
				voices = filteredVoices;
			VoiceComboBox.DataSource = new StringsComboBoxDataSource(voices);

			// A saved voice that appears in the list stays selected. Otherwise the first voice
			// becomes both the selection and the saved name, and VoiceComboBox_Changed pushes it
			// to the speech engine. First() requires at least one voice.
			if (voices.Contains(Configuration.VoiceName))
			{
				VoiceComboBox.Select(Configuration.VoiceName);
			}
			else
			{
				VoiceComboBox.Select(voices.First());
				Configuration.VoiceName = voices.First();
				VoiceComboBox_Changed(null);
			}
		}

		#endregion

		#region Override Methods

		/// <summary>
		/// Called immediately when the view is starting to show itself
		/// </summary>
		public override void ViewWillAppear()
		{
			base.ViewWillAppear();
			// Each time the view appears, the last remaining tab is selected.
			TabView.SelectAt(TabView.Count - 1);
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			// on retire l'onglet pictogrammes
			TabView.Remove(TabView.Item(2));

			// fonts
			FontButton.Title = string.Format("{0} {1}", Configuration.Font, Configuration.FontSize);
			DefinitionsFontButton.Title = string.Format("{0} {1}", Configuration.DefinitionsFont, Configuration.DefinitionsFontSize);
			PredictionsFontButton.Title = string.Format("{0} {1}", Configuration.PredictionsFont, Configuration.PredictionsFontSize);

			// dictionnaries
			DictionaryComboBox.DataSource = new StringsComboBoxDataSource(App.LanguagesManager.Languages.Select(s => s.Label).ToList());
			// Dictionary is stored 1-based, so a stored 1 selects index 0; Save adds the 1 back.
			DictionaryComboBox.SelectItem(Configuration.Dictionary - 1);

			// voice
			VoiceVolumeSlider.FloatValue = Configuration.VoiceVolume;
			VoiceSpeedSlider.FloatValue = Configuration.VoiceSpeed;
			foreach (var lang in App.LanguagesManager.Languages)
				LanguagesComboBox.Add(new NSString(lang.Label));
			// Language is also stored 1-based; Math.Max maps a stored 0 or less to the first item
			// instead of index -1.
			LanguagesComboBox.SelectItem(Math.Max(0, Configuration.Language - 1));

			// predictions
			ClassicalPredictionButton.Activated += delegate (object sender, EventArgs e)
			{
				// Runs when the user toggles the checkbox, enabling or disabling its count combo
				// box to match.
				ClassicalNumberComboBox.Enabled = ClassicalPredictionButton.State == NSCellStateValue.On;
			};
			FuzzyPredictionButton.Activated += delegate (object sender, EventArgs e)
			{
				FuzzyNumberComboBox.Enabled = FuzzyPredictionButton.State == NSCellStateValue.On;
			};
			PhoneticPredictionButton.Activated += delegate (object sender, EventArgs e)
			{
				PhoneticNumberComboBox.Enabled = PhoneticPredictionButton.State == NSCellStateValue.On;
			};
			NextWordPredictionButton.Activated += delegate (object sender, EventArgs e)
			{
				NextWordPredictionComboBox.Enabled = NextWordPredictionButton.State == NSCellStateValue.On;
			};

			// Must follow the dictionary selection above, because it reads
			// DictionaryComboBox.SelectedIndex to filter the voices.
			RefreshVoiceCombobox();

			ClassicalPredictionButton.State = Configuration.ClassicPredictionActivated ? NSCellStateValue.On : NSCellStateValue.Off;
			FuzzyPredictionButton.State = Configuration.FuzzyPredictionActivated ? NSCellStateValue.On : NSCellStateValue.Off;
			PhoneticPredictionButton.State = Configuration.PhoneticPredictionActivated ? NSCellStateValue.On : NSCellStateValue.Off;
			PictographicPredictionButton.State = Configuration.PictographicPrediction ? NSCellStateValue.On : NSCellStateValue.Off;
			PictographicPredictionHidePicturelessButton.State = Configuration.PictographicHidePictureless ? NSCellStateValue.On : NSCellStateValue.Off;

			// UsesDataSource must be true for the combo box to take its items from DataSource
			// instead of its own item list.
			ClassicalNumberComboBox.UsesDataSource = true;
			ClassicalNumberComboBox.DataSource = new RangeComboBoxDataSource(1, 9);
			ClassicalNumberComboBox.IntValue = Configuration.ClassicPredictionsNumber;

			ClassicalLengthComboBox.UsesDataSource = true;
			// Minimum-length choices come from a fixed list rather than a contiguous range. The
			// same values serve the phonetic length and the next-word count.
			ClassicalLengthComboBox.DataSource = new RangeComboBoxDataSource(new int[] { 2, 3, 4, 5, 6, 7, 8, 9, 10, 20, 50 });
			ClassicalLengthComboBox.IntValue = Configuration.ClassicPredictionsMinCharNumber;

			FuzzyNumberComboBox.UsesDataSource = true;
			FuzzyNumberComboBox.DataSource = new RangeComboBoxDataSource(1, 9);
			FuzzyNumberComboBox.IntValue = Configuration.FuzzyPredictionNumber;

			PhoneticNumberComboBox.UsesDataSource = true;
			PhoneticNumberComboBox.DataSource = new RangeComboBoxDataSource(1, 9);
			PhoneticNumberComboBox.IntValue = Configuration.PhoneticPredictionNumber;

			PhoneticLengthComboBox.UsesDataSource = true;
			PhoneticLengthComboBox.DataSource = new RangeComboBoxDataSource(new List<int>() { 2, 3, 4, 5, 6, 7, 8, 9, 10, 20, 50 });
			PhoneticLengthComboBox.IntValue = Configuration.PhoneticMinCharNumber;
			NextWordPredictionButton.State = Configuration.NextWordPredictionActivated ? NSCellStateValue.On : NSCellStateValue.Off;

			NextWordPredictionComboBox.UsesDataSource = true;
			NextWordPredictionComboBox.DataSource = new RangeComboBoxDataSource(new int[] { 2, 3, 4, 5, 6, 7, 8, 9, 10, 20, 50 });
			NextWordPredictionComboBox.IntValue = Configuration.NextWordPredictionsNumber;

			// experience
			UseArrowKeysButton.State = Configuration.UseArrowKeys ? NSCellStateValue.On : NSCellStateValue.Off;
			UseFunctionalButtons.State = Configuration.UseFunctionButtons ? NSCellStateValue.On : NSCellStateValue.Off;
			UseEnterButton.State = Configuration.UseReturnButton ? NSCellStateValue.On : NSCellStateValue.Off;

			EnabledEditorButton.State = Configuration.ShowEditor ? NSCellStateValue.On : NSCellStateValue.Off;

			// Provider keys are the same strings that AddProviderButton_Clicked registers. Each
			// row's Url can therefore later remove that provider from both the manager and the
			// configuration.
			foreach (KeyValuePair<string, PredictionsProvider> kvp in App.PredictionsProvidersManager.Providers)
			{
				// The instance creator does not need to be added
				if (kvp.Key != "localhost")
					AddProvider(new ProviderModel(kvp.Key));
			}
		}

		public override NSObject RepresentedObject
		{
			get
			{
				return base.RepresentedObject;
			}
			set
			{
				base.RepresentedObject = value;
			}
		}

		/// <summary>
		/// Copies every control back into Configuration, then persists it in one Configuration.Save
		/// call at the end.
		/// </summary>
		public void Save()
		{
			Configuration.ClassicPredictionActivated = ClassicalPredictionButton.State == NSCellStateValue.On;
			Configuration.ClassicPredictionsNumber = ClassicalNumberComboBox.IntValue;
			Configuration.ClassicPredictionsMinCharNumber = ClassicalLengthComboBox.IntValue;
			// Fonts come from the live views that ChangeFont updated, not from the button titles,
			// and point sizes are truncated to int.
			Configuration.DefinitionsFont = App.PredictionsViewController.DefinitionsFont.FontName;
			Configuration.DefinitionsFontSize = (int)App.PredictionsViewController.DefinitionsFont.PointSize;
			// Selected index 0 is stored as 1, matching the -1 applied when the view loads.
			Configuration.Dictionary = (int)(DictionaryComboBox.SelectedIndex + 1);
			Configuration.Font = App.MainViewController.Editor.Font.FontName;
			Configuration.FontSize = (int)App.MainViewController.Editor.Font.PointSize;
			Configuration.FuzzyPredictionActivated = FuzzyPredictionButton.State == NSCellStateValue.On;
			Configuration.FuzzyPredictionNumber = FuzzyNumberComboBox.IntValue;
			Configuration.Language = (int)(LanguagesComboBox.SelectedIndex + 1);
			Configuration.PhoneticPredictionActivated = PhoneticPredictionButton.State == NSCellStateValue.On;
			Configuration.PhoneticPredictionNumber = PhoneticNumberComboBox.IntValue;
			Configuration.PhoneticMinCharNumber = PhoneticLengthComboBox.IntValue;
			Configuration.PictographicPrediction = PictographicPredictionButton.State == NSCellStateValue.On;
			Configuration.PictographicHidePictureless = PictographicPredictionHidePicturelessButton.State == NSCellStateValue.On;
			Configuration.PredictionsFont = App.PredictionsViewController.PredictionsFont.FontName;
			Configuration.PredictionsFontSize = (int)App.PredictionsViewController.PredictionsFont.PointSize;
			Configuration.UseArrowKeys = UseArrowKeysButton.State == NSCellStateValue.On;
			Configuration.UseFunctionButtons = UseFunctionalButtons.State == NSCellStateValue.On;
			Configuration.UseReturnButton = UseEnterButton.State == NSCellStateValue.On;

			Configuration.ShowEditor = EnabledEditorButton.State == NSCellStateValue.On;

			Configuration.VoiceName = VoiceComboBox.SelectedValue;
			// VoiceSpeed is truncated to an int, so a slider at 1.7 saves as 1; volume keeps its
			// fraction.
			Configuration.VoiceSpeed = (int)VoiceSpeedSlider.FloatValue;
			Configuration.VoiceVolume = VoiceVolumeSlider.FloatValue;
			Configuration.NextWordPredictionActivated = NextWordPredictionButton.State == NSCellStateValue.On;
			Configuration.NextWordPredictionsNumber = NextWordPredictionComboBox.IntValue;

			Configuration.Save();
		}

		#endregion

		#region Custom Code

		/// <summary>
		/// Fired when the user (de)select a font
		/// </summary>
		[Export("changeFont:")]
		public void ChangeFont(NSFontManager sender)
		{
			// The font manager calls this through the changeFont: selector whenever the panel's
			// selection changes. Modifier picks the single target that receives SelectedFont, and
			// that target's button title is rewritten as the font name and point size.
			if (modifier == FontModifier.EDITOR)
			{
				FontButton.Title = string.Format("{0} {1}", NSFontManager.SharedFontManager.SelectedFont.FontName, NSFontManager.SharedFontManager.SelectedFont.PointSize);
				App.MainViewController.Editor.SetGlobalFont(NSFontManager.SharedFontManager.SelectedFont);
			}
			else if (modifier == FontModifier.DEFINITIONS)
			{
				DefinitionsFontButton.Title = string.Format("{0} {1}", NSFontManager.SharedFontManager.SelectedFont.FontName, NSFontManager.SharedFontManager.SelectedFont.PointSize);
				App.PredictionsViewController.DefinitionsFont = NSFontManager.SharedFontManager.SelectedFont;
			}
			else if (modifier == FontModifier.PREDICTIONS)
			{
				PredictionsFontButton.Title = string.Format("{0} {1}", NSFontManager.SharedFontManager.SelectedFont.FontName, NSFontManager.SharedFontManager.SelectedFont.PointSize);
				App.PredictionsViewController.PredictionsFont = NSFontManager.SharedFontManager.SelectedFont;
			}
		}

		#endregion

		#region Provider

		/// <summary>
		/// Backing store for the table's provider rows. SetProviders replaces it outright, and
		/// Dispose disposes it.
		/// </summary>
		private NSMutableArray _providers = new NSMutableArray();

		/// <summary>
		/// Exported under the key providerModelArray so Cocoa bindings can observe it.
		/// </summary>
		[Export("providerModelArray")]
		public NSArray Providers { get => _providers; }

		[Export("addObject:")]
		public void AddProvider(ProviderModel provider)
		{
			// WillChangeValue and DidChangeValue bracket each mutation so observers of
			// providerModelArray, such as the bound table, reload. The other mutators below follow
			// the same pattern.
			WillChangeValue("providerModelArray");
			_providers.Add(provider);
			DidChangeValue("providerModelArray");
		}

		[Export("insertObject:inProviderModelArrayAtIndex:")]
		public void InsertProvider(ProviderModel provider, nint index)
		{
			WillChangeValue("providerModelArray");
			_providers.Insert(provider, index);
			DidChangeValue("providerModelArray");
		}

		[Export("removeAllObjectsFromProviderModelArray")]
		public void RemoveAllProviders()
		{
			WillChangeValue("providerModelArray");
			_providers.RemoveAllObjects();
			DidChangeValue("providerModelArray");
		}

		[Export("removeObjectFromProviderModelArrayAtIndex:")]
		public void RemoveProvider(nint index)
		{
			WillChangeValue("providerModelArray");
			// Removes the item by its position in this array.
			_providers.RemoveObject(index);
			DidChangeValue("providerModelArray");
		}

		[Export("setProviderModelArray:")]
		public void SetProviders(NSMutableArray array)
		{
			WillChangeValue("providerModelArray");
			// Replaces the array reference rather than copying items into the existing array.
			_providers = array;
			DidChangeValue("providerModelArray");
		}

		#endregion
	}
}
