/*
 * Serves predictions over TCP. Start blocks in WaitForClients, which gives each connection its own
 * HandleClient thread. Each line a client sends is one JSON PredictionsRequest; accepted lines run
 * on pool tasks that query PredictionsService and write back one JSON PredictionsResponse line. A
 * per-client counter in _requestsByClient bounds pending requests and lets a newer line cancel an
 * older one still waiting. Stop ends the accept loop.
 */
using Jalmebex.PhonoWriter.Core.Services.Log;
using Jalmebex.PhonoWriter.Shared.Predictions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Jalmebex.PhonoWriter.Shared.Services;

public class ServerService
{
    private bool _running;
    private Log _log;
    private TcpListener _server;
    private Serializer _requestSerializer;
    private Serializer _responseSerializer;
    private PredictionsService _predictionsService;
    /// <summary>
    /// Maps the handling thread's id to the number of requests accepted since that client's last
    /// completion, where 0 means idle. The reader thread and the request tasks both change it,
    /// through AddOrUpdate and TryUpdate.
    /// </summary>
    private ConcurrentDictionary<int, int> _requestsByClient;
    private readonly object _statisticsLock = new object();
    public int MaxIncompleteRequests;
    public int MinTimeBetweenRequests;



    public ServerService(LogService logService, PredictionsService predictionService, IPAddress address, int port, int maxIncompleteRequests, int minTimeBetweenRequests)
    {
        _log = new Log(logService, GetType().Name);
        _log.Info("Initializing...");
        MaxIncompleteRequests = maxIncompleteRequests;
        MinTimeBetweenRequests = minTimeBetweenRequests;

        // Listener
        _server = new TcpListener(address, port);

        // Serializer
        _requestSerializer = new Serializer(typeof(PredictionsRequest));
        _responseSerializer = new Serializer(typeof(PredictionsResponse));

        // Predictions service
        _predictionsService = predictionService;

        // Request management
        _requestsByClient = new ConcurrentDictionary<int, int>();
    }

    /// <summary>
    /// Integer running mean in milliseconds. _predictionNumber starts at 1, so the first sample t
    /// gives (mean*0 + t)/1 = t.
    /// </summary>
    long _meanPredictionTime;
    long _predictionNumber = 1;


    private void HandleClient(object obj)
    {
        int id = Thread.CurrentThread.ManagedThreadId;

        // Get socket
        var client = (TcpClient)obj;
        var writer = new StreamWriter(client.GetStream(), System.Text.Encoding.UTF8);
        var reader = new StreamReader(client.GetStream(), System.Text.Encoding.UTF8);
        string? data = null;

        // Subscribe client
        _requestsByClient[id] = 0;

        // Communication
        while (client.GetStream().CanRead)
        {
            int requestNumber = 0;

            // Reads the message: each messages must be a line of JSON
            try
            {
                // ReadLine returns null when the client closes the stream, and an IOException is
                // treated the same way; either one ends the loop.
                data = reader.ReadLine(); // blocking
            }
            catch (IOException)
            {
                data = null; // broken connection
            }

            if (data == null)
            {
                break;
            }

            // Lines that arrive above the limit are dropped without a reply. With
            // MaxIncompleteRequests = 2, counters 0, 1 and 2 are accepted and become 3, so a
            // fourth line is ignored until a task resets the counter.
            if (_requestsByClient[id] <= MaxIncompleteRequests)
            {
                requestNumber = _requestsByClient.AddOrUpdate(id, 1, (key, count) => count + 1);

                _log.Info("Client #{0} sent : '{1}' ({2}/{3})", id, data, requestNumber, _requestsByClient[id]);

                Task.Run(() =>
                {
                    try
                    {
                        // The wait lets a newer line arrive. If one does, the counter no longer
                        // equals requestNumber and this request returns unanswered, so only the
                        // last line of a burst is served. Below 20 ms there is no wait.
                        if (MinTimeBetweenRequests >= 20)
                        {
                            Thread.Sleep(MinTimeBetweenRequests);

                        }
                        if (requestNumber != _requestsByClient[id])
                        {
                            // Request already outdated
                            return;
                        }
                        var request = (PredictionsRequest)_requestSerializer.Deserialize(data);
                        var sw = System.Diagnostics.Stopwatch.StartNew();
                        var response = _predictionsService.Request(id, request);
                        sw.Stop();
                        lock (_statisticsLock)
                        {
                            // For example, predictions of 30 ms and then 51 ms give (30*1 + 51)/2
                            // = 40 after integer division.
                            _meanPredictionTime = (_meanPredictionTime * (_predictionNumber - 1) + sw.ElapsedMilliseconds) / _predictionNumber;
                            _predictionNumber++;
                            Console.WriteLine($"Prediction time : {sw.ElapsedMilliseconds}ms (mean : {_meanPredictionTime}ms)");
                        }
                        _log.Info("{0} predictions found for client #{1} (asked for '{2}')", response.Predictions.Count, id, request.Text);
                        var answerJson = _responseSerializer.Serialize(response);

                        // Tasks of the same client can finish together and share this writer, so
                        // each line is written and flushed under the lock to keep responses whole.
                        lock (writer)
                        {
                            writer.WriteLine(answerJson);
                            writer.Flush();
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Info("Request of client #{0} failed: {1}", id, e.Message);
                    }

                    // Done, unless a newer request came meanwhile
                    _requestsByClient.TryUpdate(id, 0, requestNumber);
                });
            }
        }

        // Unsubscribe client
        _requestsByClient.TryRemove(id, out _);
        client.Close();
    }


    private void WaitForClients()
    {
        _log.Info("Waiting for clients...");

        while (_running)
        {
            TcpClient client;
            // When Stop stops the listener from another thread, AcceptTcpClient throws a
            // SocketException. The filter treats that as a shutdown only once _running is false;
            // any other socket error propagates out of Start.
            try
            {
                client = _server.AcceptTcpClient(); // blocking !!!
            }
            catch (SocketException) when (!_running)
            {
                break; // stopped while waiting
            }

            var clientThread = new Thread(new ParameterizedThreadStart(HandleClient));
            clientThread.Start(client); 

            _log.Info("Client #{0} has just connected.", clientThread.ManagedThreadId);
        }
    }

    public void Start()
    {
        _log.Info("Starting...");
        _running = true;
        _server.Start();
        // Runs the accept loop on the calling thread, so Start returns only after Stop ends the
        // loop.
        WaitForClients();
    }

    public void Stop()
    {
        _log.Info("Stopping...");
        _running = false;
        _server.Stop();
    }
}
