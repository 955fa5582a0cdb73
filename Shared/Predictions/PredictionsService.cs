using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalmebex.PhonoWriter.Core.Database.Models;
using Jalmebex.PhonoWriter.Core.Enumerations;
using Jalmebex.PhonoWriter.Shared.Predictions.Predictors;
using Jalmebex.PhonoWriter.Shared.Utils;

namespace Jalmebex.PhonoWriter.Shared.Predictions
{
    /// <summary>
    /// Predicts words from the dictionaries: classic completion, fuzzy and phonetic matches, and the
    /// relationship predictor (next word, or what an overriding predictor offers for the typed word).
    /// </summary>
    public class PredictionsService : IDisposable
    {
        private readonly ConcurrentDictionary<int, CancellationTokenSource> _requests = new ConcurrentDictionary<int, CancellationTokenSource>();
        private IPredictor _relationshipPredictor = new RelationshipPredictor();

        public void OverrideRelationshipPredictor(IPredictor predictor)
        {
            _relationshipPredictor = predictor;
        }

        /// <summary>
        /// Answers a client's request; a newer request of the same client cancels this one.
        /// </summary>
        public PredictionsResponse Request(int clientId, PredictionsRequest request)
        {
            var cancellation = new CancellationTokenSource();
            _requests.AddOrUpdate(clientId, cancellation, (id, previous) =>
            {
                previous.Cancel();
                return cancellation;
            });

            var options = new ParallelOptions { CancellationToken = cancellation.Token };
            var language = App.Current.LanguagesManager.GetLanguage(request.Language);
            string input = request.Text.ToLowerInvariant();
            var predictions = new List<PredictionValue>();

            if (input.Length > 0)
            {
                predictions.AddRange(PredictClassic(input, request.ClassicPredictionsNumber, language));
                predictions.AddRange(PredictFuzzy(input, request.FuzzyPredictionsNumber, language));
                predictions.AddRange(PredictPhonetic(input, request.PhoneticPredictionsNumber, language, options));
            }
            if (request.TotalPredictionsNumber > 0 && !options.CancellationToken.IsCancellationRequested)
            {
                // While a word is typed, only the predictions that complete it are kept
                predictions.AddRange(_relationshipPredictor.Predict(request.Text, request.Context ?? "", request.TotalPredictionsNumber, language, options)
                    .Where(p => p.Text.StartsWith(input, StringComparison.OrdinalIgnoreCase)));
            }

            _requests.TryRemove(new KeyValuePair<int, CancellationTokenSource>(clientId, cancellation));

            return new PredictionsResponse
            {
                Input = request.Text,
                Predictions = cancellation.IsCancellationRequested ? new List<string>() : predictions.Select(p => p.Text).Distinct().ToList()
            };
        }

        /// <summary>
        /// Learns that <paramref name="word"/> followed <paramref name="previous"/>, when both are words of the language.
        /// </summary>
        public void UpdateRelationship(Language language, string previous, string word)
        {
            Word first = language.Words.Find(w => w.Text == previous.ToLowerInvariant());
            Word second = language.Words.Find(w => w.Text == word.ToLowerInvariant());
            if (first == null || second == null)
            {
                return;
            }

            var pairs = App.Current.DatabaseController.PairsController;
            Pair pair = pairs.Get(first.Id, second.Id);
            if (pair == null)
            {
                pairs.Create(new Pair { Language = language.Id, FirstWord = first.Id, SecondWord = second.Id, Occurrence = 1 });
            }
            else
            {
                pair.Occurrence++;
                pairs.Update(pair);
            }
        }

        public void Dispose()
        {
            foreach (var cancellation in _requests.Values)
            {
                cancellation.Cancel();
            }
            _requests.Clear();
        }

        /// <summary>
        /// Words starting with the input, and the words of alternatives starting with it, most used first.
        /// </summary>
        private static IEnumerable<PredictionValue> PredictClassic(string input, int number, Language language)
        {
            var alternativesWords = language.Alternatives
                .Where(a => a.Text.StartsWith(input, StringComparison.OrdinalIgnoreCase))
                .Select(a => language.Words.Find(w => w.Id == a.Word));

            return language.Words.Where(w => w.Text.StartsWith(input, StringComparison.Ordinal))
                .Concat(alternativesWords.Where(w => w != null))
                .Distinct()
                .OrderByDescending(w => w.Occurrence)
                .Take(number)
                .Select(w => new PredictionValue(w.Text, w.Occurrence, PredictionType.CLASSIC));
        }

        /// <summary>
        /// Words whose phonetic key starts with the input's key, same key first.
        /// </summary>
        private static IEnumerable<PredictionValue> PredictFuzzy(string input, int number, Language language)
        {
            string key = number == 0 ? "" : Algorithms.Fuzzy.Fuzzy.GetKey(input, (LanguagesEnum)language.Id);
            if (key.Length == 0)
            {
                return Enumerable.Empty<PredictionValue>();
            }

            return language.Words.Where(w => w.Fuzzy != null && w.Fuzzy.StartsWith(key, StringComparison.Ordinal))
                .OrderByDescending(w => w.Fuzzy == key)
                .ThenByDescending(w => w.Occurrence)
                .Take(number)
                .Select(w => new PredictionValue(w.Text, w.Occurrence, PredictionType.FUZZY));
        }

        /// <summary>
        /// Words of the language the speech engine recognizes when it speaks the input.
        /// </summary>
        private static IEnumerable<PredictionValue> PredictPhonetic(string input, int number, Language language, ParallelOptions options)
        {
            if (number == 0)
            {
                return Enumerable.Empty<PredictionValue>();
            }

            var manager = App.Current.SpeechEnginesManager;
            return manager.CurrentEngine.Recognize(input, LanguageUtil.ConvertLanguageToString(language.Id, true), manager.CurrentVoice, options)
                .OrderByDescending(r => r.value)
                .Where(r => language.Words.Exists(w => w.Text == r.text.ToLowerInvariant()))
                .Take(number)
                .Select(r => new PredictionValue(r.text.ToLowerInvariant(), r.value, PredictionType.PHONETIC));
        }
    }
}
