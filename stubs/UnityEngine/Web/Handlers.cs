// Stand-in for Unity's download, upload and certificate handlers of UnityWebRequest, with the texture and bundle helpers.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Receives the body of a request. The worker feeds it (Begin, Receive, End); on the main thread,
    /// Process turns a successful body into the handler's content.
    /// </summary>
    public class DownloadHandler : IDisposable
    {
        string charset;
        public byte[] data { get { return GetData(); } }
        public string text { get { return GetText(); } }

        protected virtual byte[] GetData() { return null; }

        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            if (bytes == null) return null;
            Encoding encoding = Encoding.UTF8;
            if (!string.IsNullOrEmpty(charset))
            {
                try { encoding = Encoding.GetEncoding(charset.Trim('"')); }
                catch (ArgumentException) { }
            }
            string s = encoding.GetString(bytes);
            return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
        }

        internal virtual void Begin(long expectedLength, string charset) { this.charset = charset; }
        internal virtual void Receive(byte[] buffer, int count) { }
        internal virtual void End(bool completed) { }
        /// <summary>Main thread, on success: gives an error text if the body can't become the handler's content.</summary>
        internal virtual string Process() { return null; }

        public virtual void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream buffer = new MemoryStream();

        public DownloadHandlerBuffer() { }

        internal override void Begin(long expectedLength, string charset)
        {
            base.Begin(expectedLength, charset);
            lock (buffer) buffer.SetLength(0);
        }

        internal override void Receive(byte[] bytes, int count)
        {
            lock (buffer) buffer.Write(bytes, 0, count);
        }

        protected override byte[] GetData()
        {
            lock (buffer) return buffer.ToArray();
        }

        internal static T Checked<T>(UnityWebRequest www) where T : DownloadHandler
        {
            if (www == null) throw new NullReferenceException("Cannot get content from a null UnityWebRequest object");
            if (!www.isDone) throw new InvalidOperationException("Cannot get content from an unfinished UnityWebRequest object");
            if (www.result == UnityWebRequest.Result.ProtocolError) throw new InvalidOperationException(www.error);
            return (T)www.downloadHandler;
        }
    }

    /// <summary>Writes the body straight into a file (created, or overwritten).</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        readonly object gate = new object();
        FileStream stream;
        bool created;

        public DownloadHandlerFile(string path)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentException("Path cannot be null or empty", nameof(path));
            this.path = path;
        }

        public bool removeFileOnAbort { get; set; }

        internal override void Begin(long expectedLength, string charset)
        {
            base.Begin(expectedLength, charset);
            lock (gate)
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
                created = true;
            }
        }

        internal override void Receive(byte[] bytes, int count)
        {
            lock (gate)
            {
                if (stream == null) throw new IOException("Unable to write data: the handler was disposed");
                stream.Write(bytes, 0, count);
            }
        }

        internal override void End(bool completed)
        {
            lock (gate)
            {
                stream?.Dispose();
                stream = null;
                if (!completed && removeFileOnAbort && created && File.Exists(path)) File.Delete(path);
            }
        }

        protected override byte[] GetData() { throw new NotSupportedException("Raw data access is not supported"); }
        protected override string GetText() { throw new NotSupportedException("String access is not supported"); }

        public override void Dispose()
        {
            lock (gate)
            {
                stream?.Dispose();
                stream = null;
            }
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandlerBuffer
    {
        Texture2D decoded;

        public DownloadHandlerTexture() { }

        public Texture2D texture { get { return decoded; } }

        internal override string Process()
        {
            Texture2D tex = new Texture2D(2, 2);
            if (!tex.LoadImage(GetData())) return "Failed to decode the downloaded data as a texture";
            decoded = tex;
            return null;
        }

        public static Texture2D GetContent(UnityWebRequest www) { return Checked<DownloadHandlerTexture>(www).texture; }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandlerBuffer
    {
        readonly string bundleName;
        AssetBundle bundle;

        /// <summary>
        /// The crc argument is ignored here, so a download is never checked against it, while Unity
        /// rejects a downloaded bundle whose CRC does not match a nonzero crc.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint crc)
        {
            bundleName = string.IsNullOrEmpty(url) ? "" : Path.GetFileName(url.Split('?')[0]);
        }

        public AssetBundle assetBundle { get { return bundle; } }

        internal override string Process()
        {
            bundle = AssetBundle.LoadFromMemory(base.GetData(), bundleName);
            return bundle == null ? "Failed to load the AssetBundle '" + bundleName + "' from the downloaded data" : null;
        }

        protected override byte[] GetData() { throw new NotSupportedException("Raw data access is not supported for asset bundles"); }
        protected override string GetText() { throw new NotSupportedException("String access is not supported for asset bundles"); }

        public static AssetBundle GetContent(UnityWebRequest www) { return Checked<DownloadHandlerAssetBundle>(www).assetBundle; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(), null);
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(uri, 0u), null);
        }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] payload;

        public byte[] data { get { return payload; } }
        /// <summary>Sent as Content-Type unless a Content-Type request header is set; none means application/octet-stream.</summary>
        public string contentType { get; set; }

        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            if (data != null && data.Length == 0) throw new ArgumentException("Cannot create a data handler without payload data");
            payload = data;
        }
    }

    /// <summary>Decides on a server certificate: a derived class returns true from ValidateCertificate to accept it.</summary>
    public class CertificateHandler : IDisposable
    {
        protected CertificateHandler() { }

        protected virtual bool ValidateCertificate(byte[] certificateData) { return false; }

        internal bool Check(byte[] certificateData)
        {
            try { return ValidateCertificate(certificateData); }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return false;
            }
        }

        public void Dispose() { }
    }
}
