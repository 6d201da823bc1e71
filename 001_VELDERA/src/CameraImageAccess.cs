using UnityEngine;

/// <summary>
/// Sits on the AR Camera and keeps the camera's current frame in texture2D.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraImageAccess : MonoBehaviour
{
    public Texture2D texture2D;

    /// <summary>
    /// 帧图像的宽高(屏幕的四分之一)
    /// </summary>
    private int width, height;

    private void Start()
    {
        width = Screen.width / 4;
        height = Screen.height / 4;
        texture2D = new Texture2D(width, height, TextureFormat.RGB24, false);
    }

    private void LateUpdate()
    {
        Camera arCamera = GetComponent<Camera>();
        RenderTexture renderTexture = RenderTexture.GetTemporary(width, height, 24);
        RenderTexture target = arCamera.targetTexture;
        arCamera.targetTexture = renderTexture;
        arCamera.Render();
        RenderTexture.active = renderTexture;
        texture2D.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        texture2D.Apply();
        RenderTexture.active = null;
        arCamera.targetTexture = target;
        RenderTexture.ReleaseTemporary(renderTexture);
    }
}
