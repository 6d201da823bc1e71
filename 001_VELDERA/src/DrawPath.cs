/*
 * Plans and draws the route to a named destination. GetPath posts the camera view, the destination
 * and InitialPosition's start point, then turns the returned nodes into two lists. One is offsets
 * from the start, rotated by the initial heading, for AR use. The other is minimap-plane
 * coordinates, which a LineRenderer on an object named LineObject draws while the start marker is
 * moved. Update copies the typed start and destination when AppController raises DrawPlanePath,
 * and clears the line and parks the marker while the finish flag is up.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;
using Convert = System.Convert;
using LitJson;


public class DrawPath : MonoBehaviour
{
    /// <summary>
    /// Route nodes in plane units, each axis within [-5, 5], refilled by each successful reply.
    /// </summary>
    private List<Vector2> pathPlane = new List<Vector2>();
    /// <summary>
    /// Route nodes as offsets from the initial start point, turned by the initial heading and
    /// scaled by pixeltoreal, with y = 0.
    /// </summary>
    private List<Vector3> arrowpath = new List<Vector3>();

    private LineRenderer lineRender;
    public GameObject plane;
    public GameObject startPoint;
    /// <summary>
    /// Taken once in Start; later moves of the plane are not followed by the line or the parked
    /// marker.
    /// </summary>
    private Vector3 planePoistion;
    private bool isUpdatePath;

    public ARSession session;
    public Camera arcamera;
    private WebCamTexture webCamTexture;
    protected static DrawPath m_Instance;

    private string startInput;
    private string DesInput;
    private Vector3 start;
    private float Width;
    private float Height;
    /// <summary>
    /// Last destination sent by GetPath; AppController's periodic upload sends it too.
    /// </summary>
    public static string DesUPload;
    private static readonly HttpClient client = new HttpClient();
    // FindObjectTypeで探す。FindObjectOfTypeは負荷が高いので注意
    public static DrawPath Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = (DrawPath)FindObjectOfType(typeof(DrawPath));
            }
            return m_Instance;
        }
    }
    public void setValues(bool status)
    {
        isUpdatePath = status;
    }

    public void SetWidthAndHeight(float width, float height)
    {
        this.Width = width;
        this.Height = height;
    }

    public bool getValues()
    {
        return isUpdatePath;
    }

    public float getWidth()
    {
        return this.Width;
    }

    public float getHeight()
    {
        return this.Height;
    }

    /// <summary>
    /// Returns the live list, not a copy, so the caller sees it cleared and refilled by the next
    /// successful reply.
    /// </summary>
    public List<Vector3> GetVector3()
    {
        return arrowpath;
    }

    public List<Vector2> GetVector2()
    {
        return pathPlane;
    }

    /// <summary>
    /// Swaps any object named LineObject for an empty one and clears pathPlane. It also stops every
    /// coroutine on this component, so a pending GetPath reply is dropped and its callback never
    /// runs.
    /// </summary>
    public void resetPath()
    {
        GameObject LineObject = GameObject.Find("LineObject");
        if (LineObject != null)
        {
            Destroy(LineObject);
            GameObject tempobj = new GameObject("LineObject");
            Debug.Log("DESTORY LINE");
            tempobj.AddComponent<LineRenderer>();
            lineRender = tempobj.GetComponent<LineRenderer>();
            lineRender.positionCount = 0;
        }
        if (pathPlane.Count > 0)
        {
            pathPlane.Clear();
        }
        StopAllCoroutines();
    }
    void Start()
    {
        planePoistion = plane.transform.position;
        // Map size in pixels until SetWidthAndHeight changes it; the pixel-to-plane mapping
        // divides by these.
        Width = 512f;
        Height = 512f;
    }

    // Update is called once per frame
    void Update()
    {
        if (AppController.DrawPlanePath)
        {
            startInput = RealtimeNavigationButton.StartText;
            DesInput = RealtimeNavigationButton.DestinationText;
            Debug.Log(DesInput);
            AppController.DrawPlanePath = false;
        }
        // Runs every frame while the flag is up: empties the line and parks the marker 100 units
        // along -x from the plane.
        if (FinishNav.isFiniNav)
        {
            if (lineRender != null)
            {
                lineRender.positionCount = 0;
            }
            startPoint.transform.position = new Vector3(-100, 0, 0) + planePoistion;
        }
    }

    /// <summary>
    /// url is a base address with /api/loc appended; callBack gets true once the line is drawn, or
    /// false on a network or HTTP failure.
    /// </summary>
    public void GetPath(string url, string locName, Action<bool> callBack)
    {
        StartCoroutine(UPload(url, locName, callBack));
    }

    IEnumerator UPload(string url, string locName, Action<bool> callBack)
    {
        WWWForm form = new WWWForm();
        DesUPload = locName;
        Debug.LogFormat("规划路径坐标值：{0}", DesUPload);
        form.AddField("pic", getpic());
        form.AddField("Des", DesUPload);

        // The start comes from InitialPosition, so InitLoc should have succeeded first; it is sent
        // as "x y", so (120, 300) becomes "120 300".
        Vector2 pos = InitialPosition.Instance.GetStatPoint();
        form.AddField("StartPos", pos.x + " " + pos.y);
        using (UnityWebRequest www = UnityWebRequest.Post(url + "/api/loc", form))
        {
            www.downloadHandler = new DownloadHandlerBuffer();
            // In seconds; a timeout comes back as a network error and callBack(false).
            www.timeout = 5;
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                callBack?.Invoke(false);
                Debug.Log(www.error);
            }
            else
            {

                var result = www.downloadHandler.text;
                Debug.Log(result);
                var js = new LitJson.JsonReader(result);
                Root r = JsonMapper.ToObject<Root>(js);
                Debug.Log("DRAWPATH" + r.start[0] + " " + r.start[1]);
                start = new Vector3();
                float sx = (float)r.start[0];
                float sz = (float)r.start[1];
                // Maps pixels to plane units, with 0 going to 5 and Width to -5. With Width 512, x
                // = 128 gives (0.25 * 10 - 5) * -1 = 2.5.
                sx = (sx / Width * 10 - 5) * -1;
                sz = (sz / Height * 10 - 5) * -1;
                start.x = sx;
                start.y = 0;
                start.z = sz;

                Debug.Log("DrawPath" + r.route.Count);

                float pixeltoreal = 0.041538f;
                // theta comes in radians, as Mathf.Cos and Mathf.Sin take it; InitialPosition
                // converts the whole degrees the server sends.
                float theta = InitialPosition.Instance.GetRotation();
                arrowpath.Clear();
                pathPlane.Clear();
                for (int i = 0; i < r.route.Count; i++)
                {
                    float nodeX = (float)r.route[i][0];
                    float nodeY = (float)r.route[i][1];
                    // Offset from the stored start, turned by -theta. With theta = 0, a node 24
                    // pixels along +x gives rx = 24 * 0.041538 ≈ 1.0. With theta = 90 degrees, the
                    // same node gives rx = 0 and ry ≈ -1.0.
                    float deltax = nodeX - InitialPosition.Instance.GetStatPoint().x;
                    float deltay = nodeY - InitialPosition.Instance.GetStatPoint().y;
                    float rx = (deltax * Mathf.Cos(theta) + deltay * Mathf.Sin(theta)) * pixeltoreal;
                    float ry = (deltay * Mathf.Cos(theta) - deltax * Mathf.Sin(theta)) * pixeltoreal;

                    arrowpath.Add(new Vector3(rx, 0, ry)); //将所有节点保存到arrowpath列表中，用于更新铺在纸面path
                    float planeX = (nodeX / Width * 10 - 5) * -1;
                    float planeY = (nodeY / Height * 10 - 5) * -1;
                    Debug.Log(planeX + " " + planeY);
                    pathPlane.Add(new Vector2(planeX, planeY));//将所有节点保存到pathPlane列表中，用于更新铺在纸面path
                }
                startPoint.transform.localPosition = start;

                // Line points in world space: plane coordinates subtracted from the plane's
                // position, all at the plane's height.
                List<Vector3> points = new List<Vector3>();
                foreach (var p in pathPlane) 
                {
                    float x = planePoistion.x - p.x;
                    float y = planePoistion.y;
                    float z = planePoistion.z - p.y;
                    points.Add(new Vector3(x, y, z));
                }
                // Each reply builds a fresh LineObject with a new LineRenderer, 0.2 wide at both
                // ends, instead of reusing the old one.
                if (lineRender != null)
                {
                    GameObject LineObject = GameObject.Find("LineObject");
                    if (LineObject != null)
                    {
                        Destroy(LineObject);
                        GameObject tempobj = new GameObject("LineObject");
                        Debug.Log("DESTORY LINE");
                        tempobj.AddComponent<LineRenderer>();
                        lineRender = tempobj.GetComponent<LineRenderer>();
                        lineRender.positionCount = points.Count;
                        lineRender.SetPositions(points.ToArray());
                        lineRender.startWidth = 0.2f;
                        lineRender.endWidth = 0.2f;
                    }
                }
                else
                {
                    GameObject LineObject = new GameObject("LineObject");
                    LineObject.AddComponent<LineRenderer>();
                    lineRender = LineObject.GetComponent<LineRenderer>();
                    lineRender.positionCount = points.Count;
                    lineRender.SetPositions(points.ToArray());
                    lineRender.startWidth = 0.2f;
                    lineRender.endWidth = 0.2f;
                }
                
                Debug.Log("Form upload DrawPath");
                callBack?.Invoke(true);
            }
        }
    }


    /// <summary>
    /// Same capture as AppController.getpic but at 512 by 512 through
    /// Navigation.Instance.ScaleTexture. The mask hides layer 5, Unity's UI layer, from Camera.main
    /// and is not put back afterwards.
    /// </summary>
    string getpic()
    {
        Debug.Log("DRAW-PATH:" + "getpic");
        RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, -1);
        Camera.main.cullingMask = ~(1 << 5);
        arcamera.targetTexture = renderTexture;
        arcamera.Render();
        RenderTexture.active = renderTexture;
        Texture2D t = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        Rect rec = new Rect(0, 0, Screen.width, Screen.height);
        t.ReadPixels(rec, 0, 0);
        t.Apply();
        Texture2D newTex = Navigation.Instance.ScaleTexture(t, 512, 512);
        Destroy(t);

        arcamera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(renderTexture);
        byte[] pngBytes = newTex.EncodeToPNG();
        Destroy(newTex);
        return Convert.ToBase64String(pngBytes);
    }

    /// <summary>
    /// Reply shape read here: start as [x, y] and route as [x, y] nodes, both divided by the map
    /// width and height.
    /// </summary>
    [Serializable]
    public class Root
    {
        public List<List<double>> route { get; set; }
        public List<double> start { get; set; }
    }
}
