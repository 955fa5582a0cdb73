using AppKit;
using Foundation;
using Jalmebex.PhonoWriter.Shared.Predictions;
using Jalmebex.PhonoWriter.Shared.Predictions.Predictors;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Jalmebex.PhonoWriter.Core.Database.Models;

namespace Jalmebex.PhonoWriter.Mac
{
    public class MacRelationshipPredictor : IPredictor
    {
        private NSSpellChecker _spellChecker;

        public MacRelationshipPredictor()
        {
         	_spellChecker = NSSpellChecker.SharedSpellChecker;
        }

        public List<PredictionValue> Predict(string input, string context, int numberOfPredictions, Language language, ParallelOptions parallelOptions)
        {
            var results = new List<PredictionValue>();

            var lastWords = string.Join(" ", context.Split(" ").TakeLast(2));

            if (lastWords.LastIndexOf(input) < 0)
            {
                return results;
            }

            var startSelection = context.Length;
            numberOfPredictions = (numberOfPredictions > 5) ? 5 : numberOfPredictions;

            var predictionType = (input.Length == 0) ? PredictionType.Completion : PredictionType.Correction;
            var currentWordLength = 0;
            if(context.Length > 1 && !string.IsNullOrWhiteSpace(context.Substring(context.Length - 1))){
                currentWordLength = context.Split(" ").Last().Length;
                startSelection = context.Length - currentWordLength;
            }

            if(context.Length == 0){
                return results;
            }

            NSApplication.SharedApplication.InvokeOnMainThread(() => { 
                var nsRange = new NSRange(startSelection, currentWordLength);
                var completions = _spellChecker.CompletionsForPartialWordRange(nsRange, context, language.Iso, 0);

                foreach (var comp in completions.Take(numberOfPredictions).Reverse())
                {
                    if (predictionType == PredictionType.Completion)
                    {
                        if(language.Words.Find(m => m.Text.ToLower() == comp.ToLower()) != null)
                            results.Add(new PredictionValue(comp, 2f, predictionType));
                    }
                    else
                    {
                        results.Add(new PredictionValue(comp, 2f, PredictionType.Correction));
                    }
                }
            });


            return results;
        }
    }

}
