using System.Collections.Generic;

namespace Jalmebex.PhonoWriter.Shared.Predictions
{
    /// <summary>
    /// The predicted words for a request's input (sent as JSON by a predictions server).
    /// </summary>
    public class PredictionsResponse
    {
        public string Input { get; set; }

        public List<string> Predictions { get; set; } = new List<string>();
    }
}
