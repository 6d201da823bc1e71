/*
 * Drives an AR portal. Each LateUpdate it tests a point just ahead of the AR camera against a slab
 * around the door plane, and shows or hides a hidden scene as that point enters and leaves the
 * slab. The slab grows and shrinks with this object's scale. Start must run first, because it
 * looks up the camera, the door, the scene, the video child and the clickable AAU child. Each
 * Update, a click that lands on AAU and not on UI flips the isPlaying flag on AAU's Animator.
 */
using TriLibCore.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityEngine.Events;
using UnityEngine.Networking;

public class CustomMade_renyimen : MonoBehaviour
{
    private Transform _ARCameraTrans;
    private Transform _door;
    private Transform _activeScene;
    VideoPlayer _ActiveScene_tu02_videoPlayer;

    private float activeDis_Forward = 0.1f;
    private float activeDis_Right = 0.25f;
    private float _scaleOriginal = 0.03f;
    private float _scaleLast = 0.03f;
    private bool _isActive_scene = false;
    /// <summary>
    /// True while the camera point is inside the slab. It is set on entry and cleared on exit, so
    /// each crossing acts only once.
    /// </summary>
    private bool _isMoveToOut = false;

    private string videoURL = "CustomMade/Renyimen/renyimen";
    private bool animPlaying = false;

    Transform AAU;
    private Animator AAU_anim;

    // Start is called before the first frame update
    void Start()
    {
        //缩放动态调整传送范围
        _scaleOriginal = transform.localScale.x;

        _ARCameraTrans = GameObject.Find("AR Camera").transform;

        Transform checkDoor = FindChildByName(transform, "chuansongmen");
        if(checkDoor != null) _door = FindChildByName(transform, "chuansongmen");
        Transform checkActiveScene = FindChildByName(transform, "ActiveScene");
        if (checkActiveScene != null) _activeScene = FindChildByName(transform, "ActiveScene");

        // The scene stays hidden until the camera point first enters the slab from the door's
        // front side.
        if (_activeScene != null) _activeScene.gameObject.SetActive(false);

        Transform tu02 = FindChildByName(transform, "tu02");
        if (tu02 != null && tu02.TryGetComponent<VideoPlayer>(out _ActiveScene_tu02_videoPlayer))
        {
            _ActiveScene_tu02_videoPlayer.clip = Resources.Load< VideoClip>(videoURL);
        }


        AAU = FindChildByName(transform, "AAU");
        AAU_anim = AAU.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        AnimPlay();
        
    }

    private void LateUpdate()
    {
        ChangeDisByScale();

        CrossDoor();
    }

    void AnimPlay()
    {
        bool overUGUI = false;
        if (Input.touchCount > 0)
        {
            overUGUI = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
        }


        if (Input.GetMouseButtonDown(0) && !overUGUI)
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
            {
                // A hit counts only when the reported transform is AAU itself; a hit reported on
                // any other transform, such as a child, is ignored.
                if (AAU.transform == hit.transform)
                {
                    if (animPlaying == false)
                        AAU_anim.SetBool("isPlaying", true);
                    else
                        AAU_anim.SetBool("isPlaying", false);

                    animPlaying = !animPlaying;
                }
            }
        }
    }

    void CrossDoor()
    {
        // The test point lies 0.1 units ahead of the camera. flag_Forward is its signed distance
        // from the door plane along the door's forward axis; flag_Right is its sideways offset
        // along the door's right axis.
        Vector3 point = _ARCameraTrans.transform.position + _ARCameraTrans.transform.forward * 0.1f;

        //点是否在平面正面
        float flag_Forward = Vector3.Dot(_door.forward, point - _door.position);
        float flag_Right = Vector3.Dot(_door.right, point - _door.position);

        bool isFormward = flag_Forward > 0;
        bool activeByForward = Mathf.Abs(flag_Forward) <= activeDis_Forward;//是否靠近平面
        bool activeByRight = Mathf.Abs(flag_Right) <= activeDis_Right;//点是否不过多偏离平面

        // With distances of 0.1 and 0.25, a point 0.05 in front and 0.1 to the side is inside. A
        // point 0.05 in front and 0.3 to the side is outside.
        if (activeByForward && activeByRight)
        {
            if (_isMoveToOut == false)
            {
                //传送门是否开启，开启后激活场景
                if (isFormward)
                {
                    _activeScene.gameObject.SetActive(true);
                    _isActive_scene = true;
                }
                // Entering from behind sets only this flag, so the scene does not change until the
                // point leaves.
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
                    // Leaving toward the front hides the scene. Leaving toward the back shows it
                    // if hidden, so stepping through from the front keeps it visible.
                    _activeScene.gameObject.SetActive(false);
                    _isActive_scene = false;
                }
                else
                {
                    if (_isActive_scene == false)
                    {
                        _activeScene.gameObject.SetActive(true);
                        _isActive_scene = true;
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
        if (_scaleLast != scaleCurrent)//监听缩放，动态调整传送门范围
        {
            // Both distances scale by current over start scale. A start of 0.03 and a current of
            // 0.06 give 0.2 and 0.5.
            activeDis_Forward = scaleCurrent / _scaleOriginal * 0.1f;
            activeDis_Right = scaleCurrent / _scaleOriginal * 0.25f;

            _scaleLast = scaleCurrent;
        }
    }

    public Transform FindChildByName(Transform parentTF, string childName)
    {
        // Direct children are checked first, then each child's subtree is searched depth first in
        // child order. Returns the first match or null, and never matches parentTF itself.
        Transform resultTF = parentTF.Find(childName);
        if (resultTF != null) return resultTF;
        else
        {
            for (int i = 0; i < parentTF.childCount; i++)
            {
                resultTF = FindChildByName(parentTF.GetChild(i), childName);
                if (resultTF != null)
                    return resultTF;
            }
            return null;
        }
    }
}
