using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmebex.PhonoWriter.Shared.Predictions.Providers
{
    /// <summary>
    /// Predictions of a PhonoWriter predictions server: one JSON request line out, one JSON response line back.
    /// </summary>
    public class RemoteProvider : PredictionsProvider
    {
        private readonly string _host;
        private readonly int _port;
        private readonly Serializer _requestSerializer = new Serializer(typeof(PredictionsRequest));
        private readonly Serializer _responseSerializer = new Serializer(typeof(PredictionsResponse));

        public RemoteProvider(string host, int port)
        {
            _host = host;
            _port = port;
        }

        public override async Task<List<string>> Request(PredictionsRequest request, CancellationToken cancellationToken)
        {
            using (var client = new TcpClient())
            {
                await client.ConnectAsync(_host, _port, cancellationToken);
                var stream = client.GetStream();
                var writer = new StreamWriter(stream) { AutoFlush = true };
                await writer.WriteLineAsync(_requestSerializer.Serialize(request));

                string line = await new StreamReader(stream).ReadLineAsync(cancellationToken);
                return ((PredictionsResponse)_responseSerializer.Deserialize(line)).Predictions;
            }
        }
    }
}
