/*
 * Suggests words that usually follow the last word of the context by looking up stored word pairs
 * that start with that word and ranking them by how often each pair occurs.
 */
using Jalmebex.PhonoWriter.Core.Database.Models;
using System.Linq;
using System.Threading.Tasks;

namespace Jalmebex.PhonoWriter.Shared.Predictions.Predictors
{
    public class RelationshipPredictor : IPredictor
    {
        public RelationshipPredictor()
        {
        }

        public System.Collections.Generic.List<PredictionValue> Predict(string input, string context, int numberOfPredictions, Language language, ParallelOptions parallelOptions)
        {
            var predictions = new System.Collections.Generic.List<PredictionValue>();

            // Split always returns at least one element, so a blank context gives an empty string
            // rather than null.
            var firstWord = context.Trim().Split(' ').LastOrDefault();
            // The word is lowercased and compared exactly, so the lookup only matches stored text
            // that is already lowercase.
            var firstWordModel = language.Words.Find(m => m.Text.Equals(firstWord.ToLower()));

            if (!parallelOptions.CancellationToken.IsCancellationRequested && firstWordModel != null)
            {
                // Pairs are ranked by the pair's own count, and at most numberOfPredictions are
                // kept.
                var pairList = App.Current.DatabaseController.PairsController.ResearchByFirstWord(firstWordModel).OrderByDescending(o => o.Occurrence).Take(numberOfPredictions).ToList();
                foreach (var pair in pairList)
                {
                    var word = pair.GetNextWord();
                    // The weight is the following word's own overall occurrence, not the pair
                    // count used for ranking.
                    predictions.Add(new PredictionValue(word.Text, word.Occurrence, PredictionType.RELATIONSHIP));
                }
            }

            return predictions;
        }
    }
}
