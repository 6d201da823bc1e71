/*
 * Plays a video from StreamingAssets on the VideoPlayer attached to this object when LoadVideo is
 * called, and stops it through StopPlay or when the component is disabled. The path and the player
 * are set only in Start, so before Start both calls do nothing: the null check on the player
 * fails.
 */
using UnityEngine;
using System.IO;
using UnityEngine.Video;

public class ControPlay : MonoBehaviour
{
    /// <summary>
    /// 单例模式
    /// </summary>
    protected static ControPlay m_Instance;
    public static ControPlay Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // Falls back to a scene search when accessed before any Start has run; Start then
                // overwrites the instance with itself.
                m_Instance = FindObjectOfType<ControPlay>();
            }
            return m_Instance;
        }
    }

    private VideoPlayer videoPlay;
    // Start is called before the first frame update
    void Start()
    {
        m_Instance = this;
        // The file must sit in StreamingAssets under this fixed name.
        videoPath = Path.Combine(Application.streamingAssetsPath, "202104290826.mp4");
        videoPlay = GetComponent<VideoPlayer>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 视频路径
    /// </summary>
    private string videoPath;

    public void LoadVideo()
    {
        if (videoPlay != null)
        {
            videoPlay.url = videoPath;
            videoPlay.Play();
        }
    }

    public void StopPlay()
    {
        if (videoPlay != null)
        {
            videoPlay.Stop();
        }
    }
    void OnDisable()
    {
        if (videoPlay != null)
        {
            videoPlay.Stop();
        }
    }
}
