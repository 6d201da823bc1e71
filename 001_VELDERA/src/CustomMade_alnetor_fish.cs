using System.Collections.Generic;
using System.Linq;//使用list则需导入该命名空间
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
/// <summary>
/// The fish rides on the AR camera. Tapping a speech-bubble button plays the clip at that button's
/// index while the talk animation runs.
/// </summary>
public class CustomMade_alnetor_fish : MonoBehaviour
{

    public Transform root;
    public Transform ArCamera;
    public AudioSource audioplayer;
    public Animator fish;//动画播放脚本
    public Animator bubble;//对话气泡
    public List<Collider> btn_Colliders;//对话按钮组
    public List<AudioClip> audioClips;//音频序列
    public Transform fishBone;//可交互骨骼
    public Collider fishCollider;//可交互骨骼上关联碰撞体
    public bool isTalk = false;//是否正在说话
    public bool isIdle = false;//是否开启待机动画
    // Start is called before the first frame update
    void Start()
    {
        root = transform.parent;
        // Falls back to the object named "AR Camera" when no camera is tagged main.
        ArCamera = Camera.main != null ? Camera.main.transform : null;
        if(ArCamera==null)
        {
            //多某些设备对于 非主Camera标记对象，需要特殊处理
            ArCamera = GameObject.Find("AR Camera").transform;
        }
        // Reparented with zero local offset, rotation and unit scale so the root follows the view.
        root.SetParent(ArCamera);
        if (ArCamera != null)      //分离处理可能导致对象不可视
        {
            root.transform.localPosition = Vector3.zero;
            root.transform.localEulerAngles = Vector3.zero;
            root.transform.localScale = Vector3.one;
        }
        audioplayer = transform.GetComponent<AudioSource>();
        fish = transform.GetComponent<Animator>();
        bubble = FindChildByName(transform.parent.transform, "bubble").GetComponent<Animator>();
        // Collider order decides the clip: button i plays audioClips[i].
        btn_Colliders = bubble.GetComponentsInChildren<Collider>().ToList();
        fishBone = FindChildByName(transform,"Bone027");
        fishCollider = fishBone.GetComponent<Collider>();
        LoadAllAudio();
        bubble.gameObject.SetActive(false);
        fish.SetBool("moveLeft", false);
    }

    // Update is called once per frame
    void Update()
    {
        isTalk = fish.GetBool("Talk");
        EventSystem_Check();
        // Once the clip ends, Talk is cleared. For the "晋祠三绝" clip, moveLeft is also undone.
        if (!audioplayer.isPlaying && isTalk)
        {
            fish.SetBool("Talk", false);
            if (audioplayer.clip.name.Contains("晋祠三绝"))
            {
                fish.SetBool("moveLeft", false);
            }
        }
    }

    /// <summary>
    /// 用于测试，window平台点击测试
    /// </summary>
    void Btn_Click()
    {
        Ray ray = ArCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 10f))
        {
            
            if (hit.collider == fishCollider)
            {
             
                // Tapping the fish only stops the audio. Update then clears Talk on the next
                // frame.
                audioplayer.Stop();
                print("停止播放");
            }
            if (!btn_Colliders.Contains(hit.collider)) return;
            int index = btn_Colliders.IndexOf(hit.collider);
            // A button without a matching clip is ignored.
            if (audioClips.Count <= index)
            {
                print("声音文件与索引值不符!!!");
                return;
            }
            else
            {
                audioplayer.clip = audioClips[index];
                audioplayer.Play();
                isIdle = false;
                fish.SetBool("Talk", true);
                bubble.gameObject.SetActive(false);

                // This checks the collider name while Update checks the clip name, so both must
                // contain "晋祠三绝" for the move to be reversed.
                if (hit.collider.name == "晋祠三绝")
                {
                    fish.SetBool("moveLeft", true);
                }
  
            }

        }
    }
    void EventSystem_Check()
    {
        bool isOverUI = false;
        if (Input.touchCount > 0)
        {
            // Only the first touch is tested. A touch over UI suppresses the world click.
            isOverUI = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
        }
        if (Input.GetMouseButtonDown(0) && !isOverUI)
        {
            Btn_Click();
        }
    }

    /// <summary>
    /// Shows the bubble at fishBone once. isIdle blocks repeats until a talk or MoveRightStart
    /// clears it.
    /// </summary>
    public void Idle_right()
    {
        if (!isIdle && !isTalk)
        {
            bubble.gameObject.SetActive(true);
            bubble.transform.position = fishBone.transform.position;
            isIdle = true;
        }
    }
    public void Idle_left()
    {
        // Also stays hidden while the current clip is "晋祠三绝".
        if (!isIdle && !isTalk && !audioplayer.clip.name.Contains("晋祠三绝"))
        {
            bubble.gameObject.SetActive(true);
            bubble.transform.position = fishBone.transform.position;
            isIdle = true;
        }
    }
    public void MoveRightStart()
    {
        bubble.gameObject.SetActive(false);
        isIdle = false;
    }

    private void LoadAllAudio()
    {
        print("不从本地获取音频");
    }
    //parenttf：父物体；childName：你要找的子物体
    //直接获取指定名称子物体
    public Transform FindChildByName(Transform parentTF, string childName)
    {
        Transform childObj = parentTF.Find(childName);
        if (childObj != null) return childObj;
        for (int i = 0; i < parentTF.childCount; i++)
        {
            childObj = FindChildByName(parentTF.GetChild(i), childName);
            if (childObj != null) return childObj;
        }
        return null;
    }
}
#if UNITY_EDITOR
/// <summary>
/// "Go" fills animationSprites from Resources, e.g. i 7 loads "新建组_00007". The array needs at least
/// AnimationAmount slots.
/// </summary>
[CustomEditor(typeof(ImageAni))]//继承监视面板
public class ImageAni_Support : Editor
{
    public ImageAni Self { get { return target as ImageAni; } }

    
    public override void OnInspectorGUI()
    {
        //在显示面板最开始加入按钮，检索并配置组件 attachTF
        if (GUILayout.Button("Go"))
        {
            for (int i = 0; i < Self.AnimationAmount; i++)
            {
                string AnimationName = "新建组_00" + i.ToString("000");
                Debug.Log(AnimationName);
                Self.animationSprites[i] = Resources.Load<Sprite>(AnimationName);
            }
        }
        base.OnInspectorGUI();
    }


}
#endif
