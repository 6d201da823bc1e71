// Stand-in for BestHTTP/2's HTTPRequest: a request sent with System.Net.Http whose callbacks run on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch, Merge, Options, Connect }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long progress, long length);

    /// <summary>
    /// One HTTP request. Send() returns at once; the reply is read on a worker thread and every callback
    /// (streamed fragments, download progress, the finished callback) is handed to the main thread with
    /// EngineLoop.Post, in that order. A null response means no reply.
    /// Any server certificate is accepted. Cookies are not managed: send them with SetHeader("Cookie", ...)
    /// and read "set-cookie" from the response's Headers.
    /// </summary>
    public class HTTPRequest
    {
        const int StreamFragmentSize = 4 * 1024;

        static readonly HttpRequestOptionsKey<TimeSpan> ConnectTimeoutKey = new HttpRequestOptionsKey<TimeSpan>("BestHTTP.ConnectTimeout");
        static readonly HttpClient client = CreateClient();

        readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<BinaryField> binaries = new List<BinaryField>();
        readonly CancellationTokenSource abort = new CancellationTokenSource();
        int sent;

        sealed class BinaryField
        {
            public string Name;
            public byte[] Data;
            public string FileName;
            public string MimeType;
        }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            CurrentUri = uri;
            MethodType = methodType;
            Callback = callback;
        }

        public Uri Uri { get; private set; }
        /// <summary>The address the reply came from, after redirects.</summary>
        public Uri CurrentUri { get; private set; }
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        /// <summary>The raw request body; when set, fields and binary data are not sent.</summary>
        public byte[] RawData { get; set; }
        /// <summary>The whole exchange must end within this time (default 60 s).</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        /// <summary>The TCP connection must be made within this time (default 20 s).</summary>
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);

        /// <summary>
        /// When set, the body of a successful reply is not kept in Data but handed over in fragments on
        /// the main thread. The return value tells BestHTTP whether it may recycle the fragment; it is not used here.
        /// </summary>
        public Func<HTTPRequest, HTTPResponse, byte[], int, bool> OnStreamingData;
        public OnDownloadProgressDelegate OnDownloadProgress;

        public void SetHeader(string name, string value) { headers[name] = new List<string> { value }; }

        /// <summary>A form field: sent url-encoded, or as a multipart part when binary data is added too.</summary>
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        /// <summary>A file part; the form is then sent as multipart/form-data.</summary>
        public void AddBinaryData(string fieldName, byte[] content, string fileName, string mimeType)
        {
            binaries.Add(new BinaryField { Name = fieldName, Data = content, FileName = fileName, MimeType = mimeType });
        }

        public HTTPRequest Send()
        {
            if (Interlocked.Exchange(ref sent, 1) == 1) return this;
            Task.Run(Run);
            return this;
        }

        /// <summary>Stops the request; the callback still runs, with a null response.</summary>
        public void Abort() { abort.Cancel(); }

        async Task Run()
        {
            using CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(abort.Token);
            timeout.CancelAfter(Timeout);
            HTTPResponse response = null;
            Uri current = Uri;
            try
            {
                using HttpRequestMessage message = BuildMessage();
                using HttpResponseMessage reply = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, timeout.Token);
                current = reply.RequestMessage?.RequestUri ?? Uri;
                response = new HTTPResponse((int)reply.StatusCode, reply.ReasonPhrase ?? "", ReadHeaders(reply));
                await ReadBody(reply, response, timeout.Token);
            }
            catch (Exception)
            {
                response = null;
            }
            EngineLoop.Post(() =>
            {
                CurrentUri = current;
                Callback?.Invoke(this, response);
            });
        }

        HttpRequestMessage BuildMessage()
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
            message.Options.Set(ConnectTimeoutKey, ConnectTimeout);
            message.Content = BuildContent();
            foreach (KeyValuePair<string, List<string>> h in headers)
            {
                if (h.Key.StartsWith("content-", StringComparison.OrdinalIgnoreCase))
                {
                    if (message.Content == null) message.Content = new ByteArrayContent(Array.Empty<byte>());
                    message.Content.Headers.Remove(h.Key);
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                else
                {
                    message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            return message;
        }

        HttpContent BuildContent()
        {
            if (RawData != null) return new ByteArrayContent(RawData);
            if (binaries.Count > 0)
            {
                MultipartFormDataContent form = new MultipartFormDataContent();
                foreach (KeyValuePair<string, string> f in fields) form.Add(new StringContent(f.Value ?? ""), f.Key);
                foreach (BinaryField b in binaries)
                {
                    ByteArrayContent part = new ByteArrayContent(b.Data ?? Array.Empty<byte>());
                    part.Headers.TryAddWithoutValidation("Content-Type", string.IsNullOrEmpty(b.MimeType) ? "application/octet-stream" : b.MimeType);
                    form.Add(part, b.Name, string.IsNullOrEmpty(b.FileName) ? b.Name : b.FileName);
                }
                return form;
            }
            if (fields.Count > 0) return new FormUrlEncodedContent(fields);
            return null;
        }

        static Dictionary<string, List<string>> ReadHeaders(HttpResponseMessage reply)
        {
            Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
            foreach (KeyValuePair<string, IEnumerable<string>> h in reply.Headers.Concat(reply.Content.Headers))
            {
                string key = h.Key.ToLowerInvariant();
                if (!result.TryGetValue(key, out List<string> values)) result[key] = values = new List<string>();
                values.AddRange(h.Value);
            }
            return result;
        }

        async Task ReadBody(HttpResponseMessage reply, HTTPResponse response, CancellationToken token)
        {
            long length = reply.Content.Headers.ContentLength ?? -1;
            bool streamed = OnStreamingData != null && response.IsSuccess;
            MemoryStream kept = streamed ? null : new MemoryStream();
            long downloaded = 0;
            using (Stream body = await reply.Content.ReadAsStreamAsync(token))
            {
                byte[] buffer = new byte[StreamFragmentSize];
                int read;
                while ((read = await body.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                {
                    downloaded += read;
                    if (streamed)
                    {
                        byte[] fragment = new byte[read];
                        Buffer.BlockCopy(buffer, 0, fragment, 0, read);
                        EngineLoop.Post(() => OnStreamingData?.Invoke(this, response, fragment, fragment.Length));
                    }
                    else
                    {
                        kept.Write(buffer, 0, read);
                    }
                    long done = downloaded;
                    long total = length >= 0 ? length : downloaded;
                    EngineLoop.Post(() => OnDownloadProgress?.Invoke(this, done, total));
                }
            }
            if (kept != null) response.Data = kept.ToArray();
        }

        static HttpClient CreateClient()
        {
            SocketsHttpHandler handler = new SocketsHttpHandler
            {
                UseCookies = false,
                AllowAutoRedirect = true,
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                ConnectCallback = ConnectAsync,
            };
            handler.SslOptions.RemoteCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            return new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        }

        /// <summary>Opens the TCP connection within the request's ConnectTimeout.</summary>
        static async ValueTask<Stream> ConnectAsync(SocketsHttpConnectionContext context, CancellationToken token)
        {
            TimeSpan limit = context.InitialRequestMessage.Options.TryGetValue(ConnectTimeoutKey, out TimeSpan t) ? t : TimeSpan.FromSeconds(20);
            Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            using CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(token);
            cts.CancelAfter(limit);
            try
            {
                await socket.ConnectAsync(context.DnsEndPoint, cts.Token);
                return new NetworkStream(socket, ownsSocket: true);
            }
            catch (OperationCanceledException) when (!token.IsCancellationRequested)
            {
                socket.Dispose();
                throw new TimeoutException("Connection to " + context.DnsEndPoint + " timed out after " + limit.TotalSeconds + " s");
            }
            catch
            {
                socket.Dispose();
                throw;
            }
        }
    }
}
