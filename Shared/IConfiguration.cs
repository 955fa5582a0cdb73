using System;

namespace Jalmebex.PhonoWriter.Shared
{
    /// <summary>
    /// The user's settings.
    /// </summary>
    public interface IConfiguration
    {
        /// <summary>
        /// Raised after each <see cref="Save"/>.
        /// </summary>
        event EventHandler ConfigurationChanged;

        /// <summary>
        /// Version of the application that saved the settings last, "0" before the first run.
        /// </summary>
        string Version { get; set; }

        bool CheckForUpdatesAtStartup { get; set; }
        bool ClassicPredictionActivated { get; set; }
        int ClassicPredictionsMinCharNumber { get; set; }
        int ClassicPredictionsNumber { get; set; }
        string DefinitionsFont { get; set; }
        int DefinitionsFontSize { get; set; }

        /// <summary>
        /// Id of the dictionary (language) predictions come from.
        /// </summary>
        int Dictionary { get; set; }
        bool FollowCaret { get; set; }
        string Font { get; set; }
        int FontSize { get; set; }
        bool FuzzyPredictionActivated { get; set; }
        int FuzzyPredictionNumber { get; set; }

        /// <summary>
        /// Id of the interface language.
        /// </summary>
        int Language { get; set; }
        bool NextWordPredictionActivated { get; set; }
        int NextWordPredictionsNumber { get; set; }
        int PhoneticMinCharNumber { get; set; }
        bool PhoneticPredictionActivated { get; set; }
        int PhoneticPredictionNumber { get; set; }
        bool PictographicHidePictureless { get; set; }
        bool PictographicPrediction { get; set; }
        bool PredictionsAudition { get; set; }
        bool PredictionsDefinition { get; set; }
        string PredictionsFont { get; set; }
        int PredictionsFontSize { get; set; }
        bool Reading { get; set; }
        bool ShowEditor { get; set; }
        bool UseArrowKeys { get; set; }
        bool UseFunctionButtons { get; set; }
        bool UseReturnButton { get; set; }
        string VoiceName { get; set; }
        int VoiceSpeed { get; set; }
        float VoiceVolume { get; set; }

        void Save();
    }
}
