/*
 * Handles the configuration view's control actions. Adding or removing a provider updates three
 * places in step: the table-bound provider array, the live providers manager and the saved
 * configuration's provider list. Each font button chooses which target the shared font panel will
 * edit and then shows the panel. The voice controls push their values straight into the speech
 * engines manager while the view is open.
 */
using System.Collections.Generic;
using System;

using Foundation;
using AppKit;
using Jalmebex.PhonoWriter.Mac.Models;
using System.Text.RegularExpressions;
using Jalmebex.PhonoWriter.Shared.Windows;
using Jalmebex.PhonoWriter.Shared.Predictions.Providers;

namespace Jalmebex.PhonoWriter.Mac
{
    public partial class ConfigurationViewController
    {
        #region Custom Code

        partial void AddProviderButton_Clicked(NSObject sender)
        {
            string url = ProviderTextField.StringValue;
            // Looks for host:port with a 4- or 5-digit port. For example, "myhost:8080" gives host
            // "myhost" and port 8080, while "myhost:80" has no match and nothing is added.
            MatchCollection matches = Regex.Matches(url, "([^\\:]+):([0-9]{4,5})");
            if (matches.Count == 0)
                return;

            // The entered text is the dictionary key, so the same text entered twice is added only
            // once.
            if (App.PredictionsProvidersManager.Providers.ContainsKey(url))
                return;

            string host = matches[0].Groups[1].Value;
            // The port has at most five digits, so this parse cannot overflow.
            int port = Int32.Parse(matches[0].Groups[2].Value);

            AddProvider(new ProviderModel(matches[0].Value));
            App.PredictionsProvidersManager.AddProvider(url, new RemoteProvider(host, port));

            Configuration.Providers.Add(url);
        }

        partial void DefinitionsFontButton_Clicked(NSButton sender)
        {
            // ChangeFont reads modifier to decide which font the panel's choice replaces, so
            // modifier must be set before the panel opens.
            modifier = FontModifier.DEFINITIONS;
            NSFontPanel.SharedFontPanel.SetPanelFont(App.PredictionsViewController.DefinitionsFont, false);
            NSFontPanel.SharedFontPanel.OrderFront(this);
        }

        partial void DictionaryComboBox_Changed(NSObject sender)
        {
            RefreshVoiceCombobox();
        }

        partial void FontButton_Clicked(NSObject sender)
        {
            modifier = FontModifier.EDITOR;
            NSFontPanel.SharedFontPanel.SetPanelFont(App.MainViewController.Editor.Font, false);
            NSFontPanel.SharedFontPanel.OrderFront(this);
        }

        partial void PredictionsFontButton_Clicked(NSObject sender)
        {
            modifier = FontModifier.PREDICTIONS;
            NSFontPanel.SharedFontPanel.SetPanelFont(App.PredictionsViewController.PredictionsFont, false);
            NSFontPanel.SharedFontPanel.OrderFront(this);
        }

        partial void RemoveProviderButton_Clicked(NSObject sender)
        {
            // SelectedRow is negative when no row is selected.
            if (ProvidersTableView.SelectedRow < 0)
                return;

            // The URL is read before the row is removed, because afterwards the selected index
            // points at another row or at none.
            string url = Providers.GetItem<ProviderModel>((nuint)ProvidersTableView.SelectedRow).Url;
            RemoveProvider(ProvidersTableView.SelectedRow);
            App.PredictionsProvidersManager.RemoveProvider(url);
            Configuration.Providers.Remove(url);
        }

        partial void VoiceComboBox_Changed(NSObject sender)
        {
            // This change applies live; Configuration stores the voice only when Save runs.
            App.SpeechEnginesManager.CurrentVoice = VoiceComboBox.SelectedValue;
        }

        partial void VoiceSpeedSlider_Changed(NSObject sender)
        {
            App.SpeechEnginesManager.CurrentVoiceSpeed = VoiceSpeedSlider.FloatValue;
        }

        partial void VoiceVolumeSlider_Changed(NSObject sender)
        {
            App.SpeechEnginesManager.CurrentVoiceVolume = VoiceVolumeSlider.FloatValue;
        }

        #endregion
    }
}
