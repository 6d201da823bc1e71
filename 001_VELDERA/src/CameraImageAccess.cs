using UnityEngine;

/// <summary>
/// Sits on the AR Camera and keeps the camera's current frame in texture2D.
/// </summary>
public class CameraImageAccess : MonoBehaviour
{
    public Texture2D texture2D;
}
