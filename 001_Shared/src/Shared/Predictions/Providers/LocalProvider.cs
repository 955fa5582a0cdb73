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
        private const int ClientId = 0;
        private readonly PredictionsService _predictionsService;

        public LocalProvider(PredictionsService predictionsService)
        {
            _predictionsService = predictionsService;
        }

        public override Task<List<string>> Request(PredictionsRequest request, CancellationToken cancellationToken)
        {
            return Task.Run(() => _predictionsService.Request(ClientId, request).Predictions, cancellationToken);
        }
    }
}
