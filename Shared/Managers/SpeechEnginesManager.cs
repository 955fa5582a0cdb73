using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Collections.Generic;
using System.Linq;
using Jalmebex.PhonoWriter.Core.Services.Log;
using Jalmebex.PhonoWriter.SpeechEngines;

namespace Jalmebex.PhonoWriter.Shared.Managers
{
    /// <summary>
    /// The speech engines exported (MEF) by the assemblies of the engines directory.
    /// </summary>
    public class SpeechEnginesManager
    {
        private string _currentVoice;

        [ImportMany(typeof(SpeechEngine))]
        public List<SpeechEngine> Engines { get; private set; } = new List<SpeechEngine>();

        public SpeechEngine CurrentEngine => Engines.FirstOrDefault();

        /// <summary>
        /// Voice the current engine speaks with.
        /// </summary>
        public string CurrentVoice
        {
            get => _currentVoice;
            set
            {
                _currentVoice = value;
                CurrentEngine?.SetVoiceToUse(value);
            }
        }

        public float CurrentVoiceSpeed { get; set; }

        public float CurrentVoiceVolume { get; set; }

        public SpeechEnginesManager()
        {
            var log = new Log(App.Current.LogService, nameof(SpeechEnginesManager));
            new CompositionContainer(new DirectoryCatalog(App.Current.Constants.ENGINES_DIRECTORY_PATH)).ComposeParts(this);
            log.Info("{0} speech engines found", Engines.Count);
        }
    }
}
