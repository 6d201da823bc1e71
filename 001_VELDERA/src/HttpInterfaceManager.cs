/*
 * Downloads an image with UnityWebRequest inside a coroutine and sets it as the sprite of a UI
 * Image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI; 
using System.IO;
using common;
using UnityEngine.Networking;
using VELDERA;
using Newtonsoft.Json;
using BestHTTP;
using System;
//内部外部的方法

public class HttpInterfaceManager : MonoSingleton<HttpInterfaceManager> {
   
    public void LoadSpriteFromServer(string _url, Image _image) {
        DownloadTexture(_url, delegate (Texture2D tex2D) {

            // The sprite covers the whole texture and uses a centred pivot.
            _image.sprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), new Vector2(0.5f, 0.5f));
        }
        );
    }


    void DownloadTexture(string url, System.Action<Texture2D> actionResult) {
        StartCoroutine(_DownloadTexture(url, actionResult));
    }

    IEnumerator _DownloadTexture(string _url, System.Action<Texture2D> actionResult) {
        UnityWebRequest www = UnityWebRequestTexture.GetTexture(_url);
        www.certificateHandler = new MyCertificateHandler(_url);
        yield return www.SendWebRequest();
        while (!www.isDone) {
            yield return null;
        }
        // On a network or HTTP error only a log is written and the callback is not called, so the
        // Image keeps its current sprite.
        if (!www.isNetworkError && !www.isHttpError) {
            Texture2D texture2D = DownloadHandlerTexture.GetContent(www);

            actionResult?.Invoke(texture2D);
        }
        else {
            Debug.LogErrorFormat("NetworkError = {0},HttpError = {1}", www.isNetworkError, www.isHttpError);
        }
        // The request is disposed on both paths once its result has been handled.
        www.Dispose();
    }

}
