/*
 * Holds app-wide state: the current role and panel types, the photo-complete delegate, the
 * Reporter found in Init and a lazily resolved AR camera. Awake pushes the login panel as soon as
 * the object wakes.
 */
using UnityEngine;
using common;
using VELDERA;
using UIFramework;

public class GameManagerRebuild : MonoSingleton<GameManagerRebuild> {
    public RoleType roleType;
    public MainPanelType userMainPanel = MainPanelType.PhotoPanel;
    public PanelSceneType currentPanel = PanelSceneType.Normal;

    public Delegate_TakePhotoComplete delegate_TakePhotoComplete;
    public Reporter reporter;
    public Camera ARCamera {
        get {
            // Unity's null check is also true for a destroyed camera, so the lookup runs again:
            // first Camera.main, then an object named AR Camera. An error is logged when either
            // step fails, and null is returned.
            if (arCamera == null) {
                arCamera  = Camera.main;
            }
            if (arCamera == null) {
                GameObject go = GameObject.Find("AR Camera");
                if (go != null)
                {
                    //查找组件
                    if (go.TryGetComponent<Camera>(out Camera camera))
                    {
                        arCamera = camera;
                    }
                    else
                        Debug.LogError("AR Camera物体上未查找到amera组件");
                }
                else
                    Debug.LogError("未找到AR Camera物体");
            }
            return arCamera;
        }
    }
    private Camera arCamera;
   
    private void Awake() {    
        MonoSingleton<PanelManager>.Instance.Push(MainPanelType.LoginPanel);
    }
    public override void Init() {
        base.Init();
        reporter = GameObject.Find("Reporter").GetComponent<Reporter>();
    }
    public delegate void Delegate_TakePhotoComplete(string imagePath);
}
