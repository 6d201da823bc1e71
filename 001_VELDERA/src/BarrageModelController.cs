/*
 * Tracks whether the camera is within range of this object and raises enter, exit and hide or
 * reshow callbacks. While the barrage is shown, Update runs a small state machine each frame. From
 * None it moves to OnCollider when the camera distance is at most range, then sits in OnStay until
 * the distance exceeds range, when it goes to OnOut and back to None. OnClickModel toggles
 * showBarrage, which pauses that loop and swaps which of the two objects held by BarrageModelMono
 * is active.
 */
using System;
using UnityEngine;

public class BarrageModelController : MonoBehaviour
{
    public enum ModelState
    {
        None,
        OnCollider,
        OnStay,
        OnOut
    }

    public Action OnCollider;
    public Action OnColliderOut;
    public Action OnColliderStay;
    public Action OnCloseBarrage;
    public Action OnReShowBarrage;

    public float range = 5.0f;
    private ModelState modelState;
    private Transform _cameraTransform;
    /// <summary>
    /// Prefers an object named "AR Camera" and falls back to Camera.main; the result is cached once
    /// a lookup succeeds.
    /// </summary>
    private Transform cameraTransform
    {
        get
        {
            if (_cameraTransform == null)
            {
                var obj = GameObject.Find("AR Camera");
                if (obj != null)
                {
                    _cameraTransform = obj.transform;
                }
            }
            if (_cameraTransform == null)
            {
                _cameraTransform = Camera.main.transform;
            }
            return _cameraTransform;
        }
    }

    private bool showBarrage = true;
    private BarrageModelMono modelMono;
    void Start()
    {
        modelMono = gameObject.GetComponent<BarrageModelMono>();
        modelState = ModelState.None;
    }

    public void OnClickModel()
    {
        var length = Vector3.Distance(cameraTransform.position, transform.position);
        // Clicks from farther away than range are ignored, so the toggle only works near the
        // model.
        if (length > range) return;
        
        showBarrage = !showBarrage;
        if (!showBarrage)
        {
            // Resetting to None means that once the barrage is reshown, Update fires OnCollider
            // again on the first frame the camera is in range.
            modelState = ModelState.None;
            OnCloseBarrage?.Invoke();
            if (modelMono != null)
            {
                modelMono.one.SetActive(false);
                modelMono.two.SetActive(true);
            }
        }
        else
        {
            if (modelMono != null)
            {
                OnReShowBarrage?.Invoke();
                modelMono.one.SetActive(true);
                modelMono.two.SetActive(false);
            }
        }
    }

    public void OnClickRandomDoor()
    {
        var objs = VELDERA.Singleton<VELDERA.VirtualObjectManger>.Instance.GetVirtualObjects();
        if (objs.Count != 0)
        {
            for (int index = 0; index < objs.Count; index++)
            {
                var obj = objs[index].gameObject;
                // Every registered virtual object except the one named "BarrageModel" has its
                // active state flipped, so repeated clicks alternate them.
                if (obj.name != "BarrageModel")
                {
                    obj.SetActive(!obj.activeSelf);
                }
            }
        }
    }

    void IsOnCollider(float length)
    {
        if (length <= range)
        {
            modelState = ModelState.OnCollider;
            Debug.Log("IsOnCollider：" + length);
            OnCollider?.Invoke();
        }
    }

    void IsOnStay(float length)
    {
        if (length <= range)
        {
            modelState = ModelState.OnStay;
        }
        else
        {
            modelState = ModelState.OnOut;
            // OnColliderOut fires once per exit, because the next Update moves OnOut to None.
            OnColliderOut?.Invoke();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!showBarrage) return;
        if (cameraTransform != null)
        {
            var length = Vector3.Distance(cameraTransform.position, transform.position);
            switch (modelState)
            {
                case ModelState.None:
                    IsOnCollider(length);
                    break;
                case ModelState.OnCollider:
                    IsOnStay(length);
                    break;
                case ModelState.OnStay:
                    IsOnStay(length);
                    break;
                case ModelState.OnOut:
                    // With range 5 and the camera at distance 6, the state becomes None and
                    // IsOnCollider does nothing, so it stays None until the camera comes within 5.
                    modelState = ModelState.None;
                    IsOnCollider(length);
                    break;
                default:
                    break;
            }
        }
    }
}
