using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmebex.PhonoWriter.Shared.Predictions.Providers
{
    /// <summary>
    /// A source of predictions: this instance's dictionaries or a remote PhonoWriter server.
    /// </summary>
    public abstract class PredictionsProvider
    {
        /// <summary>
        /// The predicted words for the request; <paramref name="cancellationToken"/> is cancelled when a newer request is sent.
        /// </summary>
        public abstract Task<List<string>> Request(PredictionsRequest request, CancellationToken cancellationToken);
    }
}
