/*
 * Finds the user's starting point and heading on the map from a camera frame. InitLoc starts one
 * loop that posts Camera.main's view to locUrl plus /api/loc and repeats until a reply carries a
 * start point. Each failed try increments initCount and calls back false. Success stores the start
 * in map pixels and the heading, places the marker in DrawPath's plane units, passes it to
 * Navigation, calls back true and ends the loop. DrawPath later reads the start and heading
 * through GetStatPoint and GetRotation.
 */
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using ICSharpCode.SharpZipLib.Zip;

public class InitialPosition : MonoBehaviour
{
    public static bool InitPos;
    public GameObject startPoint;
    private Vector3 start;
    /// <summary>
    /// Start in map pixels from the last successful reply; DrawPath reads it through GetStatPoint.
    /// </summary>
    public Vector2 STARTPOINT;

    /// <summary>
    /// Same value as STARTPOINT, kept static.
    /// </summary>
    public static Vector2 map1;

    protected static InitialPosition m_Instance;
    private Coroutine coroutine;
    /// <summary>
    /// Failed tries since the last InitLoc, stopInit or success.
    /// </summary>
    private int initCount;
    /// <summary>
    /// Degrees, as received.
    /// </summary>
    private float rotation;
    // FindObjectTypeで探す。FindObjectOfTypeは負荷が高いので注意
    public static InitialPosition Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = (InitialPosition)FindObjectOfType(typeof(InitialPosition));
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Stops the loop if one runs and zeroes the count; InitLoc calls it first, so at most one loop
    /// runs per component.
    /// </summary>
    public void stopInit()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        initCount = 0;
    }

    public int getInitCount()
    {
        return initCount;
    }

    // Start is called before the first frame update
    void Start()
    {
        InitPos = false;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Raises InitPos, which AppController.Update clears on its next frame.
    /// </summary>
    void OnClick()
    {
        InitPos = true;
    }

    public Vector2 GetStatPoint()
    {
        return STARTPOINT;
    }

    public float GetRotation()
    {
        // Degrees to radians: 90 gives about 1.5708.
        return rotation * Mathf.Deg2Rad;
    }

    public void InitLoc(string locUrl, Action<bool> callBack)
    {
        print("初始化定位");
        stopInit();
        coroutine = StartCoroutine(UPload(locUrl, callBack));
    }

    IEnumerator UPload(string locUrl, Action<bool> callBack)
    {
        // Retries at once after each failure, with no wait, until a reply with a start point ends
        // the loop; callBack(false) runs once per failed try.
        while (true)
        {
            WWWForm form = new WWWForm();

            form.AddField("pic", getpic());
            using (UnityWebRequest www = UnityWebRequest.Post(locUrl + "/api/loc", form))
            {
                www.downloadHandler = new DownloadHandlerBuffer();
                //设置一个等待时间
                www.timeout = 5;
                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError)
                {
                    initCount++;
                    callBack?.Invoke(false);
                    Debug.Log(www.responseCode);
                    Debug.Log(www.error);
                }
                else
                {
                    string result = www.downloadHandler.text;
                    Debug.Log(result);
                    if (!String.IsNullOrEmpty(result))
                    {
                        var js = new LitJson.JsonReader(result);
                        Root r = JsonMapper.ToObject<Root>(js);
                        if (r != null)
                        {
                            // start is read as [x, y], so a non-empty start must hold both values.
                            if (r.start.Count > 0)
                            {

                                Debug.Log("DRAWPATH" + r.start[0] + " " + r.start[1]);
                                start = new Vector3();
                                float sx = (float)r.start[0];
                                float sz = (float)r.start[1];
                                STARTPOINT = new Vector2(sx, sz);
                                rotation = r.rotation;
                                Debug.LogFormat("初始偏转角度：{0}",rotation.ToString());
                                map1 = new Vector2(sx, sz);
                                // Same pixel-to-plane mapping as DrawPath, using its width and
                                // height.
                                sx = (sx / DrawPath.Instance.getWidth() * 10 - 5) * -1;
                                sz = (sz / DrawPath.Instance.getHeight() * 10 - 5) * -1;
                                start.x = sx;
                                start.y = 0;
                                start.z = sz;

                                startPoint.transform.localPosition = start;
                                Navigation.Instance.setCurrentPos(start);
                                initCount = 0;
                                callBack?.Invoke(true);
                                yield break;
                            }
                            else
                            {
                                initCount++;
                                callBack?.Invoke(false);
                            }
                        }
                        else
                        {
                            initCount++;
                            callBack?.Invoke(false);
                        }
                    }
                    else
                    {
                        initCount++;
                        callBack?.Invoke(false);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Like DrawPath.getpic, but renders Camera.main itself.
    /// </summary>
    string getpic()
    {
        RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, -1);
        Camera.main.cullingMask = ~(1 << 5);
        Camera.main.targetTexture = renderTexture;
        Camera.main.Render();
        RenderTexture.active = renderTexture;
        Texture2D t = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        Rect rec = new Rect(0, 0, Screen.width, Screen.height);
        t.ReadPixels(rec, 0, 0);
        t.Apply();
        Texture2D newTex = Navigation.Instance.ScaleTexture(t, 512, 512);
        Destroy(t);

        Camera.main.targetTexture = null;
        RenderTexture.active = null;
        Destroy(renderTexture);

        byte[] pngBytes = newTex.EncodeToPNG();
        Destroy(newTex);
        return Convert.ToBase64String(pngBytes);
    }

    [Serializable]
    public class Root
    {
        public List<List<double>> route { get; set; }
        public List<double> start { get; set; }
        /// <summary>
        /// The heading arrives in whole degrees; GetRotation hands it on in radians.
        /// </summary>
        public int rotation { get; set; }
    }
}
