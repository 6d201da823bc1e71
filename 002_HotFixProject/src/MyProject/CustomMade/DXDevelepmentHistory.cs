/*
 * Runs a walk-in AR exhibit with selectable sub-scenes and clickable items. Start finds the
 * children by name and hides the scenes and reveal objects. Each Update handles a click, then the
 * door crossing, then threshold scaling. A click on a selector collider shows the scene at the
 * same index and resets the item state. A click on a named item plays its animation, sound and
 * particles, and the telegraph reveals more objects as the click count rises. CrossDoor shows or
 * hides the indoor scene as the camera passes the door zone, using the `_isMoveToOut` latch so
 * each entry and exit acts once.
 */
using System;
using System.Linq;
using UnityEngine;

namespace HotFix_Project.MyProject.CustomMade
{
    internal class DXDevelepmentHistory : HotFixMono
    {
        public float triggerDis = 0.25f;
        private float activeDis_Forward = 0.1f;   // 计算是否进入场景的距离
        /// <summary>
        /// Half-width of the door zone along the door's right axis at the starting scale.
        /// </summary>
        private float activeDis_Right = 1;
        private bool _isActive_scene = false;//记录是否是激活场景状态,不能每帧修改场景，会使场景重新去加载场景物品
        /// <summary>
        /// True while the camera's look point is inside the door zone. It marks entry and exit so
        /// each acts once.
        /// </summary>
        private bool _isMoveToOut = false;

        private Collider[] sceneSelectCollider;// 场景选择器上的碰撞器
        /// <summary>
        /// Parallel to sceneSelectCollider: entry i is the first ParticleSystem under collider i,
        /// or null.
        /// </summary>
        private ParticleSystem[] sceneSelectParticle;
        /// <summary>
        /// scenes[i] is shown when selector collider i is clicked, so the two child orders must
        /// line up.
        /// </summary>
        private GameObject[] scenes;//保存选择场景
        /// <summary>
        /// Telegraph clicks since the last scene change. Values 1, 2 and 3 each reveal one more
        /// object.
        /// </summary>
        private int currentValueDianbao = 0;


        private Animator anim_gu;
        private Animator anim_TheGreatWall;
        private AudioSource AudioSource_gu;

        private Animator banbudiantai;
        private Animator dianbaoji;

        private ParticleSystem particle_dianbaoji;
        private ParticleSystem receive_zong;
        private GameObject bainiandianxin;
        private GameObject hongsechuancheng;
        private AudioSource audio_dianbaoji;
        private GameObject particle_banbudiantai;

        private Camera ARCamera;
        private Transform _door;//室内门
        private Transform _activeScene;//室内场景
        /// <summary>
        /// The x scale at Start, used as the base of the threshold ratio.
        /// </summary>
        private float firstScale;
        /// <summary>
        /// Unscaled copies of the thresholds, so rescaling never compounds on an already scaled
        /// value.
        /// </summary>
        private float _activeDis_Forward;
        private float _activeDis_Right;

        // Start is called before the first frame update
        void Start()
        {
            Debug.Log("start开始");
            FindTrans();
            firstScale = this.transform.localScale.x;
            _activeDis_Forward = activeDis_Forward;
            _activeDis_Right = activeDis_Right;
            Debug.Log("start结束");
        }

        // Update is called once per frame
        void Update()
        {
            RayCast();
            CrossDoor();
            ChangeDisByScale();

        }

