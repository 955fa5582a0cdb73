using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmebex.PhonoWriter.Shared.Predictions.Providers
{
    /// <summary>
    /// Predictions of this instance's <see cref="PredictionsService"/>.
    /// </summary>
    public class LocalProvider : PredictionsProvider
    {
        private static int _lastClientId;
        private readonly PredictionsService _predictionsService;

        public LocalProvider(PredictionsService predictionsService)
        {
            _predictionsService = predictionsService;
        }

        public override Task<List<string>> Request(PredictionsRequest request, CancellationToken cancellationToken)
        {
            // A client's request cancels its previous one, and queued requests start in no set order:
            // each request is a client of its own, so that an older one starting late doesn't cancel the newer
            int clientId = Interlocked.Decrement(ref _lastClientId);
            return Task.Run(() => _predictionsService.Request(clientId, request).Predictions, cancellationToken);
        }
    }
}
