/*
 * Wires the native AR module to the scene. Start builds a TORTAVIAInterface from inspector
 * references, registers it, and routes the layout editor's config event to NativeInterface.init.
 * After a recognition, TORTAVIAInterface calls setValues with the camera-to-root distance, and
 * Update reopens identification when that distance jumps.
 */
using UnityEngine;
using management;
using VELDERA;
using common;

public class MainController : common.MonoSingleton<MainController>
{
    public move moveScript;
    public GameObject originObject;
    public GameObject showGameObject;
    public LayoutInterface layoutInterface;
    public VELDERAInterface veldeRaInterface;
    protected static MainController m_Instance;
    private Transform Root;

    private void Start()
    {
        TORTAVIAInterface callback = new TORTAVIAInterface();
        callback.layoutInterface = layoutInterface;
        callback.moveScript = moveScript;
        callback.originObject = originObject;
        callback.showGameObject = showGameObject;
        veldeRaInterface.setCallback(callback);
        if (layoutInterface != null) layoutInterface.OnGetDistinguishConfig += OnGetDistinguishConfig;
    }

    private float distance = 0;

    public void setValues(float dis, Transform root)
    {
        distance = dis;
        Root = root;
    }

    public void OnGetDistinguishConfig(string url, string mapId, string token)
    {
        Debug.Log("getD map url =" + url);
        NativeInterface.init(url, mapId, token, 3);
    }
    private static float deltaDis = 1;
    private void Update()
    {
        if (Root != null)
        {
            var afterDis = (Camera.main.transform.position - Root.position).magnitude;
            // The stored distance follows any change under 1 unit, so only a jump of at least 1
            // between frames sets the flags, for example 2.0 to 3.2. The distance is then left as
            // it was, so the flags are set again every frame until the camera comes back within 1
            // unit.
            if (Mathf.Abs(afterDis - distance) >= deltaDis)
            {
                TORTAVIAInterface.relo = 0;
                TORTAVIAInterface.openIdentify = true;
            }
            else
            {
                distance = afterDis;
            }
        }
    }
}
