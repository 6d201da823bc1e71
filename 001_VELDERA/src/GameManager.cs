/*
 * Shows a video group when the AR camera comes near a trigger object, and restores the trigger
 * when the camera moves away. Start looks up the camera, the video group, the trigger and the
 * VideoPlayer by object name, loads the clip from Resources and hides the video group. Update then
 * compares the camera's horizontal distance to the trigger with videoTriggerDistance every frame.
 * The videoPlaying flag makes each show or hide happen once per crossing, not every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class GameManager : MonoBehaviour
{
    Camera mainCamera;
    Transform videoGo;
    Transform videoTrigger;
    [Header("视频播放触发距离")]
    public float videoTriggerDistance = 1;

    public VideoPlayer videoPlayer;
    public VideoClip VideoClip;
    string videoPath = "Meseum/video";
    bool videoPlaying = false;

    private void Start()
    {
        // The camera is found by the object name "AR Camera", not through Camera.main.
        mainCamera = GameObject.Find("AR Camera").GetComponent<Camera>();
        
        Transform _videoGo = FindChildByName(transform, "BaiNXW_Grp");
        if (_videoGo != null)
            videoGo = _videoGo;
        Transform _videoTrigger = FindChildByName(transform, "Play_BY");
        if (_videoTrigger != null)
            videoTrigger = _videoTrigger;
        VideoPlayer _videoPlayer = FindChildByName(transform, "Video_Bndx").GetComponent<VideoPlayer>();
        if (_videoPlayer != null)
        {
            videoPlayer = _videoPlayer;
        }
        VideoClip = Resources.Load<VideoClip>(videoPath);
        videoPlayer.clip = VideoClip;
        // The video group starts hidden until the camera first comes within range.
        videoGo.gameObject.SetActive(false);
    }

    private void Update()
    {
        VideoTrigger();
    }
    void VideoTrigger()
    {
        // Squared distance avoids a square root. The camera's and the trigger's heights are dropped
        // before measuring.
        float dis = Vector3.SqrMagnitude(
            new Vector3(mainCamera.transform.position.x, 0, mainCamera.transform.position.z)
            - new Vector3(videoTrigger.transform.position.x, 0, videoTrigger.transform.position.z));
        // The squared distance is compared with the squared threshold. For example, with distance
        // 1 and the camera 0.6 and 0.8 away along x and z, dis is 0.36 + 0.64 = 1, which counts as
        // out of range because of >=.
        if (dis >= videoTriggerDistance * videoTriggerDistance)
        {
            if (videoPlaying)
            {
                videoPlaying = false;
                videoGo.gameObject.SetActive(false);
                videoTrigger.gameObject.SetActive(true);
            }
        }
        else
        {
            if (!videoPlaying)
            {
                videoPlaying = true;
                videoGo.gameObject.SetActive(true);
                videoTrigger.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// First checks direct children, then searches depth-first through each child in order. Returns
    /// the first match, or null if none is found.
    /// </summary>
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
