using System.Collections.Generic;
using System.Threading.Tasks;
using Jalmebex.PhonoWriter.Core.Database.Models;

namespace Jalmebex.PhonoWriter.Shared.Predictions.Predictors
{
    public interface IPredictor
    {
        /// <summary>
        /// Up to <paramref name="numberOfPredictions"/> words for the typed <paramref name="input"/> (empty: the next word) after <paramref name="context"/>.
        /// </summary>
        List<PredictionValue> Predict(string input, string context, int numberOfPredictions, Language language, ParallelOptions parallelOptions);
    }
}
