/*
 * Drives the AR arrow for real-time navigation from the static flags that the UI buttons and
 * FinishNav set, checked once per frame in Update. While navigation runs, an arrow prefab is kept
 * in front of the camera. Every 30th frame the current view and the chosen destination are posted
 * to locUrl, and the returned start and route turn the arrow. When the finish flag appears, the
 * arrow is destroyed, the minimap is hidden, and every shared flag is cleared so the next session
 * starts afresh.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;

/// <summary>
/// Unity adds an ARRaycastManager to this object when the component is attached, if none is there.
/// </summary>
[RequireComponent(typeof(ARRaycastManager))]
public class AppController : MonoBehaviour
{
    public GameObject spawnPrefab;
    public Camera arcamera;
    public GameObject minimap;
    /// <summary>
    /// Posted to as is, with no path appended, unlike the base URLs that DrawPath and
    /// InitialPosition take.
    /// </summary>
    public string locUrl = "http://203.0.113.10:20815/api/loc";
    public static bool getmap;
    /// <summary>
    /// Raised once per session; DrawPath.Update copies the start and destination texts and lowers
    /// it again.
    /// </summary>
    public static bool DrawPlanePath;//傳destination到UPload
    /// <summary>
    /// Keeps DrawPlanePath from being raised every frame; only the finish branch clears it.
    /// </summary>
    private bool hasShowMinimapPath;
    private bool hasInitialize;
    private bool hasInitialPosition;
    /// <summary>
    /// The guide arrow; null until it is spawned in a session and again after finish destroys it.
    /// </summary>
    private GameObject spawnedObject = null;
    private bool isPlay = false;
    private WebCamTexture webCamTexture;
    private Vector3 start;

    /// <summary>
    /// Reused by every reply: the start point, then each route node, in the coordinates the server
    /// sends.
    /// </summary>
    private List<Vector2> points;

    private void Start()
    {
        getmap = false;
        DrawPlanePath = false;//傳destination到upload
        hasShowMinimapPath = false;
        hasInitialize = false;
        hasInitialPosition = false;
        points = new List<Vector2>();
        webCamTexture = new WebCamTexture();
    }
    private void Update()
    {
        if (!hasInitialize)
        {
            getmap = true;
            hasInitialize = true;
        }
        if (!hasInitialPosition && InitialPosition.InitPos)
        {
            hasInitialize = true;
            InitialPosition.InitPos = false;
        }
        // The minimap is only switched on here; the finish branch switches it off.
        if (SelectDestinationButton.selectDestination)
        {
            minimap.SetActive(true);
        }
        if (RealtimeNavigationButton.realtimenav)
        {
            if (!hasShowMinimapPath)
            {
                //傳起點和終點
                DrawPlanePath = true;
                hasShowMinimapPath = true;
            }
            if (!FinishNav.isFiniNav)
            {
                if (spawnedObject == null)
                {
                    // Places the arrow two units ahead of the camera and half a unit down its up
                    // axis: a camera at (0, 1.5, 0) looking along +z puts it at (0, 1, 2). The -90
                    // turn about local y points the prefab's local +x along the camera's forward.
                    Vector3 spawnPosition = arcamera.transform.position + arcamera.transform.forward * 2f + arcamera.transform.up * -0.5f;

                    Quaternion spawnRotation = arcamera.transform.rotation * Quaternion.Euler(0f, -90f, 0f);
                    spawnedObject = Instantiate(spawnPrefab, spawnPosition, spawnRotation);

                    spawnedObject.transform.position = spawnPosition;

                    spawnedObject.transform.rotation = spawnRotation;
                }
                else
                {
                    // Starts another upload every 30th frame, about twice a second at 60 fps,
                    // whether or not the last reply has come back.
                    if (Time.frameCount % 30 == 0)
                    {
                        RealtimeNav();
                    }
                    // Only the position follows the camera each frame; the heading changes only
                    // when a reply arrives.
                    Vector3 spawnPosition = arcamera.transform.position + arcamera.transform.forward * 2f + arcamera.transform.up * -0.5f;
                    spawnedObject.transform.position = spawnPosition;
                }
            }
            else
            {
                // DrawPath.Update also watches isFiniNav, so whether it sees the flag before it is
                // cleared here depends on which Update runs first in the frame.
                if (spawnedObject != null)
                {
                    Destroy(spawnedObject.gameObject);
                }
                RealtimeNavigationButton.realtimenav = false;
                SelectDestinationButton.selectDestination = false;
                InitialPosition.InitPos = false;
                getmap = false;
                DrawPlanePath = false;
                hasShowMinimapPath = false;
                hasInitialize = false;
                hasInitialPosition = false;
                minimap.SetActive(false);
                FinishNav.isFiniNav = false;
            }
        }
    }

    private void RealtimeNav()
    {
            getPoints();
    }

    private void getPoints()
    {
        StartCoroutine(UPload());
    }

    /// <summary>
    /// Sends the current view with DrawPath.DesUPload, the destination last sent by
    /// DrawPath.GetPath, and turns the arrow along the start of the returned route.
    /// </summary>
    IEnumerator UPload()
    {
        WWWForm form = new WWWForm();
        form.AddField("pic", getpic());
        form.AddField("Des", DrawPath.DesUPload);

        using (UnityWebRequest www = UnityWebRequest.Post(locUrl, form))
        {
            www.downloadHandler = new DownloadHandlerBuffer();
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {

                var result = www.downloadHandler.text;
                var js = new LitJson.JsonReader(result);
                Root r = JsonMapper.ToObject<Root>(js);
                // points holds the start followed by every route node, so points[1] needs at least
                // one route node; an empty route leaves the heading as it is.
                points.Clear();
                float sx = (float)r.start[0];
                float sz = (float)r.start[1];
                points.Add(new Vector2(sx, sz));
                for (int i = 0; i < r.route.Count; i++)
                {
                    float nodeX = (float)r.route[i][0];
                    float nodeY = (float)r.route[i][1];
                    points.Add(new Vector2(nodeX, nodeY));
                }
                if (points.Count < 2) yield break;

                // Heading in degrees of the vector from the first route node back to the start.
                // For example, start (10, 10) and first node (10, 20) give Atan2(-10, 0) = -90, so
                // the rotation below is Euler(0, -180, 0).
                float angle1 = (Mathf.Atan2(points[0].y - points[1].y, points[0].x - points[1].x)) / Mathf.PI * 180;
                float angle;
                // With more than four points the heading is averaged with the segment from
                // points[3] to points[2]; angle2 is first taken a turn round to within 180 of
                // angle1, so angles near +180 and -180 average to about 180, not 0.
                if (points.Count > 4)
                {
                    float angle2 = (Mathf.Atan2(points[2].y - points[3].y, points[2].x - points[3].x)) / Mathf.PI * 180;
                    if (Mathf.Abs(angle1 - angle2) > 180) angle2 += angle2 < angle1 ? 360 : -360;
                    angle = (angle1 + angle2) / 2;
                }
                else
                {
                    angle = angle1;
                }
                // The -90 matches the spawn offset; the result is a world yaw, not one relative to
                // the camera.
                Quaternion rot = Quaternion.Euler(0, -90 + angle, 0);

                // The arrow is gone if navigation finished while the request was pending.
                if (spawnedObject != null) spawnedObject.transform.rotation = rot;

                Debug.Log("Form upload");
                StopCoroutine(UPload()); //coroutine只会执行一遍
            }
        }
    }

    /// <summary>
    /// Renders the AR camera off screen at screen size, reads the pixels back, shrinks them to 256
    /// by 256 and returns a Base64 PNG. Targets are reset to null so rendering goes back to the
    /// screen, and each temporary texture is destroyed because this runs on every upload.
    /// </summary>
    string getpic()
    {
        Debug.Log("APPController :" + "getpic");
        RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, -1);
        arcamera.targetTexture = renderTexture;
        arcamera.Render();
        RenderTexture.active = renderTexture;
        Texture2D t = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        Rect rec = new Rect(0, 0, Screen.width, Screen.height);
        t.ReadPixels(rec, 0, 0);
        t.Apply();
        Texture2D newTex = ScaleTexture(t, 256, 256);
        Destroy(t);

        arcamera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(renderTexture);
        byte[] pngBytes = newTex.EncodeToPNG();
        Destroy(newTex);
        return Convert.ToBase64String(pngBytes);
    }

    /// <summary>
    /// Fills the target's level-0 pixels with bilinear samples of the source. Index px gives column
    /// px % targetWidth and row px / targetWidth; at 256 wide, px = 257 samples the source at
    /// (1/256, 1/256).
    /// </summary>
    private Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] rpixels = result.GetPixels(0);
        float incX = (1.0f / targetWidth);
        float incY = (1.0f / targetHeight);
        for (int px = 0; px < rpixels.Length; px++)
        {
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * Mathf.Floor(px / targetWidth));
        }
        result.SetPixels(rpixels, 0);
        result.Apply();
        return result;
    }

    /// <summary>
    /// LitJson fills these by name from the reply: start as [x, y], route as a list of [x, y]
    /// nodes.
    /// </summary>
    [Serializable]
    public class Root
    {
        public List<List<double>> route { get; set; }
        public List<double> start { get; set; }
    }
}
