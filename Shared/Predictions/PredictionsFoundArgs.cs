using System;
using System.Collections.Generic;

namespace Jalmebex.PhonoWriter.Shared.Predictions
{
    /// <summary>
    /// The predictions of every provider for one typed input.
    /// </summary>
    public class PredictionsFoundArgs : EventArgs
    {
        public PredictionsFoundArgs(string input, List<string> predictions)
        {
            Input = input;
            Predictions = predictions;
        }

        public string Input { get; }

        public List<string> Predictions { get; }
    }
}
