/*
 * Runs Unity web requests as coroutines on a MonoBehaviour supplied to the constructor, and
 * reports each result through a callback. Texture, file, GET and POST requests check the server
 * certificate with MyCertificateHandler for the same url; the asset bundle and WWW downloads set
 * no handler. Failures are logged. The texture and bundle methods then skip their callback
 * entirely, while file, GET and POST report false with the error text. Each request is disposed
 * after its callback returns.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
namespace VELDERA
{
    public class UnityWebRequestHelp :common.MonoSingleton<UnityWebRequestHelp>
    {

        /// <summary>
        /// Every public method starts its coroutine here, so the constructor must receive a live
        /// MonoBehaviour before any request is made.
        /// </summary>
        private MonoBehaviour _monoBehaviour;

        public UnityWebRequestHelp(MonoBehaviour monoBehaviour)
        {
            _monoBehaviour = monoBehaviour;
        }

        public void Update()
        {

        }

        public void GetAssetBundle(string url, Action<AssetBundle> actionResult)
        {
            _monoBehaviour.StartCoroutine(_GetAssetBundle(url, actionResult));
        }
        public void DownloadTexture(string url, Action<Texture2D> actionResult)
        {
            _monoBehaviour.StartCoroutine(_DownloadTexture(url, actionResult));
        }
        IEnumerator _DownloadTexture(string _url, Action<Texture2D> actionResult)
        {
            var www = UnityWebRequestTexture.GetTexture(_url);
            www.certificateHandler = new MyCertificateHandler(_url);
            yield return www.SendWebRequest();

            while (!www.isDone)
            {
                yield return null;
            }

            if (!www.isNetworkError && !www.isHttpError)
            {
                // The texture is taken out before Dispose below, so the callback receives it while
                // the request is still alive.
                Texture2D texture2D = DownloadHandlerTexture.GetContent(www);
                actionResult?.Invoke(texture2D);
            }
            else
            {
                Debug.LogErrorFormat("NetworkError = {0},HttpError = {1}",www.isNetworkError,www.isHttpError);
            }
            www.Dispose();
        }

        /// <summary>
        /// 下载模型到本地缓存路径
        /// </summary>
        /// <param name="url"></param>
        public void GetAssetBundleAndSaveLocal(string url, Action<WWW> actionResult)
        {
            _monoBehaviour.StartCoroutine(_GetAssetBundleAndSaveLocal(url, actionResult));
        }

        IEnumerator _GetAssetBundleAndSaveLocal(string url, Action<WWW> actionResult)
        {
            // The callback gets the WWW object itself and must read it before returning, because
            // it is disposed right afterwards.
            WWW www = new WWW(url);
            Debug.LogFormat( "模型下载 url = {0}", url);
            yield return www;

            while (!www.isDone)
            {
                yield return null;
            }

            Debug.LogFormat("下载完成 = {0}", url);
            actionResult?.Invoke(www);
            www.Dispose();
        }

        IEnumerator _GetAssetBundle(string url, Action<AssetBundle> actionResult)
        {
            var www = UnityWebRequestAssetBundle.GetAssetBundle(url);
            yield return www.SendWebRequest();

            while (!www.isDone)
            {
                yield return null;
            }

            if (!www.isNetworkError && !www.isHttpError)
            {
                // The bundle is handed to the callback as loaded; unloading it is left to the
                // receiver.
                AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(www);
                actionResult?.Invoke(bundle);
            }
            else
            {
                Debug.LogErrorFormat("NetworkError = {0},HttpError = {1}" , www.isNetworkError , www.isHttpError);
            }
            www.Dispose();
        }

        public void DownloadFile(string url, string downloadFilePathAndName, Action<bool, string> actionResult)
        {
            _monoBehaviour.StartCoroutine(_DownloadFile(url, downloadFilePathAndName, actionResult));
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="downloadFilePathAndName"></param>
        /// <param name="actionResult">path</param>
        /// <returns></returns>
        private IEnumerator _DownloadFile(string url, string downloadFilePathAndName, Action<bool, string> actionResult)
        {
            UnityWebRequest www = new UnityWebRequest(url);
            www.certificateHandler = new MyCertificateHandler(url);
            // DownloadHandlerFile writes the body straight to the given path instead of buffering
            // it in memory.
            www.downloadHandler = new DownloadHandlerFile(downloadFilePathAndName);
            yield return www.SendWebRequest();

            while (!www.isDone)
            {
                yield return null;
            }

            if (!www.isNetworkError && !www.isHttpError)
            {
                actionResult?.Invoke(true, downloadFilePathAndName);
                Debug.LogError("非报错:下载完成");
            }
            else
            {
                actionResult?.Invoke(false, www.error);
                Debug.LogErrorFormat("{0} DownLoad Fail! error = {1}", url,www.error);
            }
            www.Dispose();
        }


        string cookie = "";
        public void Get(string url, Action<bool, string> actionResult = null)
        {
            _monoBehaviour.StartCoroutine(_Get(url, actionResult));
        }

        IEnumerator _Get(string url, Action<bool, string> action)
        {
            using(var request = UnityWebRequest.Get(url))
            {
                request.certificateHandler = new MyCertificateHandler(url);
                // The custom RefererForStudio header is sent on GET and POST alike.
                request.SetRequestHeader("RefererForStudio", "PointCloud");
                yield return request.SendWebRequest();
                bool success = false;
                string resstr = "";

                if (request.isNetworkError || request.isHttpError)
                {

                    success = false;
                    resstr = request.error;
                    Debug.LogErrorFormat("error = {0},url = {1}", resstr,url);
                }
                else
                {
                    success = true;
                    resstr = request.downloadHandler.text;
                }
                // The callback runs inside the using block, so the request is disposed only after
                // it returns.
                action?.Invoke(success, resstr);
            }
        }

        public void Post(string url,string data, Action<bool, string> actionResult = null)
        {
            _monoBehaviour.StartCoroutine(_Post(url,data,actionResult));
        }

        IEnumerator _Post(string url, string data, Action<bool, string> action)
        {
            using (var request = new UnityWebRequest(url, "POST"))
            {
                request.certificateHandler = new MyCertificateHandler(url);
                // A null or empty body sends the POST with no upload handler, but the JSON content
                // type header is still set.
                if (!String.IsNullOrEmpty(data))
                {
                    request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data));
                }
                request.SetRequestHeader("content-type", "application/json;charset=utf-8");
                request.SetRequestHeader("RefererForStudio", "PointCloud");
                // A request built with this constructor has no download handler, so
                // DownloadHandlerBuffer is attached to make the response text readable below.
                request.downloadHandler = new DownloadHandlerBuffer();
                yield return request.SendWebRequest();
                string resstr = "";
                bool success = false;
                if (request.isNetworkError || request.isHttpError)
                {
                    success = false;
                    resstr = request.error;

                    Debug.LogErrorFormat("error = {0},url = {1}", resstr,url);
                }
                else
                {
                    success = true;
                    resstr = request.downloadHandler.text;
                }
                action?.Invoke(success, resstr);
            }
        }
    }
}
