/*
 * Toggles the Animators, legacy Animations and particle systems under this object between a reset,
 * stopped state and playing whenever the user clicks the object. Start resets everything through
 * Init, which sets status to true, so the first click plays and each later click flips between
 * EnableTrue and EnableFalse. Update casts a ray from the main camera through the pointer and
 * reacts only when the hit transform is this object's own. Instance returns the component whose
 * Start ran last or, before any Start, the first one found in the scene.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

public class ControlModelDisplay : MonoBehaviour
{

    /// <summary>
    /// 单例模式
    /// </summary>
    protected static ControlModelDisplay m_Instance;

    

    // Start is called before the first frame update
    void Start()
    {
        m_Instance = this;

        Init();


    }
    /// <summary>
    /// 播放状态记录
    /// </summary>
    private bool status;

    // Update is called once per frame
    void Update()
    {
        bool isOverUI = false;
        //判断touch
        if (Input.touchCount > 0)
        {
            // Only touch input is checked against UI; with no touches, isOverUI stays false and mouse
            // clicks reach the raycast.
            isOverUI = EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
        }
        // A tap also reaches this check, because Unity reports the first touch as mouse button 0
        // by default.
        if (Input.GetMouseButtonDown(0) && !isOverUI)
        {

            RaycastHit hit;

            // 存放摄像机射线
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                // hit.transform is the hit collider's transform, or its Rigidbody's when it has
                // one. A collider on a child therefore counts only when a Rigidbody on this object
                // owns it.
                if (this.transform == hit.transform)
                {
                    ControlPlay();
                }
            }
        }




    }


    /// <summary>
    /// Runs the same reset as EnableFalse on this object and its active children, then marks the
    /// display as stopped so the next ControlPlay plays. Exceptions are logged instead of thrown,
    /// so Start still completes.
    /// </summary>
    public void Init()
    {
        try
        {
            Animator[] animators = transform.GetComponentsInChildren<Animator>();
            for (int i = 0; i < animators.Length; i++)
            {
                animators[i].enabled = false;
                animators[i].Rebind();
            }
            Animation[] animations = transform.GetComponentsInChildren<Animation>();
            for (int i = 0; i < animations.Length; i++)
            {
                animations[i].enabled = false;
                animations[i].Rewind();
            }
            ParticleSystem[] particleSystems = transform.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particleSystems.Length; i++)
            {
                particleSystems[i].Stop();
            }
            // Each instance keeps its own play state.
            status = true;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    public static ControlModelDisplay Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<ControlModelDisplay>();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// 切换播放与停止
    /// </summary>
    public void ControlPlay()
    {
        try
        {
            // status true means stopped. Example: after Init status is true, so the first call
            // takes the else branch, plays and stores false; the second call stops and stores true
            // again.
            if (!status)
            {
                EnableFalse();
                status = true;
            }
            else
            {
                EnableTrue();
                status = false;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Stops playback and returns everything to its starting pose, so the next EnableTrue begins
    /// from the first frame.
    /// </summary>
    private void EnableFalse()
    {
        Animator[] animators = transform.GetComponentsInChildren<Animator>();
        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].enabled = false;
            // Rebind after disabling puts the animated properties back to their default values
            // instead of freezing them mid-animation.
            animators[i].Rebind();
        }
        Animation[] animations = transform.GetComponentsInChildren<Animation>();
        for (int i = 0; i < animations.Length; i++)
        {
            animations[i].enabled = false;
            // Rewind moves the legacy animation states back to time zero.
            animations[i].Rewind();
        }
        ParticleSystem[] particleSystems = transform.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particleSystems.Length; i++)
        {
            particleSystems[i].Stop();
        }
    }


    private void EnableTrue()
    {
        Animator[] animators = transform.GetComponentsInChildren<Animator>();
        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].enabled = true;
            // Evaluating with zero elapsed time applies the Animator's pose on the frame it is
            // re-enabled.
            animators[i].Update(0);
        }
        Animation[] animations = transform.GetComponentsInChildren<Animation>();
        for (int i = 0; i < animations.Length; i++)
        {
            animations[i].enabled = true;
            animations[i].Play();
        }
        ParticleSystem[] particleSystems = transform.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particleSystems.Length; i++)
        {
            particleSystems[i].Play();
        }

    }





}