        private void FindTrans()
        {
            Debug.Log("FindTrans开始");
            ARCamera = Camera.main;
            _door = TransformHelper.FindChildByName(this.transform, "Door");
            _activeScene = TransformHelper.FindChildByName(this.transform, "ActiveScene");
            // The indoor scene starts hidden until the camera passes the door.
            _activeScene.gameObject.SetActive(false);
            Transform clickScene = TransformHelper.FindChildByName(this.transform, "ClickScene");
            if (clickScene != null)
            {
                Debug.Log("碰撞器数量");
                // Includes a collider on ClickScene itself. The array order fixes which scene each
                // collider selects.
                sceneSelectCollider = clickScene.GetComponentsInChildren<Collider>();//场景选择器盘面上的碰撞器，记录
                Debug.Log("碰撞器数量" + sceneSelectCollider.Length);
                sceneSelectParticle = new ParticleSystem[sceneSelectCollider.Length];

                for (int i = 0; i < sceneSelectCollider.Length; i++)
                {
                    // Null when that collider has no ParticleSystem under it. SelectScene checks
                    // for this.
                    sceneSelectParticle[i] = sceneSelectCollider[i].GetComponentInChildren<ParticleSystem>();
                }

            }

            Transform _scenes = TransformHelper.FindChildByName(this.transform, "Scenes");
            if (_scenes != null)
            {
                scenes = TransformHelper.FindChilds(_scenes);
                Debug.Log("场景数量" + scenes.Length);
                // Every scene starts hidden, so one appears only after its selector is clicked.
                foreach (var gameObject in scenes)
                {
                    gameObject.SetActive(false);
                }
            }
            anim_gu = TransformHelper.FindChildByName(this.transform, "gu_anim").GetComponent<Animator>();
            AudioSource_gu = anim_gu.GetComponent<AudioSource>();

            anim_TheGreatWall = TransformHelper.FindChildByName(this.transform, "长城anim").GetComponent<Animator>();
            // The wall object is hidden until the drum is clicked, and hidden again on each scene
            // change.
            anim_TheGreatWall.gameObject.SetActive(false);

            banbudiantai = TransformHelper.FindChildByName(this.transform, "半部电台").GetComponent<Animator>();
            receive_zong = TransformHelper.FindChildByName(banbudiantai.transform, "receive_zong").GetComponent<ParticleSystem>();

            particle_banbudiantai = TransformHelper.FindChildByName(banbudiantai.transform, "particle_半步电台").gameObject;
            particle_banbudiantai.SetActive(false);

            dianbaoji = TransformHelper.FindChildByName(this.transform, "电报机").GetComponent<Animator>();
            particle_dianbaoji = TransformHelper.FindChildByName(dianbaoji.transform, "particle_dianbaoji").GetComponent<ParticleSystem>();
            bainiandianxin = TransformHelper.FindChildByName(dianbaoji.transform, "百年电信").gameObject;
            hongsechuancheng = TransformHelper.FindChildByName(dianbaoji.transform, "红色传承").gameObject;
            // Both objects are hidden until the telegraph reaches one and two clicks.
            bainiandianxin.SetActive(false);
            hongsechuancheng.SetActive(false);
            // May be null. SelectScene checks it before playing.
            audio_dianbaoji = dianbaoji.transform.GetComponent<AudioSource>();

            Debug.Log("FindTrans结束");
        }
        private void RayCast()
        {
            // Clicks over UI are ignored. The ray reaches 100 units.
            if (Input.GetMouseButtonDown(0) && !IsClickUI())
            {
                Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(r, out RaycastHit hit, 100))
                {
                    Debug.Log("点击名 :" + (hit.collider.name));
                    SelectScene(hit);
                }
            }
        }
        private void SelectScene(RaycastHit hit)
        {
            // 选择场景
            if (sceneSelectCollider.ToList<Collider>().Contains(hit.collider))
            {
                int index = sceneSelectCollider.ToList<Collider>().IndexOf(hit.collider);
                Debug.Log("点击的索引值" + index);
                // Indexes past the end of scenes are ignored. Clicking the scene already shown
                // does nothing, so its particles and the reset don't replay.
                if (index < scenes.Length && !scenes[index].activeSelf)
                {
                    for (int i = 0; i < scenes.Length; i++)
                    {
                        // Exactly one scene stays active, the selected one.
                        scenes[i].SetActive(i == index);
                    }
                    if (sceneSelectParticle[index] != null)
                    {
                        // Simulate(0) rewinds the effect so Play restarts it from the beginning.
                        sceneSelectParticle[index].Simulate(0);
                        sceneSelectParticle[index].Play();
                    }
                    ChangeSceneInit();
                }
            }
            //选择物品
            else
            {
                // Items are matched by the collider object's name. Any other name does nothing.
                switch (hit.collider.name)
                {
                    case "gu_anim":
                        anim_gu.Play("Play");
                        AudioSource_gu.Play();
                        anim_TheGreatWall.gameObject.SetActive(true);
                        break;
                    case "电报机":
                        dianbaoji.SetTrigger("Play");
                        // From the fourth click on, the switch below matches nothing, and only the
                        // trigger, sound and particles repeat.
                        currentValueDianbao++;
                        // A sound that is still playing is not restarted.
                        if (audio_dianbaoji != null && !audio_dianbaoji.isPlaying) audio_dianbaoji.Play();
                        switch (currentValueDianbao)
                        {
                            case 1:
                                bainiandianxin.SetActive(true);
                                break;
                            case 2:
                                hongsechuancheng.SetActive(true);
                                break;
                            case 3:
                                particle_banbudiantai.SetActive(true);
                                break;
                        }
                        // Both particle systems restart on every telegraph click.
                        particle_dianbaoji.Simulate(0);
                        particle_dianbaoji.Play();
                        receive_zong.Simulate(0);
                        receive_zong.Play();
                        break;

                }
            }
        }

