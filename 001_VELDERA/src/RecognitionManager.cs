/*
 * Runs the native AR recognition session and places a Root transform from the camera poses it
 * reports. panelEnterExitCheck calls init and then startRecognition when the AR recognition panel
 * opens. When the panel closes it stops recognition, clears placed objects and tips, and sets
 * TORTAVIAInterface.wz to match. UpdateCameraTransform turns a camera pose in point-cloud space,
 * together with a second matrix into Unity space, into Root's position and rotation. Root is
 * created lazily in an inactive state and is switched on by the first pose update.
 */
using UnityEngine;
using DG.Tweening;
using VELDERA;
public class RecognitionManager : common.MonoSingleton<RecognitionManager>
{
    public bool RecognitionSuccess = false;
    public bool arSessionReady = false;

    [HideInInspector]
    public CameraImageAccess CameraImageAccess;
    public VELDERAInterface veldeRaInterface;

    private Transform _root;
    public Transform Root
    {
        get
        {
            // Root starts at the origin with identity rotation and unit scale, and stays inactive
            // until UpdateCameraTransform first runs.
            if (_root == null)
            {
                GameObject go = new GameObject();
                go.name = "Root";
                _root = go.transform;
                _root.position = Vector3.zero;
                _root.rotation = Quaternion.identity;
                _root.localScale = Vector3.one;
                Debug.Log("root位置:" + _root.position);
                _root.gameObject.SetActive(false);
            }
            return _root;
        }
    }

    public override void Init()
    {
        base.Init();
        FindGameobject();
    }

    void Start()
    {
    }

    /// <summary>
    /// 查找Gameobject
    /// </summary>
    void FindGameobject()
    {
        // The lookup runs only while the field is unset, and does nothing when GameManagerRebuild
        // has no ARCamera.
        if (CameraImageAccess==null)
        {
            if (common.MonoSingleton<GameManagerRebuild>.Instance.ARCamera != null)
            {
                CameraImageAccess imageAccess;
                if(common.MonoSingleton<GameManagerRebuild>.Instance.ARCamera.TryGetComponent<CameraImageAccess>(out imageAccess))
                {
                    CameraImageAccess = imageAccess;
                }
                else
                    Debug.LogError("ARCamera上未找到CameraImageAccess脚本,会造成程序错误!!!!!!!!!!!!!!!!!!!!!!!!");

            }
        }
    }

    public void panelEnterExitCheck(PanelSceneType panelSceneType, bool isEnter) 
    {
        // Other panel types are ignored. Both entering and leaving reset RecognitionSuccess and
        // arSessionReady.
        if (panelSceneType == PanelSceneType.ArRecognition)
        {
            RecognitionSuccess = false;
            if (isEnter)
            {
                //开启检测
                arSessionReady = false;
                common.MonoSingleton<TipPanel_Text>.Instance.TipCreate_Text_auto("正在开启识别", TipType_text.Tip_Text_Auto1);
                RspServerMapConfig config = common.MonoSingleton<CacheManager>.Instance.serverMapConfig;
                // init must come before startRecognition so the native side has its address, map
                // id, token and a send rate of 3 when recognition starts.
                init(config.algorithmAddress, common.MonoSingleton<CacheManager>.Instance.mapId, config.algorithmToken, 3);
                startRecognition();
                TORTAVIAInterface.wz = true;
                Debug.Log("ar识别进入");
            }
            else
            {
                //关闭检测
                arSessionReady = false;
                stopRecognition();
                TORTAVIAInterface.wz = false;
                Debug.Log("ar识别登出");
                common.MonoSingleton<ArrangeObjectManager>.Instance.DeleteAllArangeObject(true);
                // The tips keyed "wz" and "Tracking" are taken down when recognition ends.
                common.MonoSingleton<TipPanel_Text>.Instance.TipCollect_Text_manual("wz");
                common.MonoSingleton<TipPanel_Text>.Instance.TipCollect_Text_manual("Tracking");
            }
        }
    }

    /// <summary>
    /// 更新手机位置
    /// </summary>
    /// <param name="matrix"></param>
    /// <param name="oldMat"></param>
    public void UpdateCameraTransform(Matrix4x4 matrix, Matrix4x4 oldMat)
    {
        if (!Root.gameObject.activeInHierarchy)
        {
            Root.gameObject.SetActive(true);
        }

        //摄像机位置转换
        Matrix4x4 inverseMatrix = matrix.inverse;
        Vector3 worldPosition = Utils.Instance.ExtractTranslationFromMatrix(ref matrix);
        Debug.Log("摄像机在点云空间下的位置:" + worldPosition);

        Vector3 camerForword = Vector3.forward;
        Vector3 camerUpward = Vector3.up;

        // The direction from the camera to the point-cloud origin, together with the distance dis,
        // gives where that origin lies relative to the camera.
        Vector3 toOrigin = Vector3.Normalize(Vector3.zero - worldPosition);
        float dis = Vector3.Distance(Vector3.zero,worldPosition);
        // Multiplying by a Vector3 converts it to a Vector4 with w = 0, so only the inverse
        // rotation applies and translation is ignored.
        Vector3 worldForwd = inverseMatrix * toOrigin;
        Vector3 rootForward = inverseMatrix * camerForword;
        Vector3 rootUp = inverseMatrix * camerUpward;

        // Example: worldPosition (0,0,5) with no rotation gives toOrigin (0,0,-1), dis 5, and
        // V_pos (0,0,-5).
        Vector3 V_pos = worldForwd * dis;

        Vector4 worldPostion4 = new Vector4(V_pos.x, V_pos.y, V_pos.z, 1);
        // With w set to 1, oldMat applies its translation as well, so Root lands at the
        // point-cloud origin as seen in Unity space.
        Root.position = (Vector3)(oldMat * worldPostion4);
        Debug.Log("摄像机在换算到unity空间下的位置:"+ worldPostion4 + "______" + Root.localPosition);


        // The camera's forward and up axes, rotated back by the inverse pose, become Root's
        // orientation once mapped through oldMat.
        Root.localRotation = Quaternion.LookRotation(oldMat * rootForward,oldMat*rootUp);
    }

    /// <summary>
    /// ar开启识别
    /// </summary>
    public void startRecognition()
    {
        VELDERAUtils.printLog("VELDERAInterface", "[Unity call startRecognition]");

        Debug.Log("开启游戏到调用startRecognition()经历的时间:" + Time.time);
        NativeInterface.startRecognition();
    }

    /// <summary>
    /// ar关闭识别
    /// </summary>
    public void stopRecognition()
    {
        VELDERAUtils.printLog("VELDERAInterface", "[Unity call stopRecognition]");

        NativeInterface.stopRecognition();
    }

    public void StartRecognitionSuccessEvent(bool success)
    {
    }

    public void init(string url,string mapId,string token,int sendFrameRate)
    {
        VELDERAUtils.printLog("VELDERAInterface", $"[Unity call init]url:{url}mapId:{mapId}sendFrameRate{sendFrameRate}");

        NativeInterface.init(url, mapId, token, sendFrameRate);
    }

    public void PrintMatrix(Matrix4x4 matrix, Matrix4x4 oldMat)
    {
    }

    public void PrintRespResult(ResponseRecognitionBean recResult)
    {
        Debug.Log(recResult.cameraPose);
        Debug.Log(recResult.cameraIntrinsics);
        string str = "";
        // Each element is followed by "--", so elements 1 and 0 log as "1--0--".
        foreach (var p in recResult.rtMatrix)
        {
            str += p + "--";
        }
        Debug.Log(str);
    }
}
