// Stand-in for Unity's legacy WWW: a UnityWebRequest underneath, waited on with `yield return www` or by polling isDone.
using System;
using System.Threading;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>
    /// Like in the player, the transfer finishes off the main thread, so a loop that polls isDone
    /// (or sleeps) without running frames still sees it end.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            Send();
        }

        void Send()
        {
            request.finishOnWorkerThread = true;
            request.SendWebRequest();
        }

        public override bool keepWaiting { get { return !request.isDone; } }
        public bool isDone { get { return request.isDone; } }

        /// <summary>Null while loading or on success; else the network error or "404 Not Found".</summary>
        public string error
        {
            get
            {
                if (!request.isDone) return null;
                if (request.isNetworkError) return request.error;
                if (request.responseCode >= 400) return request.responseCode + " " + UnityWebRequest.StatusText(request.responseCode, null);
                return null;
            }
        }

        /// <summary>A local file is waited for, as Unity does; a remote transfer still going logs an error.</summary>
        bool WaitUntilDoneIfPossible()
        {
            if (request.isDone) return true;
            if (request.url != null && request.url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                while (!request.isDone) Thread.Sleep(1);
                return true;
            }
            Debug.LogError("You are trying to load data from a www stream which has not completed the download yet.\nYou need to yield the download or wait until isDone returns true.");
            return false;
        }

        public byte[] bytes
        {
            get
            {
                if (!WaitUntilDoneIfPossible() || request.isNetworkError || request.downloadHandler == null) return new byte[0];
                return request.downloadHandler.data;
            }
        }

        public string text
        {
            get
            {
                if (!WaitUntilDoneIfPossible() || request.isNetworkError || request.downloadHandler == null) return "";
                return request.downloadHandler.text;
            }
        }

        public void Dispose() { request.Dispose(); }
    }
}