        private void ChangeSceneInit()
        {
            anim_TheGreatWall.gameObject.SetActive(false);
            bainiandianxin.SetActive(false);
            hongsechuancheng.SetActive(false);
            // The next telegraph click counts as the first again.
            currentValueDianbao = 0;
        }

        /// <summary>
        /// 监视相机是否通过门平面
        /// </summary>
        private void CrossDoor()
        {
            //镜头方位
            Vector3 lookPoint = ARCamera.transform.position + ARCamera.transform.forward * 0.1f;
            //单位法向量*距离，得到向量坐标。
            float distanceFromPlaneF = Vector3.Dot(_door.forward, lookPoint - (_door.position));
            // The look point sits 0.1 units in front of the camera. F and R are its signed offsets
            // from the door centre along the door's forward and right axes.
            float distanceFromPlaneR = Vector3.Dot(_door.right, lookPoint - _door.position);
            //获取镜头在门正方形所在平面的左右方向,Forward大于0则点在正面
            bool isForward = distanceFromPlaneF > 0;
            //点到面的垂直距离
            bool cameraInforward = Mathf.Abs(distanceFromPlaneF) <= activeDis_Forward;
            // For example, with the door facing +z and the look point at (0.5, 0, -0.05), F is
            // -0.05 ≤ 0.1 and R is 0.5 ≤ 1, so the point is inside on the back side.
            bool cameraInRight = Mathf.Abs(distanceFromPlaneR) <= activeDis_Right;

            if (cameraInforward && cameraInRight)
            {
                // Acts only on the first frame inside the zone.
                if (!_isMoveToOut)
                {
                    // Entering on the front side shows the indoor scene, and entering on the back
                    // side hides it. In the example above, it is hidden.
                    if (isForward)//判断门向哪个方向
                    {
                        //向里
                        _activeScene.gameObject.SetActive(true);
                        _isActive_scene = true;

                    }
                    else
                    {
                        _activeScene.gameObject.SetActive(false);
                        _isActive_scene = false;
                    }
                    _isMoveToOut = true;
                }

            }
            else
            {
                // Acts only on the first frame after leaving the zone.
                if (_isMoveToOut)
                {
                    // Leaving on the front side hides the scene. Leaving on the back side shows
                    // it, unless it is already shown.
                    if (isForward)
                    {
                        _activeScene.gameObject.SetActive(false);
                        _isActive_scene = false;
                    }
                    else
                    {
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
        /// <summary>
        /// True when the default pointer is over a UI element of the current EventSystem.
        /// </summary>
        bool IsClickUI()
        {
            return UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();
        }
        //随缩放改变距离
        private void ChangeDisByScale()
        {
            float scale_Now = this.transform.localScale.x;
            // Exact comparison with the Start scale. At that scale the thresholds are left as they
            // are.
            if (firstScale == scale_Now) return;
            else
            {
                // For example, base 0.1 and 1 with firstScale 2 and current scale 3 give 0.15 and
                // 1.5.
                activeDis_Forward = this._activeDis_Forward * scale_Now / firstScale;
                activeDis_Right = this._activeDis_Right * scale_Now / firstScale;
            }
        }
    }

}
