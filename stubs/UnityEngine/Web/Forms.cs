// Stand-in for Unity's WWWForm and multipart form sections: url-encoded or multipart/form-data bodies.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<IMultipartFormSection> sections = new List<IMultipartFormSection>();
        readonly string boundary = FormEncoding.NewBoundary();
        bool containsFiles;

        sealed class Field : IMultipartFormSection
        {
            public Field(string name, byte[] data, string file, string type)
            {
                sectionName = name;
                sectionData = data;
                fileName = file;
                contentType = type;
            }
            public string sectionName { get; }
            public byte[] sectionData { get; }
            public string fileName { get; }
            public string contentType { get; }
        }

        public WWWForm() { }

        public void AddField(string fieldName, string value)
        {
            sections.Add(new Field(fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\""));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = containsFiles ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                if (containsFiles) return FormEncoding.Multipart(sections, boundary);
                return FormEncoding.UrlEncoded(sections.Select(s => new KeyValuePair<string, byte[]>(s.sectionName, s.sectionData)));
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        readonly string name;
        readonly byte[] bytes;
        readonly string type;

        public string sectionName { get { return name; } }
        public byte[] sectionData { get { return bytes; } }
        public string fileName { get { return null; } }
        public string contentType { get { return type; } }
    }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        readonly string name;
        readonly byte[] bytes;
        readonly string file;
        readonly string type;

        public string sectionName { get { return name; } }
        public byte[] sectionData { get { return bytes; } }
        public string fileName { get { return file; } }
        public string contentType { get { return type; } }
    }

    /// <summary>Writes form bodies for WWWForm and UnityWebRequest.Post.</summary>
    internal static class FormEncoding
    {
        static readonly System.Random random = new System.Random();
        const string BoundaryChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        public static string NewBoundary()
        {
            char[] chars = new char[40];
            lock (random)
            {
                for (int i = 0; i < chars.Length; i++) chars[i] = BoundaryChars[random.Next(BoundaryChars.Length)];
            }
            return new string(chars);
        }

        public static byte[] UrlEncoded(IEnumerable<KeyValuePair<string, byte[]>> fields)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, byte[]> f in fields)
            {
                if (sb.Length > 0) sb.Append('&');
                sb.Append(WebUtility.UrlEncode(f.Key ?? ""));
                sb.Append('=');
                sb.Append(Encoding.ASCII.GetString(WebUtility.UrlEncodeToBytes(f.Value, 0, f.Value.Length)));
            }
            return Encoding.ASCII.GetBytes(sb.ToString());
        }

        public static byte[] Multipart(IEnumerable<IMultipartFormSection> sections, string boundary)
        {
            MemoryStream ms = new MemoryStream();
            void Write(string s)
            {
                byte[] b = Encoding.UTF8.GetBytes(s);
                ms.Write(b, 0, b.Length);
            }
            foreach (IMultipartFormSection section in sections)
            {
                Write("--" + boundary + "\r\n");
                string disposition = "Content-Disposition: form-data";
                if (!string.IsNullOrEmpty(section.sectionName)) disposition += "; name=\"" + section.sectionName + "\"";
                if (!string.IsNullOrEmpty(section.fileName)) disposition += "; filename=\"" + section.fileName + "\"";
                Write(disposition + "\r\n");
                if (!string.IsNullOrEmpty(section.contentType)) Write("Content-Type: " + section.contentType + "\r\n");
                Write("\r\n");
                ms.Write(section.sectionData, 0, section.sectionData.Length);
                Write("\r\n");
            }
            Write("--" + boundary + "--\r\n");
            return ms.ToArray();
        }
    }
}
