/*
 * Shows a video group when the AR camera comes within a horizontal radius of a trigger object, and
 * hides the trigger while the video group is shown. Moving away reverses both. Start loads the
 * clip from Resources into the first VideoPlayer among the object's children, then hides the video
 * group. A `videoPlaying` latch means SetActive runs only when the near/far state changes. The
 * class carries its own recursive child search by name, which Start uses.
 */
using UnityEngine;
using UnityEngine.Video;

namespace HotFix_Project.MyProject.CustomMade
{
    class TelecommunicationMuseum:HotFixMono
    {
        //外部变量
        public float videoTriggerDistance = 1f;
        //内部变量
        private Camera mainCamera;
        private GameObject videoGo;
        private GameObject videoTrigger;
        public VideoPlayer videoPlayer;
        public VideoClip VideoClip;
        private string videoPath = "CustomMade/Museum/video";
        /// <summary>
        /// Whether the video group is currently shown.
        /// </summary>
        private bool videoPlaying = false;

        // Start is called before the first frame update
        void Start()
        {
            mainCamera = Camera.main;
            videoGo = FindChildByName(transform,"BaiNXW_Grp").gameObject;
            videoTrigger = FindChildByName(transform, "Play_BY").gameObject;
            // This runs before videoGo is deactivated below. GetComponentInChildren skips inactive
            // objects by default, so a player under videoGo would not be found after that.
            videoPlayer = transform.GetComponentInChildren<VideoPlayer>();
            VideoClip = Resources.Load<VideoClip>(videoPath);
            videoPlayer.clip = VideoClip;
            videoGo.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            VideoTrigger();
        }
        private void VideoTrigger()
        {
            Vector3 mainCameraPos = mainCamera.transform.position;
            Vector3 triggerPos = videoTrigger.transform.position;
            // The camera height is replaced with the trigger's height, so only the horizontal
            // offset counts.
            Vector3 pos = new Vector3(mainCameraPos.x, triggerPos.y, mainCameraPos.z);
            float distance = Vector3.SqrMagnitude(pos - triggerPos);// 距离的平方
            // Squared values are compared, so no square root is needed. For example, an offset of
            // (0.6, 0, 0.8) gives 1.0 ≥ 1, which counts as far, so the boundary is outside.
            if (distance >= videoTriggerDistance * videoTriggerDistance)// 如果镜头和物体的距离大于 设定值
            {
                // State changes only on a far/near transition, and repeated frames return early.
                if (videoPlaying)
                {
                    videoPlaying = false;
                    videoGo.SetActive(false);
                    videoTrigger.SetActive(true);
                }
                else
                {
                    return;
                }
            }
            else
            {
                if (!videoPlaying)
                {
                    videoPlaying = true;
                    videoGo.SetActive(true);
                    videoTrigger.SetActive(false);
                }
                else
                {
                    return;
                }
            }
        }
        public Transform FindChildByName(Transform parentTF, string childName)
        {
            // Transform.Find checks the direct children first.
            Transform child = parentTF.Find(childName);//首先一层一层的查询
            if (child != null) return child;//已经找到直接退出
            // Then it searches depth-first in child order and returns the first match, or null
            // after all branches fail.
            for (int i = 0; i < parentTF.childCount; i++)
            {
                child = FindChildByName(parentTF.GetChild(i), childName);
                if (child != null)
                {
                    return child;//寻找前代的同时检查child是不是null
                }
            }
            return null;        //遍历之后也没找到 那么就都是空的
        }


    }
}
