/*
 * Runs an AR portal whose hidden scene appears and disappears as a point just ahead of the AR
 * camera passes through a slab around the door plane; the slab's size follows this object's scale.
 * Clicking AAU moves it over one second to AAUTargetPos and then starts its animation; a second
 * click moves it back and stops the animation. Entering the door from the front also kills AAU's
 * tweens, snaps it to its origin and clears the animation. Start must run before Update and
 * LateUpdate use the found transforms.
 */
using TriLibCore.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityEngine.Events;
using UnityEngine.Networking;
using DG.Tweening;

public class CustomMade_renyimen_newTower : MonoBehaviour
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
    private bool _isMoveToOut = false;

    private string videoURL = "CustomMade/Renyimen/renyimen";
    private bool animPlaying = false;

    Transform AAU;
    private Animator AAU_anim;
    /// <summary>
    /// Local position AAU moves to before its animation starts. Its resting position is the local
    /// origin.
    /// </summary>
    private Vector3 AAUTargetPos = new Vector3(0.24f, -0.25f, 0f);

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
                // A hit counts only when the reported transform is AAU itself.
                if (AAU.transform == hit.transform)
                {
                    if (animPlaying == false)
                    {
                        // The completion callback checks animPlaying again. A second click or a
                        // door entry during the one-second move leaves the flag false, so the
                        // animation does not start late.
                        AAU.DOLocalMove(AAUTargetPos, 1).OnComplete(() =>
                        {
                            if (animPlaying)
                                AAU_anim.SetBool("isPlaying", true);
                        });
                    }
                    else
                    {
                        AAU.DOLocalMove(Vector3.zero, 1);
                        // The animation stops immediately while the move back to the origin runs
                        // for one second.
                        AAU_anim.SetBool("isPlaying", false);
                    }

                    // Flipped after the tween starts, so the completion callback sees true unless
                    // something clears it within that second.
                    animPlaying = !animPlaying;
                }
            }
        }
    }

    void CrossDoor()
    {
        // The point sits 0.1 ahead of the camera. Its signed forward distance gives the side of
        // the door, and its right-axis offset tells how far it is from the door's center line.
        Vector3 point = _ARCameraTrans.transform.position + _ARCameraTrans.transform.forward * 0.1f;

        //点是否在平面正面
        float flag_Forward = Vector3.Dot(_door.forward, point - _door.position);
        float flag_Right = Vector3.Dot(_door.right, point - _door.position);

        bool isFormward = flag_Forward > 0;
        bool activeByForward = Mathf.Abs(flag_Forward) <= activeDis_Forward;//是否靠近平面
        bool activeByRight = Mathf.Abs(flag_Right) <= activeDis_Right;//点是否不过多偏离平面

        // Example with distances 0.1 and 0.25: forward 0.08 and right 0.2 is inside; forward 0.12
        // is outside whatever the sideways offset.
        if (activeByForward && activeByRight)
        {
            if (_isMoveToOut == false)
            {
                //传送门是否开启，开启后激活场景
                if (isFormward)
                {
                    _activeScene.gameObject.SetActive(true);
                    _isActive_scene = true;

                    //动画位置重置并关闭
                    AAU.DOKill();
                    AAU.transform.localPosition = new Vector3(0 , 0 , 0 );
                    AAU_anim.SetBool("isPlaying", false);
                    animPlaying = false;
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
                    // Leaving toward the front hides the scene. Leaving toward the back shows it
                    // if it is hidden.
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
            // The distances grow with the scale ratio. Start 0.03 and current 0.015 give 0.05 and
            // 0.125.
            activeDis_Forward = scaleCurrent / _scaleOriginal * 0.1f;
            activeDis_Right = scaleCurrent / _scaleOriginal * 0.25f;

            _scaleLast = scaleCurrent;
        }
    }

    public Transform FindChildByName(Transform parentTF, string childName)
    {
        // Returns the first match found searching depth first, or null; parentTF itself is never
        // matched.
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
