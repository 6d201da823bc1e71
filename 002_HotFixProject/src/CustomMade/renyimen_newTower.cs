/*
 * Turns a portal model into a walk-in doorway for an AR camera, with a tappable AAU child that
 * slides and animates. Start looks up the door, the hidden indoor scene, the video player on tu02
 * and AAU by child name, and must run before Update, since every per-frame step reads these
 * fields. Each Update first toggles AAU on a tap, then rescales the door zone to the model's
 * current scale, then tests the camera against that zone. The `_isMoveToOut` latch makes entering
 * and leaving the zone act once each. CrossDoor also resets `animPlaying`, the flag AnimPlay
 * toggles, so the two paths share AAU state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Video;

namespace HotFix_Project.CustomMade
{
    class renyimen_newTower : HotFixMono
    {
        //进入门时激活场景的距离
        private float activeDis_Forward = 0.1f;
        /// <summary>
        /// Half-width of the door zone along the door's right axis. It is 0.25 at the starting
        /// scale.
        /// </summary>
        private float activeDis_Right = 0.25f;
        /// <summary>
        /// Overwritten in Start with the starting x scale, which becomes the base of the threshold
        /// ratio.
        /// </summary>
        private float _scaleOriginal = 0.03f;
        /// <summary>
        /// Only Start changes `_scaleOriginal`, so this 0.03 can differ from the real scale. In
        /// that case the first ChangeDisByScale recomputes with ratio 1 and keeps 0.1 and 0.25.
        /// </summary>
        private float _scaleLast = 0.03f;      // 上次的缩放值
        private Transform _ARCameraTrans;
        private Transform _door;//室内门
        private Transform _activeScene;//室内场景
        private Transform AAU;
        Animator AAU_anim;
        /// <summary>
        /// Local position AAU slides to while playing. Vector3.zero is its resting spot.
        /// </summary>
        Vector3 AAUTargetPos = new Vector3(0.24f, -0.25f, 0);//AAU的目标位置
        /// <summary>
        /// Set when the indoor scene was shown, so leaving by the back side turns it on only if it
        /// is off.
        /// </summary>
        private bool _isActive_scene = false;//记录是否是激活场景状态
                                             //室内外门的位置信息
        private bool _isMoveToOut = false;
        private VideoPlayer tu02;
        private string videoURL = "CustomMade/Renyimen/renyimen";
        /// <summary>
        /// Whether AAU is in its played position. Each hit on AAU flips it, and entering through
        /// the front clears it.
        /// </summary>
        private bool animPlaying = false;

        public override void Start()
        {
            // Only the x component serves as the scale reference, here and in ChangeDisByScale.
            _scaleOriginal = gameObject.transform.localScale.x;
            _ARCameraTrans = GameObject.Find("AR Camera").transform;
            Transform _doorTrans = TransformHelper.FindChildByName(gameObject.transform, "chuansongmen");
            if (_doorTrans != null)
            {
                _door = TransformHelper.FindChildByName(transform, "chuansongmen");
            }
            Transform _activeSceneTrans = TransformHelper.FindChildByName(transform, "ActiveScene");
            if (_activeSceneTrans != null)
            {
                _activeScene = TransformHelper.FindChildByName(transform, "ActiveScene");
            }
            // The indoor scene stays hidden until the camera enters the door zone from its front
            // side.
            if (_activeScene != null)
            {
                _activeScene.gameObject.SetActive(false);
            }

            Transform tu02Trans = TransformHelper.FindChildByName(transform, "tu02");
            if (tu02Trans != null)
            {
                if (tu02Trans.TryGetComponent<VideoPlayer>(out var videoPlayer))
                {
                    tu02 = videoPlayer;
                    // The clip is loaded from Resources and assigned, but not started here.
                    tu02.clip = Resources.Load<VideoClip>(videoURL);

                }
            }
            ///AAU控制
            AAU = TransformHelper.FindChildByName(transform, "AAU");
            // This Animator is driven only through its "isPlaying" bool, by AnimPlay and
            // CrossDoor.
            AAU_anim = AAU.GetComponent<Animator>();

            // Sets audio track 0 of the video player to half volume. It uses the tu02 found above.
            tu02.SetDirectAudioVolume(0, 0.5f);
        }

        public override void Update()
        {
            // The order matters: thresholds are updated before CrossDoor reads them in the same
            // frame.
            AnimPlay();
            ChangeDisByScale();
            CrossDoor();
        }
        public void LateUpdate()
        {
        }
        private void AnimPlay()
        {
            // A press over a UI element is ignored, so UI clicks don't toggle AAU.
            bool isOverUI = EventSystem.current.IsPointerOverGameObject();

            if (Input.GetMouseButtonDown(0) && !isOverUI)
            {
                Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(r, out RaycastHit hit))
                {
                    // The tap counts only when the ray's hit transform is AAU itself, not a child
                    // with its own collider.
                    if (AAU.transform == hit.transform)
                    {
                        // The first hit slides AAU to AAUTargetPos over 1 second and starts the
                        // animation. The next hit slides it back and stops the animation.
                        if (!animPlaying)
                        {
                            Debug.Log("此传送门脚本为热更工程脚本");
                            AAU.DOLocalMove(AAUTargetPos, 1f);
                            AAU_anim.SetBool("isPlaying", true);
                        }
                        else
                        {
                            AAU.DOLocalMove(Vector3.zero, 1);
                            AAU_anim.SetBool("isPlaying", false);
                        }
                        // The flag is flipped after the branch is chosen, so alternate hits
                        // reverse each other.
                        animPlaying = !animPlaying;

                    }
                }
            }
        }
        private void CrossDoor()
        {
            //镜头方位
            Vector3 lookPoint = _ARCameraTrans.transform.position + _ARCameraTrans.transform.forward * 0.1f;
            //单位法向量*距离，得到向量坐标。
            float distanceFromPlaneF = Vector3.Dot(_door.forward, lookPoint - (_door.position));
            // Signed lateral offset of the look point from the door centre. For example, with the
            // door at the origin facing +z and the look point at (0.1, 0, 0.05), F is 0.05 and R
            // is 0.1.
            float distanceFromPlaneR = Vector3.Dot(_door.right, lookPoint - _door.position);
            //获取镜头在门正方形所在平面的左右方向,Forward大于0则点在正面
            bool isForward = distanceFromPlaneF > 0;
            //点到面的垂直距离
            bool cameraInforward = Mathf.Abs(distanceFromPlaneF) <= activeDis_Forward;
            // The zone is a slab 2×activeDis_Forward thick and 2×activeDis_Right wide, with no
            // limit on height. In the example, 0.05 ≤ 0.1 and 0.1 ≤ 0.25, so the point is inside.
            bool cameraInRight = Mathf.Abs(distanceFromPlaneR) <= activeDis_Right;

            if (cameraInforward && cameraInRight)
            {
                // Acts only on the first frame inside the zone.
                if (!_isMoveToOut)
                {
                    // Entering on the front side shows the indoor scene. Entering on the back side
                    // changes nothing but the latch.
                    if (isForward)//判断门向哪个方向
                    {
                        //向里
                        _activeScene.gameObject.SetActive(true);
                        _isActive_scene = true;
                        // Crossing inward stops a running slide, snaps AAU home and stops its
                        // animation, keeping animPlaying consistent with the next tap.
                        AAU.DOKill();
                        AAU.transform.localPosition = new Vector3(0, 0, 0);
                        AAU_anim.SetBool("isPlaying", false);
                        animPlaying = false;
                    }
                    _isMoveToOut = true;
                }
            }
            else
            {
                // Acts only on the first frame after leaving the zone.
                if (_isMoveToOut)
                {
                    // Leaving on the front side hides the scene. Leaving on the back side turns it
                    // on if it is off.
                    if (isForward)
                    {
                        _activeScene.gameObject.SetActive(false);
                        _isActive_scene = false;
                    }
                    else
                    {
                        // This skips a repeat SetActive(true) when the scene is already visible.
                        if (!_isActive_scene)
                        {
                            _activeScene.gameObject.SetActive(true);
                            _isActive_scene = true;
                        }
                    }
                    _isMoveToOut = false;
                }
            }
        }
        //随缩放改变距离
        private void ChangeDisByScale()
        {
            // Exact float comparison, so any scale change triggers a recompute.
            if (transform.localScale.x == _scaleLast) return;
            else
            {
                // The base values 0.1 and 0.25 scale with the ratio. For example, original 0.03
                // and current 0.06 give ratio 2, so 0.2 and 0.5.
                activeDis_Forward = transform.localScale.x / _scaleOriginal * 0.1f;
                activeDis_Right = transform.localScale.x / _scaleOriginal * 0.25f;
                _scaleLast = transform.localScale.x;
            }

        }
    }
}
