using System.IO;
using System.Threading;
using AppKit;
using Xunit;

namespace Jalmebex.PhonoWriter.Tests
{
    /// <summary>
    /// Speech on the pretend editor: audition, reading, phonetic predictions
    /// </summary>
    public class SpeechTests : AppTest
    {
        public SpeechTests(AppFixture fixture) : base(fixture)
        {
            StartInAnEmptyOtherApplication();
        }

        [Fact]
        public void AuditionSpeaksTheSelectionReadingTheTypedWordAndAKeyStopsIt()
        {
            var configuration = App.Configuration;
            var (speed, engine) = (configuration.VoiceSpeed, App.SpeechEnginesManager.CurrentEngine);
            configuration.PredictionsAudition = true;
            try
            {
                Host.Type("la bo");
                // The first move after new predictions stays silent (App's _predictionIsSelected), the next ones speak
                Assert.Contains("Speaking: " + Predictions[1], Screen(() => Host.Type("{Shift+Down}{Shift+Down}")));
                configuration.PredictionsAudition = false;

                configuration.Reading = true;
                configuration.VoiceSpeed = 1;
                Assert.Contains("Speaking: maison", Screen(() => Host.Type(" maison")));
                Assert.True(engine.IsPlaying);
                Assert.DoesNotContain("Speaking: maison", Screen(() => Host.Type("{Right}")));
                Assert.False(engine.IsPlaying);
            }
            finally
            {
                configuration.PredictionsAudition = configuration.Reading = false;
                configuration.VoiceSpeed = speed;
            }
        }

        [Fact]
        public void PhoneticPredictionsAreRecognizedFromTheSynthesizersRecording()
        {
            var configuration = App.Configuration;
            var saved = (configuration.ClassicPredictionActivated, configuration.FuzzyPredictionActivated, configuration.NextWordPredictionActivated,
                configuration.PhoneticPredictionActivated, configuration.PhoneticMinCharNumber);
            (configuration.ClassicPredictionActivated, configuration.FuzzyPredictionActivated, configuration.NextWordPredictionActivated) = (false, false, false);
            (configuration.PhoneticPredictionActivated, configuration.PhoneticMinCharNumber) = (true, 1);
            try
            {
                Host.Type("la maison");
                // The first recognition reads the word list: the predictions may come after the line settled
                Assert.True(SpinWait.SpinUntil(() => Predictions.Contains("maison"), 10000));
                // the recording is removed once recognized
                Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "maison".GetHashCode() + ".aiff")));

                Host.Type(" m");
                Assert.Empty(Predictions);
            }
            finally
            {
                (configuration.ClassicPredictionActivated, configuration.FuzzyPredictionActivated, configuration.NextWordPredictionActivated,
                    configuration.PhoneticPredictionActivated, configuration.PhoneticMinCharNumber) = saved;
            }
        }
    }
}
