// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity is not available here): a GET through
// HttpClient; the operation completes on the main thread's frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;

namespace UnityEngine.Networking
{
    public class DownloadHandler { public string text { get; internal set; } = ""; }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        /// <summary>
        /// Every request in this stub gives up after 10 seconds and ends as a connection error,
        /// unlike Unity, where a request has no timeout until timeout is set.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        Dictionary<string, string> headers;

        public string url { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            var context = SynchronizationContext.Current;
            client.GetAsync(url, cts.Token).ContinueWith(t =>
            {
                if (t.IsCompletedSuccessfully)
                {
                    var response = t.Result;
                    responseCode = (long)response.StatusCode;
                    // Only the response's own headers are kept here, not content headers such as
                    // Content-Type or Content-Length, which Unity's GetResponseHeaders also
                    // returns.
                    headers = response.Headers.ToDictionary(h => h.Key, h => string.Join(",", h.Value));
                    downloadHandler.text = response.Content.ReadAsStringAsync().Result;
                    result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                    if (result != Result.Success) error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                }
                else
                {
                    result = Result.ConnectionError;
                    error = t.Exception?.GetBaseException().Message ?? "Request aborted";
                }
                if (context != null) context.Post(_ => op.Complete(), null); else op.Complete();
            });
            return op;
        }
        public Dictionary<string, string> GetResponseHeaders() => headers;
        public void Abort() => cts.Cancel();
        public void Dispose() => cts.Dispose();
    }
}
