/*
 * Opens and closes an AR portal scene as a point just ahead of the AR camera crosses a slab around
 * the door plane. It also starts and stops video through ControPlay.Instance whenever the scene is
 * shown or hidden. The slab size tracks this object's scale. Start must run before LateUpdate,
 * since LateUpdate reads the camera and door transforms found there.
 */
using TriLibCore.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EVROBEX_GameManager : MonoBehaviour
{
    private Transform _ARCameraTrans;
    private Transform _door;
    private Transform _activeScene;

    private float _scaleOriginal = 0.03f;
    private float _scaleLast = 0.03f;

    /// <summary>
    /// These fields are public, but ChangeDisByScale overwrites them whenever the scale moves more
    /// than 0.005 from the last value used.
    /// </summary>
    public float activeDis_Forward = 0.1f;
    public float activeDis_Right = 0.25f;

    private bool _isActive_scene = false;
    private bool _isMoveToOut = false;


    // Start is called before the first frame update
    void Start()
    {
        //获取物体初始缩放值
        _scaleOriginal = transform.localScale.x;

        _ARCameraTrans = GameObject.Find("AR Camera").transform;

        Transform checkDoor = FindChildByName(transform, "chuansongmen");
        if (checkDoor != null) _door =  FindChildByName(transform, "chuansongmen");
        Transform checkActiveScene = FindChildByName(transform, "ActiveScene");
        if (checkActiveScene != null) _activeScene = FindChildByName(transform, "ActiveScene");

        if (_activeScene != null) _activeScene.gameObject.SetActive(false);
    }


    // Update is called once per frame
    void LateUpdate()
    {
        ChangeDisByScale();

        // A point 0.1 ahead of the camera is measured against the door plane, forward for side and
        // right for sideways offset.
        Vector3 point  = _ARCameraTrans.transform.position + _ARCameraTrans.transform.forward * 0.1f;

        //点是否在平面正面
        float flag_Forward = Vector3.Dot(_door.forward, point-_door.position);
        float flag_Right = Vector3.Dot(_door.right, point - _door.position);

        bool isFormward = flag_Forward > 0;
        bool activeByForward = Mathf.Abs(flag_Forward) <= activeDis_Forward;//是否靠近平面
        bool activeByRight = Mathf.Abs(flag_Right) <= activeDis_Right;//点是否不过多偏离平面

        if (activeByForward && activeByRight)
        {
            if (_isMoveToOut == false)
            {
                //传送门是否开启，开启后激活场景
                if (isFormward )
                {
                    _activeScene.gameObject.SetActive(true);
                    _isActive_scene = true;

                    // LoadVideo is called on every activation path, and StopPlay only where the
                    // scene is hidden.
                    ControPlay.Instance.LoadVideo();
                }
                _isMoveToOut = true;
            }
        }
        else
        {
            if (_isMoveToOut == true)
            {
                //传送门是否开启，开启后激活场景
                if (isFormward)
                {
                    _activeScene.gameObject.SetActive(false);
                    _isActive_scene = false;

                    ControPlay.Instance.StopPlay();
                }
                else
                {
                    // This guard keeps LoadVideo from running again when the scene is already
                    // shown.
                    if (_isActive_scene == false)
                    {
                        _activeScene.gameObject.SetActive(true);
                        _isActive_scene = true;

                        ControPlay.Instance.LoadVideo();
                    }
                }
                //穿过平面
                _isMoveToOut = false;
            }
        }
    }

    void ChangeDisByScale()
    {
        float scaleCurrent = transform.localScale.x;
        // The check ignores small changes. From a last value of 0.03, a current scale of 0.034
        // changes nothing, while 0.036 sets 0.12 and 0.3 against a start of 0.03.
        if (Mathf.Abs(_scaleLast - scaleCurrent) > 0.005f)//监听缩放，动态调整传送门范围
        {
            activeDis_Forward = scaleCurrent / _scaleOriginal * 0.1f;
            activeDis_Right = scaleCurrent / _scaleOriginal * 0.25f;
            _scaleLast = scaleCurrent;
        }
    }
    public  Transform FindChildByName(Transform parentTF, string childName)
    {
        // Direct children are checked first, then each subtree depth first. Returns null when
        // nothing matches.
        Transform resultTF = parentTF.Find(childName);
        if (resultTF != null) return resultTF;
        else
        {
            for (int i = 0; i < parentTF.childCount; i++)
            {
                resultTF =  FindChildByName(parentTF.GetChild(i), childName);
                if (resultTF != null)
                    return resultTF;
            }
            return null;
        }
    }
}
