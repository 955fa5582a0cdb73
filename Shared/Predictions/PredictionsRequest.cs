using Jalmebex.PhonoWriter.Core.Enumerations;

namespace Jalmebex.PhonoWriter.Shared.Predictions
{
    /// <summary>
    /// What a client asks predictions for (sent as JSON to a predictions server).
    /// </summary>
    public class PredictionsRequest
    {
        public string PreviousWord { get; set; }

        /// <summary>
        /// The sentence being typed.
        /// </summary>
        public string Context { get; set; }

        /// <summary>
        /// The word being typed, empty to ask the next word.
        /// </summary>
        public string Text { get; set; }

        public LanguagesEnum Language { get; set; }

        public int ClassicPredictionsNumber { get; set; }

        public int FuzzyPredictionsNumber { get; set; }

        public int PhoneticPredictionsNumber { get; set; }

        /// <summary>
        /// Number of predictions asked of the relationship predictor.
        /// </summary>
        public int TotalPredictionsNumber { get; set; }
    }
}
