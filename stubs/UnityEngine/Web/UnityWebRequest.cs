// Stand-in for Unity's UnityWebRequest: real HTTP(S) and file transfers over HttpClient on a worker, finished on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>What a transfer ended with, computed on the worker and applied on the main thread.</summary>
        sealed class Outcome
        {
            public Result result;
            public string error;
            public long code;
            public string handlerError;
        }

        const int BufferSize = 81920;

        string requestUrl;
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly CancellationTokenSource abortSource = new CancellationTokenSource();
        UnityWebRequestAsyncOperation operation;
        bool sent;
        bool disposed;
        volatile bool done;
        long expectedBytes = -1;
        Result requestResult = Result.InProgress;
        string errorText;

        /// <summary>Set by WWW: the result is applied on the worker, so a loop that waits on isDone without frames ends.</summary>
        internal bool finishOnWorkerThread;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url
        {
            get { return requestUrl; }
            set { requestUrl = NormalizeUrl(value); }
        }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public CertificateHandler certificateHandler { get; set; }
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        /// <summary>Seconds before the request is given up; 0 means no limit.</summary>
        public int timeout { get; set; }

        public bool isDone { get { return done; } }
        public Result result { get { return done ? requestResult : Result.InProgress; } }
        public bool isNetworkError { get { return result == Result.ConnectionError || result == Result.DataProcessingError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }
        public string error { get { return done ? errorText : null; } }
        public long responseCode { get; private set; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, "DELETE"); }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), null);
            if (formData == null) return request;
            byte[] data = formData.data;
            request.uploadHandler = new UploadHandlerRaw(data.Length == 0 ? null : data);
            foreach (KeyValuePair<string, string> header in formData.headers) request.SetRequestHeader(header.Key, header.Value);
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a Request header with a null");
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
            requestHeaders[name] = value;
        }

        /// <summary>Starts the transfer; it always ends on a later frame, never inside this call.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new InvalidOperationException("The UnityWebRequest has already been disposed");
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its properties cannot be modified");
            sent = true;
            operation = new UnityWebRequestAsyncOperation();
            Task.Run(Transfer);
            return operation;
        }

        /// <summary>Stops the transfer as soon as possible; it ends with "Request aborted".</summary>
        public void Abort()
        {
            if (!sent || done) return;
            try { abortSource.Cancel(); } catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
            if (disposeCertificateHandlerOnDispose) certificateHandler?.Dispose();
        }

        async Task Transfer()
        {
            Outcome outcome;
            try
            {
                outcome = await Run();
            }
            catch (Exception ex)
            {
                outcome = new Outcome { result = Result.ConnectionError, error = "Unknown Error" };
                Debug.LogException(ex);
            }
            if (finishOnWorkerThread) Finish(outcome);
            else EngineLoop.Post(() => Finish(outcome));
        }

        /// <summary>Applies the outcome: the handler turns its body into content, then the request is done.</summary>
        void Finish(Outcome outcome)
        {
            if (done) return;
            responseCode = outcome.code;
            requestResult = outcome.result;
            errorText = outcome.error;
            DownloadHandler handler = downloadHandler;
            if (handler != null)
            {
                string handlerError = outcome.handlerError;
                if (handlerError == null && requestResult == Result.Success && !disposed)
                {
                    try { handlerError = handler.Process(); }
                    catch (Exception ex) { handlerError = ex.Message; }
                }
                if (handlerError != null)
                {
                    requestResult = Result.DataProcessingError;
                    errorText = "Data Processing Error, see Download Handler error";
                }
            }
            done = true;
            operation.Complete();
        }

        static Outcome Failure(string error) { return new Outcome { result = Result.ConnectionError, error = error }; }

        /// <summary>The cookies that answers set, kept per host and sent back, as Unity does; an app start has none.</summary>
        internal static CookieContainer Cookies = new CookieContainer();

        async Task<Outcome> Run()
        {
            if (string.IsNullOrEmpty(requestUrl) || !Uri.TryCreate(requestUrl, UriKind.Absolute, out Uri uri)) return Failure("Malformed URL");
            if (uri.IsFile) return await ReadFile(uri.LocalPath);
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return Failure("Unsupported Protocol");

            using CancellationTokenSource timeoutSource = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            using CancellationTokenSource linked = CancellationTokenSource.CreateLinkedTokenSource(abortSource.Token, timeoutSource.Token);
            CancellationToken token = linked.Token;
            // The handler created below keeps HttpClientHandler's default of up to 50 automatic
            // redirects, while Unity's redirectLimit defaults to 32 and can be set per request.
            CertificateHandler certificates = certificateHandler;
            using HttpClientHandler clientHandler = new HttpClientHandler { CookieContainer = Cookies, AutomaticDecompression = DecompressionMethods.All };
            if (certificates != null)
            {
                clientHandler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
                    certificate != null && certificates.Check(certificate.RawData);
            }
            using HttpClient client = new HttpClient(clientHandler) { Timeout = Timeout.InfiniteTimeSpan };
            using HttpRequestMessage message = BuildMessage(uri);
            Outcome outcome = new Outcome();
            bool headersRead = false;
            try
            {
                using HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token);
                headersRead = true;
                outcome.code = (long)response.StatusCode;
                Interlocked.Exchange(ref expectedBytes, response.Content.Headers.ContentLength ?? -1);
                using Stream body = await response.Content.ReadAsStreamAsync(token);
                outcome.handlerError = await Deliver(body, response.Content.Headers.ContentType?.CharSet, token);
                outcome.result = outcome.code >= 400 ? Result.ProtocolError : Result.Success;
                if (outcome.result == Result.ProtocolError) outcome.error = "HTTP/1.1 " + outcome.code + " " + StatusText(outcome.code, response.ReasonPhrase);
                return outcome;
            }
            catch (OperationCanceledException) when (abortSource.IsCancellationRequested)
            {
                return Failed(outcome, "Request aborted");
            }
            catch (OperationCanceledException) when (timeoutSource.IsCancellationRequested)
            {
                return Failed(outcome, "Request timeout");
            }
            catch (HttpRequestException ex) when (!headersRead)
            {
                return Failed(outcome, ConnectError(ex));
            }
            catch (Exception ex) when (ex is IOException || ex is HttpRequestException)
            {
                return Failed(outcome, "Failed to receive data");
            }
        }

        Outcome Failed(Outcome outcome, string error)
        {
            outcome.result = Result.ConnectionError;
            outcome.error = error;
            downloadHandler?.End(false);
            return outcome;
        }

        HttpRequestMessage BuildMessage(Uri uri)
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), uri);
            UploadHandler upload = uploadHandler;
            if (upload != null && upload.data != null)
            {
                message.Content = new ByteArrayContent(upload.data);
                message.Content.Headers.TryAddWithoutValidation("Content-Type", upload.contentType ?? "application/octet-stream");
            }
            foreach (KeyValuePair<string, string> h in requestHeaders)
            {
                if (message.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                if (message.Content == null) message.Content = new ByteArrayContent(Array.Empty<byte>());
                try { message.Content.Headers.Remove(h.Key); }
                catch (InvalidOperationException) { continue; }
                message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            return message;
        }

        /// <summary>Streams the body into the download handler; gives the handler's error, if it failed.</summary>
        async Task<string> Deliver(Stream body, string charset, CancellationToken token)
        {
            DownloadHandler handler = downloadHandler;
            string handlerError = null;
            try
            {
                handler?.Begin(Interlocked.Read(ref expectedBytes), charset);
            }
            catch (Exception ex)
            {
                handlerError = ex.Message;
            }
            byte[] buffer = new byte[BufferSize];
            int n;
            while ((n = await body.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
            {
                if (handler == null || handlerError != null) continue;
                try { handler.Receive(buffer, n); }
                catch (Exception ex) { handlerError = ex.Message; }
            }
            if (handler != null)
            {
                try { handler.End(handlerError == null); }
                catch (Exception ex) { handlerError = handlerError ?? ex.Message; }
            }
            return handlerError;
        }

        async Task<Outcome> ReadFile(string path)
        {
            Outcome outcome = new Outcome();
            if (!File.Exists(path)) return Failed(outcome, "Cannot connect to destination host");
            try
            {
                using FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                Interlocked.Exchange(ref expectedBytes, stream.Length);
                outcome.code = 200;
                outcome.handlerError = await Deliver(stream, null, abortSource.Token);
                outcome.result = Result.Success;
                return outcome;
            }
            catch (OperationCanceledException)
            {
                return Failed(outcome, "Request aborted");
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return Failed(outcome, "Cannot connect to destination host");
            }
        }

        static string ConnectError(HttpRequestException ex)
        {
            switch (ex.HttpRequestError)
            {
                case HttpRequestError.NameResolutionError: return "Cannot resolve destination host";
                case HttpRequestError.SecureConnectionError: return "Unable to complete SSL connection";
                case HttpRequestError.ResponseEnded: return "Received no data in response";
                case HttpRequestError.InvalidResponse: return "Received no data in response";
            }
            for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
            {
                if (inner is AuthenticationException) return "Unable to complete SSL connection";
                if (inner is SocketException se && (se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.TryAgain || se.SocketErrorCode == SocketError.NoData))
                {
                    return "Cannot resolve destination host";
                }
            }
            return "Cannot connect to destination host";
        }

        static readonly Dictionary<long, string> StatusTexts = new Dictionary<long, string>
        {
            { 400, "Bad Request" }, { 401, "Unauthorized" }, { 402, "Payment Required" }, { 403, "Forbidden" }, { 404, "Not Found" },
            { 405, "Method Not Allowed" }, { 406, "Not Acceptable" }, { 407, "Proxy Authentication Required" }, { 408, "Request Timeout" },
            { 409, "Conflict" }, { 410, "Gone" }, { 411, "Length Required" }, { 412, "Precondition Failed" }, { 413, "Request Entity Too Large" },
            { 414, "Request-URI Too Long" }, { 415, "Unsupported Media Type" }, { 416, "Requested Range Not Satisfiable" },
            { 417, "Expectation Failed" }, { 429, "Too Many Requests" }, { 500, "Internal Server Error" }, { 501, "Not Implemented" },
            { 502, "Bad Gateway" }, { 503, "Service Unavailable" }, { 504, "Gateway Timeout" }, { 505, "HTTP Version Not Supported" },
        };

        /// <summary>The standard text of a status code (Unity's error strings use it, not the server's phrase).</summary>
        internal static string StatusText(long code, string serverPhrase)
        {
            return StatusTexts.TryGetValue(code, out string text) ? text : (serverPhrase ?? "Unknown Error");
        }

        /// <summary>A URL without a scheme gets "http://"; a rooted local path becomes a file URL, as in the player.</summary>
        static string NormalizeUrl(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            if (value.Contains("://")) return value;
            if (value.StartsWith("/")) return new Uri(Path.GetFullPath(value)).AbsoluteUri;
            return "http://" + value;
        }
    }
}
