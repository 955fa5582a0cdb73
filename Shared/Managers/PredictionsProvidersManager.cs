using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalmebex.PhonoWriter.Core.Enumerations;
using Jalmebex.PhonoWriter.Core.Services.Log;
using Jalmebex.PhonoWriter.Shared.Predictions;
using Jalmebex.PhonoWriter.Shared.Predictions.Providers;

namespace Jalmebex.PhonoWriter.Shared.Managers
{
    /// <summary>
    /// Asks every provider for predictions and gathers their answers.
    /// </summary>
    public class PredictionsProvidersManager
    {
        private readonly Log _log = new Log(App.Current.LogService, nameof(PredictionsProvidersManager));
        private CancellationTokenSource _cancellation;

        /// <summary>
        /// Raised once per request (unless a newer one was sent meanwhile) with the predictions of every provider, in the providers' order.
        /// </summary>
        public event EventHandler<PredictionsFoundArgs> PredictionsFound;

        public Dictionary<string, PredictionsProvider> Providers { get; } = new Dictionary<string, PredictionsProvider>();

        public void AddProvider(string name, PredictionsProvider provider)
        {
            Providers[name] = provider;
        }

        public void RemoveProvider(string name)
        {
            Providers.Remove(name);
        }

        public async Task Request(string previousWord, string context, string text, LanguagesEnum language, int classic, int fuzzy, int phonetic, int total)
        {
            var request = new PredictionsRequest
            {
                PreviousWord = previousWord,
                Context = context,
                Text = text,
                Language = language,
                ClassicPredictionsNumber = classic,
                FuzzyPredictionsNumber = fuzzy,
                PhoneticPredictionsNumber = phonetic,
                TotalPredictionsNumber = total
            };
            var cancellation = new CancellationTokenSource();
            Interlocked.Exchange(ref _cancellation, cancellation)?.Cancel();

            var predictions = await Task.WhenAll(Providers.ToList().Select(p => Request(p.Key, p.Value, request, cancellation.Token)));

            if (!cancellation.IsCancellationRequested)
            {
                PredictionsFound?.Invoke(this, new PredictionsFoundArgs(text, predictions.SelectMany(p => p).ToList()));
            }
        }

        /// <summary>
        /// The provider's predictions, none when it fails (e.g. an unreachable server) or is outdated.
        /// </summary>
        private async Task<List<string>> Request(string name, PredictionsProvider provider, PredictionsRequest request, CancellationToken cancellationToken)
        {
            try
            {
                return await provider.Request(request, cancellationToken);
            }
            catch (Exception e)
            {
                if (!cancellationToken.IsCancellationRequested)
                {
                    _log.Error("Provider {0} failed: {1}", name, e.Message);
                }
                return new List<string>();
            }
        }
    }
}
