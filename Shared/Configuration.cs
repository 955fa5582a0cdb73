using System;
using System.IO;
using System.Xml.Serialization;

namespace Jalmebex.PhonoWriter.Shared
{
    /// <summary>
    /// The user's settings, kept in an XML file.
    /// </summary>
    [XmlType("SharedConfiguration")]
    public class Configuration : IConfiguration
    {
        private string _path;

        public event EventHandler ConfigurationChanged;

        public Configuration()
        {
        }

        public Configuration(string path)
        {
            _path = path;
        }

        #region Properties

        public string Version { get; set; } = "0";
        public bool CheckForUpdatesAtStartup { get; set; }
        public bool ClassicPredictionActivated { get; set; } = true;
        public int ClassicPredictionsMinCharNumber { get; set; } = 2;
        public int ClassicPredictionsNumber { get; set; } = 5;
        public string DefinitionsFont { get; set; }
        public int DefinitionsFontSize { get; set; } = 13;
        public int Dictionary { get; set; } = 1;
        public bool FollowCaret { get; set; }
        public string Font { get; set; }
        public int FontSize { get; set; } = 13;
        public bool FuzzyPredictionActivated { get; set; } = true;
        public int FuzzyPredictionNumber { get; set; } = 3;
        public int Language { get; set; } = 1;
        public bool NextWordPredictionActivated { get; set; } = true;
        public int NextWordPredictionsNumber { get; set; } = 5;
        public int PhoneticMinCharNumber { get; set; } = 3;
        public bool PhoneticPredictionActivated { get; set; }
        public int PhoneticPredictionNumber { get; set; } = 3;
        public bool PictographicHidePictureless { get; set; }
        public bool PictographicPrediction { get; set; } = true;
        public bool PredictionsAudition { get; set; }
        public bool PredictionsDefinition { get; set; } = true;
        public string PredictionsFont { get; set; }
        public int PredictionsFontSize { get; set; } = 13;
        public bool Reading { get; set; }
        public bool ShowEditor { get; set; } = true;
        public bool UseArrowKeys { get; set; } = true;
        public bool UseFunctionButtons { get; set; } = true;
        public bool UseReturnButton { get; set; } = true;
        public string VoiceName { get; set; }
        public int VoiceSpeed { get; set; } = 200;
        public float VoiceVolume { get; set; } = 0.5f;

        #endregion

        /// <summary>
        /// Loads the settings of <paramref name="path"/>, or the defaults when there is no such file.
        /// </summary>
        public static T Open<T>(string path) where T : Configuration
        {
            T configuration;

            if (File.Exists(path))
            {
                using (var stream = File.OpenRead(path))
                {
                    configuration = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
                configuration._path = path;
            }
            else
            {
                configuration = (T)Activator.CreateInstance(typeof(T), path);
            }

            configuration.Verify();
            return configuration;
        }

        /// <summary>
        /// Writes the settings to their file and raises <see cref="ConfigurationChanged"/>.
        /// </summary>
        public void Save()
        {
            using (var stream = File.Create(_path))
            {
                new XmlSerializer(GetType()).Serialize(stream, this);
            }

            ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Puts back the values a settings file may lack or hold wrong.
        /// </summary>
        public virtual void Verify()
        {
            if (string.IsNullOrEmpty(Version))
            {
                Version = "0";
            }
            Dictionary = Math.Max(Dictionary, 1);
            Language = Math.Max(Language, 1);
        }
    }
}
