/*
 * Tracks the device's position on the 2D map while navigation runs and refines it with a server.
 * SetValues(false, url) starts tracking: every 50th frame Update maps the main camera's x/z
 * through the calibrated rotation and the start point from InitialPosition into map units, then
 * into the [-5,5] local space of currentPoint. Every 400th frame it records the camera pose and
 * posts a screenshot and the destination to locUrl, and a reply that is close enough sets the
 * offsets added to later positions. isover uses the same mapping to test arrival against
 * DrawPath.DesUPload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Navigation : MonoBehaviour
{
    public GameObject spawnPrefab;
    private GameObject spawnedObject = default;
    protected static Navigation m_Instance;
    /// <summary>
    /// While isFinish is true, Update does no tracking; reset handlers call SetValues(true, empty)
    /// to stop it.
    /// </summary>
    private bool isFinish = true;
    private string locUrl;
    List<Vector2> points = new List<Vector2>();
    //计算角度
    float theta;
    //桌面坐标点到世界坐标系的转换值
    float piexltoreal = 0.041538f;
    //arx地图上坐标
    float arx;
    //ary地图上坐标
    float ary;
    //当前坐标点偏移值
    float offsetx = 0;
    //当前坐标点偏移值-y轴
    float offsety = 0;
    //当前位置对应标记点
    public GameObject currentPoint;

    public static Navigation Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<Navigation>();
            }
            return m_Instance;
        }
    }
    public void SetValues(bool status,string url)
    {
        isFinish = status;
        locUrl = url;
    }
    /// <summary>
    /// Destroys every object in the list that arplanetest returns.
    /// </summary>
    public void restNavigation()
    {
        List<GameObject> gameobjs = arplanetest.Instance.GetGameObjects();
        if (gameobjs.Count > 0)
        {
            foreach(GameObject obj in gameobjs)
            {
                Destroy(obj);
            }
        }
    }
    public Vector3 getCurrentPos()
    {
        return currentPoint.transform.localPosition;//当前红点
    }
    public void setCurrentPos(Vector3 pos)
    {
        currentPoint.transform.localPosition = pos;//红点当前位置设置为pos
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!isFinish)
        {
            if(Time.frameCount % 50 == 0)
            {
                theta = InitialPosition.Instance.GetRotation();//使用之前校准的角度
                // Rotates camera x/z by the calibrated theta (radians, as Mathf.Cos takes),
                // converts to map pixels and adds the start point and the server's correction.
                // Camera (1,0,0) with theta 0 gives x ≈ 24.07 + start.x + offsetx.
                float x = (Camera.main.transform.position.x * Mathf.Cos(theta) - Camera.main.transform.position.z * Mathf.Sin(theta)) / piexltoreal + InitialPosition.Instance.GetStatPoint().x + offsetx;//旋转后的x世界距离换算到地图上，加初始点x
                float y = (Camera.main.transform.position.x * Mathf.Sin(theta) + Camera.main.transform.position.z * Mathf.Cos(theta)) / piexltoreal + InitialPosition.Instance.GetStatPoint().y + offsety;//旋转后的y世界距离换算到地图上，加初始点y
                // Map x is divided by the path width, scaled to 0..10, shifted to -5..5 and
                // negated; e.g. x equal to half the width gives 0, and x = 0 gives 5.
                float resW = (((x) / DrawPath.Instance.getWidth()) * 10 - 5) * -1;//【-5,5】取反
                float resH = (((y) / DrawPath.Instance.getHeight()) * 10 - 5) * -1;
                currentPoint.transform.localPosition = new Vector3(resW, 0, resH);
            }
            if (Time.frameCount % 400 == 0)
            {
                // The pose is recorded when the request starts, so the reply is compared with
                // where the camera was when the picture was taken, not where it is when the reply
                // arrives.
                arx = Camera.main.transform.position.x;//记录当前的x
                ary = Camera.main.transform.position.z;
                getPointsPic();
            }      
        }
    }
    //判断是否已经走到终点
    public bool isover()
    {
        // Uses the theta field last set by Update or UPload, not a fresh reading from
        // InitialPosition.
        float x = (Camera.main.transform.position.x * Mathf.Cos(theta) - Camera.main.transform.position.z * Mathf.Sin(theta)) / piexltoreal + InitialPosition.Instance.GetStatPoint().x + offsetx;//旋转后的x世界距离换算到地图上，加初始点x
        float y = (Camera.main.transform.position.x * Mathf.Sin(theta) + Camera.main.transform.position.z * Mathf.Cos(theta)) / piexltoreal + InitialPosition.Instance.GetStatPoint().y + offsety;//旋转后的y世界距离换算到地图上，加初始点y
        Vector2 destination = Vector2.one;
        Debug.LogFormat("当前坐标{0}", x.ToString() + " " + y.ToString());
        Debug.LogFormat("终点坐标：{0}", DrawPath.DesUPload);
        // DesUPload is read as "x y" separated by one space; e.g. "12 1344" gives the destination
        // (12, 1344).
        string[] res = DrawPath.DesUPload.Split(' ');
        if (res.Length > 0)
        {
            destination.x = float.Parse(res[0], System.Globalization.CultureInfo.InvariantCulture);
            destination.y = float.Parse(res[1], System.Globalization.CultureInfo.InvariantCulture);

            // dis is the squared distance, and arrival means its root is under 100 map units; e.g.
            // being 60 and 80 off gives 3600 + 6400 = 10000, root 100, which is not arrived.
            float dis = Mathf.Pow(x - destination.x, 2) + Mathf.Pow(y - destination.y, 2);
            Debug.LogFormat("到终点距离：{0}", dis.ToString());
            //获得(x, y)到终点之间的距离，如果小于一定距离直接...
            if (Math.Sqrt(dis) < 100)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    void getPointsPic()
    {
        StartCoroutine(UPload());
    }

    //摄像机截屏加上识别请求
    IEnumerator UPload()
    {
        WWWForm form = new WWWForm();//UnityWebRequest
        //截取本次请求的相机画面
        form.AddField("pic", getpic());
        form.AddField("Des", DrawPath.DesUPload);
        // With no URL set, nothing is sent, although the screenshot above has still been taken.
        if (!string.IsNullOrEmpty(locUrl))
        {
            using (UnityWebRequest www = UnityWebRequest.Post(locUrl, form))
            {
                www.downloadHandler = new DownloadHandlerBuffer();
                yield return www.SendWebRequest();

                // Failures are only logged, and the offsets keep their earlier values.
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                }
                else
                {
                    string result = www.downloadHandler.text;
                    LitJson.JsonReader js = new LitJson.JsonReader(result);
                    // Root's property names must match the JSON keys exactly; start holds the
                    // server's x and second map coordinate.
                    Root r = LitJson.JsonMapper.ToObject<Root>(js);
                    float sx= (float)r.start[0];
                    float sz = (float)r.start[1];
                    theta = InitialPosition.Instance.GetRotation();
                    // mapx and mapy repeat Update's mapping for the pose recorded at request time,
                    // without the current offsets; e.g. mapx 100 and a server x of 130 give
                    // offsetx 30.
                    float mapx = (arx * Mathf.Cos(theta) - ary * Mathf.Sin(theta)) / piexltoreal + InitialPosition.Instance.GetStatPoint().x;

                    float mapy = (arx * Mathf.Sin(theta) + ary * Mathf.Cos(theta)) / piexltoreal + InitialPosition.Instance.GetStatPoint().y;
                    float dis = (mapx - sx) * (mapx - sx) + (mapy - sz) * (mapy - sz);
                    // A server start point is accepted only within 50 map units of the recorded
                    // pose, and Update and isover then add the offset. Farther replies are ignored.
                    if (Mathf.Sqrt(dis) < 50)
                    {
                        offsetx = (sx - mapx);
                        offsety = (sz - mapy);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 通过相机截取当前帧进行识别
    /// 用导航类中的相机进行截取
    /// </summary>
    /// <returns></returns>
    string getpic()
    {
        Debug.Log("APPController :getpic");
        // Renders the main camera once into a screen-sized RenderTexture and reads it back as
        // RGB24. targetTexture and RenderTexture.active are set back to null and the temporary
        // textures are destroyed, and a 256x256 copy is returned as Base64 PNG for the form field.
        RenderTexture tempRT = new RenderTexture(Screen.width, Screen.height, -1);
        Camera.main.targetTexture = tempRT;
        Camera.main.Render();
        RenderTexture.active = tempRT;
        Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        tex.ReadPixels(rect, 0, 0);
        tex.Apply();
        Texture2D newTexture = ScaleTexture(tex, 256, 256);
        UnityEngine.Object.Destroy(tex);
        Camera.main.targetTexture = null;
        RenderTexture.active = null;
        UnityEngine.Object.Destroy(tempRT);
        byte[] data = newTexture.EncodeToPNG();
        UnityEngine.Object.Destroy(newTexture);
        return Convert.ToBase64String(data);
    }

    public Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] rpixels = result.GetPixels(0);
        float incX = (1.0f / targetWidth);
        float incY = (1.0f / targetHeight);
        for (int i = 0; i < rpixels.Length; i++)
        {
            // Pixel i maps to column i % targetWidth and row i / targetWidth, sampled bilinearly
            // at normalized coordinates; e.g. at width 256, i = 513 samples (1/256, 2/256), so
            // sampling starts at the source's edge, not at pixel centers.
            rpixels[i] = source.GetPixelBilinear(incX * ((float)i % targetWidth), incY * Mathf.Floor(i / targetWidth));
        }
        result.SetPixels(rpixels, 0);
        result.Apply();
        return result;
    }

    /// <summary>
    /// Json返回字段名区分大小写
    /// </summary>
    [System.Serializable]
    public class Root
    {
        public List<List<double>> route { get; set; }
        public List<double> start { get; set; }
    }
}
