using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalmebex.PhonoWriter.SpeechEngines
{
    public abstract class SpeechEngine
    {
        /// <summary>
        /// Short name of the SpeechEngine
        /// </summary>
        abstract public string ShortName { get; }

        /// <summary>
        /// Full name of the SpeechEngine
        /// </summary>
        abstract public string FullName { get; }

        /// <summary>
        /// true: this speech engine can play audio; false otherwise
        /// </summary>
        public bool CanPlayAudio { get; protected set; }

        /// <summary>
        /// true when an audio played; false otherwise.
        /// By default after the audio finished playing this property is set to false.
        /// Replay can be prevented, for example by giving each audio player in this SpeechEngine its own IsPlaying property: then override this property and return that value.
        /// </summary>
        virtual public bool IsPlaying { get; protected set; } = false;

        /// <summary>
        /// Cultures this SpeechEngine can handle
        /// </summary>
        public List<string> AvailableCultures { get; protected set; } = new List<string>();

        /// <summary>
        /// Languages that can be handled
        /// </summary>
        public List<string> AvailableLanguages { get; protected set; } = new List<string>();

        /// <summary>
        /// Voice(s) and/or Accent(s) available for the Culture
        /// </summary>
        public List<string> AvailableVoices { get; protected set; } = new List<string>();

        /// <summary>
        /// Recognize words close to the given text.
        /// </summary>
        /// <param name="text"></param>
        /// <returns>
        /// Best guess of what other words are, based on a distance algorithm
        /// </returns>
        abstract public List<Result> Recognize(string text, string lang, string voice, System.Threading.Tasks.ParallelOptions parallelOptions);

        abstract public void Dispose();

        /// <summary>
        /// Speak text to auditory phonological transcription, for example words.
        /// </summary>
        /// <param name="text"></param>
        abstract public void Speak(string text, string lang, float volume, float speed);

        abstract public void SetVoiceToUse(string voiceName);
        /// <summary>
        /// Stop replay
        /// </summary>
        abstract public void Stop();
    }

    public struct Result
    {
        public string text;
        public float value;
    }
}
