using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using System;

public class GetMap : MonoBehaviour
{
    public GameObject MinimapPlane;
    public Material mat;
    public static float Width = 512f;
    public static float Height = 512f;
    protected static GetMap m_Instance;

    public static GetMap Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = (GetMap)FindObjectOfType(typeof(GetMap));
            }
            return m_Instance;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        m_Instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (AppController.getmap)
        {
        }
    }

    /// <summary>
    /// mapUrl is the full request URL; the callback gets the decoded map texture, or false
    /// and null when the request fails or the reply is not an image.
    /// </summary>
    public void GetNavigationMap(string mapUrl, Action<bool, Texture2D> callBack)
    {
        StartCoroutine(UPloadmap(mapUrl, callBack));
    }

    IEnumerator UPloadmap(string mapUrl, Action<bool, Texture2D> callBack)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(mapUrl, form))
        {
            www.downloadHandler = new DownloadHandlerBuffer();
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                callBack?.Invoke(false, null);
            }
            else
            {
                // Or retrieve results as binary data
                byte[] map = www.downloadHandler.data;
                // The start size is replaced by LoadImage, which resizes the texture to the image
                // it decodes.
                Texture2D mapTexture = new Texture2D(957, 947);
                if (!mapTexture.LoadImage(map))
                {
                    callBack?.Invoke(false, null);
                    yield break;
                }
                // Width and Height are set from the loaded image, but the pixel-to-plane mapping
                // in DrawPath reads its own fields, which Start sets to 512.
                Width = mapTexture.width;
                Height = mapTexture.height;
                callBack?.Invoke(true, mapTexture);
                Debug.Log("Form upload GetMap");
            }
        }
    }
}
