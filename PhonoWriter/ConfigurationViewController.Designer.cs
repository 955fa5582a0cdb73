// WARNING
//
// This file has been generated automatically by Xamarin Studio from the outlets and
// actions declared in your storyboard file.
// Manual changes to this file will not be maintained.
//
using Foundation;
using System.CodeDom.Compiler;
using System;

namespace Jalmebex.PhonoWriter.Mac
{
	[Register ("ConfigurationViewController")]
	partial class ConfigurationViewController
	{
		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		RangeComboBox ClassicalLengthComboBox { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSComboBox ClassicalNumberComboBox { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSTextField ClassicalNumberLabel { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton ClassicalPredictionButton { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton DefinitionsFontButton { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		StringsComboBox DictionaryComboBox { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSTextField DictionaryLabel { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton FontButton { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSFontManager fontManager { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		RangeComboBox FuzzyNumberComboBox { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton FuzzyPredictionButton { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSComboBox LanguagesComboBox { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton NextWordPredictionButton { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		RangeComboBox NextWordPredictionComboBox { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		RangeComboBox PhoneticLengthComboBox { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		RangeComboBox PhoneticNumberComboBox { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton PhoneticPredictionButton { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton PictographicPredictionButton { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton PictographicPredictionHidePicturelessButton { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton PredictionsFontButton { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSArrayController providersArrayController { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		ProvidersTableView ProvidersTableView { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSTextField ProviderTextField { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSTabView TabView { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton UseArrowKeysButton { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton UseEnterButton { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton UseFunctionalButtons { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		StringsComboBox VoiceComboBox { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSSlider VoiceSpeedSlider { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSSlider VoiceVolumeSlider { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		AppKit.NSButton EnabledEditorButton { get; set; }

		[Action ("AddProviderButton_Clicked:")]
		[GeneratedCode ("iOS Designer", "1.0")]
		partial void AddProviderButton_Clicked (Foundation.NSObject sender);

		[Action ("DefinitionsFontButton_Clicked:")]
		[GeneratedCode ("iOS Designer", "1.0")]
		partial void DefinitionsFontButton_Clicked (AppKit.NSButton sender);

		[Action ("DictionaryComboBox_Changed:")]
		[GeneratedCode ("iOS Designer", "1.0")]
		partial void DictionaryComboBox_Changed (Foundation.NSObject sender);

		[Action ("FontButton_Clicked:")]
		[GeneratedCode ("iOS Designer", "1.0")]
		partial void FontButton_Clicked (Foundation.NSObject sender);

		[Action ("PredictionsFontButton_Clicked:")]
		[GeneratedCode ("iOS Designer", "1.0")]
		partial void PredictionsFontButton_Clicked (Foundation.NSObject sender);

		[Action ("RemoveProviderButton_Clicked:")]
		[GeneratedCode ("iOS Designer", "1.0")]
		partial void RemoveProviderButton_Clicked (Foundation.NSObject sender);

		[Action ("VoiceComboBox_Changed:")]
		[GeneratedCode ("iOS Designer", "1.0")]
		partial void VoiceComboBox_Changed (Foundation.NSObject sender);

		[Action ("VoiceSpeedSlider_Changed:")]
		[GeneratedCode ("iOS Designer", "1.0")]
		partial void VoiceSpeedSlider_Changed (Foundation.NSObject sender);

		[Action ("VoiceVolumeSlider_Changed:")]
		[GeneratedCode ("iOS Designer", "1.0")]
		partial void VoiceVolumeSlider_Changed (Foundation.NSObject sender);
	}
}
