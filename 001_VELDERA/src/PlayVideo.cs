using System.Security.Policy;
using TriLibCore.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityEngine.Events;
using UnityEngine.Networking;
using DG.Tweening;
using UnityEngine.UI;

public class PlayVideo : MonoBehaviour
{
    /// <summary>
    /// Holds the shared render texture loaded from Resources; it stays null when no asset named
    /// VideoRT exists.
    /// </summary>
    private RenderTexture VideoRT;

    // Start is called before the first frame update
    void Start()
    {
        VideoRT = Resources.Load<RenderTexture>("VideoRT");
        if(VideoRT != null)
        {
            // Reading .material gives this renderer its own material copy, so only this mesh shows
            // the video.
            GetComponent<MeshRenderer>().material.mainTexture = VideoRT;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
