using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BestHTTP;

namespace TORTAVIANetWork
{
    /// <summary>
    /// 基于BestHTTP的请求封装,保存登录返回的会话cookie并在之后的请求中带上
    /// </summary>
    public class HttpHelper
    {
        private static HttpHelper instance;
        public static HttpHelper Instance { get { return instance ?? (instance = new HttpHelper(true)); } }

        private readonly bool keepSession;
        private readonly Dictionary<string, string> cookies = new Dictionary<string, string>();

        protected HttpHelper(bool keepSession)
        {
            this.keepSession = keepSession;
        }

        /// <summary>
        /// 清除会话cookie
        /// </summary>
        public void clearCookies()
        {
            cookies.Clear();
        }

        private HTTPRequest CreateRequest(string url, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            HTTPRequest request = new HTTPRequest(new Uri(url), method, (req, rsp) =>
            {
                if (keepSession && rsp != null) SaveCookies(rsp);
                callback(req, rsp);
            });
            if (keepSession && cookies.Count > 0)
            {
                List<string> pairs = new List<string>();
                foreach (KeyValuePair<string, string> cookie in cookies) pairs.Add(cookie.Key + "=" + cookie.Value);
                request.SetHeader("Cookie", string.Join("; ", pairs));
            }
            return request;
        }

        private void SaveCookies(HTTPResponse response)
        {
            if (response.Headers == null || !response.Headers.TryGetValue("set-cookie", out List<string> values)) return;
            foreach (string value in values)
            {
                string pair = value.Split(';')[0];
                int eq = pair.IndexOf('=');
                if (eq > 0) cookies[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
            }
        }

        public void doGet(string url, OnRequestFinishedDelegate callback)
        {
            CreateRequest(url, HTTPMethods.Get, callback).Send();
        }

        /// <summary>
        /// 参数以?k=v&amp;k=v拼接,不做编码(调用者已自行转义)
        /// </summary>
        public void doGet(string url, Dictionary<string, string> paramDic, OnRequestFinishedDelegate callback)
        {
            StringBuilder builder = new StringBuilder(url);
            if (paramDic != null && paramDic.Count > 0)
            {
                builder.Append(url.Contains("?") ? "&" : "?");
                List<string> pairs = new List<string>();
                foreach (KeyValuePair<string, string> pair in paramDic) pairs.Add(pair.Key + "=" + pair.Value);
                builder.Append(string.Join("&", pairs));
            }
            doGet(builder.ToString(), callback);
        }

        public void doPostWithJsonType(string url, string json, OnRequestFinishedDelegate callback)
        {
            HTTPRequest request = CreateRequest(url, HTTPMethods.Post, callback);
            request.SetHeader("Content-Type", "application/json; charset=UTF-8");
            request.RawData = Encoding.UTF8.GetBytes(json ?? "");
            request.Send();
        }

        /// <summary>
        /// 表单上传:fileDic为 字段名-本地文件路径,paramDic为文本字段,fileNameDic为上传时使用的文件名(默认取本地文件名)
        /// </summary>
        public void doPostWithMultiPart(string url, Dictionary<string, string> fileDic, OnRequestFinishedDelegate callback,
            Dictionary<string, string> paramDic, Dictionary<string, string> fileNameDic = null)
        {
            HTTPRequest request = CreateRequest(url, HTTPMethods.Post, callback);
            if (paramDic != null)
            {
                foreach (KeyValuePair<string, string> pair in paramDic) request.AddField(pair.Key, pair.Value);
            }
            if (fileDic != null)
            {
                foreach (KeyValuePair<string, string> pair in fileDic)
                {
                    string fileName = fileNameDic != null && fileNameDic.ContainsKey(pair.Key) ? fileNameDic[pair.Key] : Path.GetFileName(pair.Value);
                    request.AddBinaryData(pair.Key, File.ReadAllBytes(pair.Value), fileName, "application/octet-stream");
                }
            }
            request.Send();
        }

        /// <summary>
        /// 下载文件并写入savePath
        /// </summary>
        public void downLoadFile(string url, string savePath, OnRequestFinishedDelegate callback)
        {
            new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, rsp) =>
            {
                if (rsp != null && rsp.IsSuccess)
                {
                    string dir = Path.GetDirectoryName(savePath);
                    if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                    File.WriteAllBytes(savePath, rsp.Data ?? new byte[0]);
                }
                callback(req, rsp);
            }).Send();
        }
    }

    /// <summary>
    /// 不带会话cookie的请求
    /// </summary>
    public class HttpHelperWithoutSession : HttpHelper
    {
        private static HttpHelperWithoutSession instance;
        public new static HttpHelperWithoutSession Instance { get { return instance ?? (instance = new HttpHelperWithoutSession()); } }

        private HttpHelperWithoutSession() : base(false) { }
    }
}
