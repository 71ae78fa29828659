// Stand-in for UnityEngine.Networking's UnityWebRequest (the Unity engine cannot run here): the request runs
// on a worker; http(s) goes through one shared HttpClient, file:// is read from disk.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private UnityWebRequestAsyncOperation operation;
        private CancellationTokenSource cancel;
        private volatile bool disposed;

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest { url = uri, downloadHandler = new DownloadHandler() };
        }

        public string url { get; set; }

        // Seconds; 0 waits for ever.
        public int timeout { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public bool isDone
        {
            get { return operation != null && operation.isDone; }
        }

        public bool isNetworkError { get; private set; }

        public bool isHttpError { get; private set; }

        public string error { get; private set; }

        // 0 when no HTTP response came.
        public long responseCode { get; private set; }

        public ulong downloadedBytes { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call starts another run here, while Unity throws because the request was
            // already sent.
            operation = new UnityWebRequestAsyncOperation(this);
            cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            CancellationToken token = cancel.Token;
            Task.Run(() => RunAsync(token));
            return operation;
        }

        private async Task RunAsync(CancellationToken token)
        {
            try
            {
                var uri = new Uri(url);
                byte[] data;
                if (uri.IsFile)
                {
                    if (!File.Exists(uri.LocalPath))
                    {
                        Fail("Cannot connect to destination host");
                        return;
                    }
                    data = await File.ReadAllBytesAsync(uri.LocalPath, token);
                }
                else
                {
                    using (HttpResponseMessage response = await client.GetAsync(uri, token))
                    {
                        responseCode = (long)response.StatusCode;
                        data = await response.Content.ReadAsByteArrayAsync(token);
                        if (responseCode >= 400)
                        {
                            isHttpError = true;
                            error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                downloadHandler?.Receive(data);
                // Set only once the whole body is in; Unity's count grows while the download runs.
                downloadedBytes = (ulong)data.Length;
            }
            catch (OperationCanceledException)
            {
                Fail(disposed ? "Request aborted" : "Request timeout");
            }
            catch (HttpRequestException e) when (e.InnerException is SocketException socket)
            {
                Fail(socket.SocketErrorCode == SocketError.HostNotFound ? "Cannot resolve destination host" : "Cannot connect to destination host");
            }
            catch (Exception e)
            {
                Fail(e.Message);
            }
            finally
            {
                operation.Finish();
            }
        }

        private void Fail(string message)
        {
            isNetworkError = true;
            error = message;
        }

        public void Dispose()
        {
            disposed = true;
            if (operation != null && !operation.isDone)
            {
                cancel.Cancel();
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
        }

        public UnityWebRequest webRequest { get; }
    }

    public class DownloadHandler
    {
        private byte[] received;

        public byte[] data
        {
            get { return received; }
        }

        public string text
        {
            get { return received == null ? null : TextAsset.Decode(received); }
        }

        internal void Receive(byte[] bytes)
        {
            received = bytes;
        }
    }
}
