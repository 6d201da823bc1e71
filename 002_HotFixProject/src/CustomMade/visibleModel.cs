/*
 * Tracks where a child model sits in the AR camera's view and drives two Animators from it. When
 * the model enters a widened viewport frame, both animations rewind to frame 0 and pause, and the
 * car is hidden. While the model is in the central part of the screen, the car is shown and both
 * animations play. The `inView` latch makes the rewind happen only on the frame the model
 * re-enters. Start must run first to find the camera, the model and the Animators.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HotFix_Project.CustomMade
{
    class visibleModel:HotFixMono
    {
        
        private Camera cam;

        //外部引用
        public GameObject model;
        public Animator carAnim;
        public Animator warAnim;
        /// <summary>
        /// Whether the model was inside the widened frame on the previous frame.
        /// </summary>
        private bool inView = false;
       
    

        public override void Awake()
        {
            Debug.Log("Awake");
        }

        public override void Start()
        {
            Debug.Log("Start");
            cam = GameObject.Find("AR Camera").GetComponent<Camera>();
            
            model = TransformHelper.FindChildByName(this.gameObject.transform, "砖p").gameObject;
            carAnim = TransformHelper.FindChildByName(this.gameObject.transform,"车").GetComponent<Animator>();
            warAnim = TransformHelper.FindChildByName(this.gameObject.transform, "砖").GetComponent<Animator>();
            // The car stays hidden and the brick animation stays frozen until PlayAnim runs.
            carAnim.gameObject.SetActive(false);
            warAnim.speed = 0;
            Debug.Log("Start结束");
        }

        public override void Update()
        {
            // Viewport x and y run from 0 to 1 across the screen, and z is positive in front of
            // the camera.
            Vector3 viewPos = cam.WorldToViewportPoint(model.transform.position);
          Debug.Log("viewPos:"+viewPos);
            // A 0.2 margin beyond each screen edge still counts as in view. For example, (1.1,
            // 0.5, 3) is in view though it is off screen.
            if (viewPos.x >= -0.2f && viewPos.x <= (1.2f) && viewPos.y >= (-0.2f) && viewPos.y <= (1.2f) && viewPos.z > 0)
            {
                // The rewind runs only on the out-to-in transition, so the animations restart each
                // time the model comes back.
                if (!inView)
                {
                    AnimInit();
                }
                inView = true;
                // The central window is 0.3 to 0.7. For example, (0.5, 0.5, 2) plays, while (0.8,
                // 0.5, 2) stays paused at frame 0.
                if (viewPos.x >= 0.3f && viewPos.x <= 0.7f && viewPos.y >= (0.3f) && viewPos.y <= (0.7f) && viewPos.z > 0 && inView == true)
                {
                    PlayAnim();  
                }
            }
            else
                inView = false;
        }
        
        private void AnimInit()
        {
            carAnim.gameObject.SetActive(false);
            // Plays state "anim" on layer 0 at normalized time 0, then sets speed to 0, which
            // holds the first frame.
            carAnim.Play("anim", 0, 0f);
            carAnim.speed = 0;
            warAnim.Play("anim", 0, 0f);
            warAnim.speed = 0;
        }

        void PlayAnim()
        {
            // Setting speed to 1 resumes from where the pause held it, and repeats every frame
            // while the model is centred.
            if (!carAnim.gameObject.activeSelf) carAnim.gameObject.SetActive(true);
            carAnim.speed = 1;
            warAnim.speed = 1;
            Debug.Log("播放动画");
        }
        IEnumerator IE_PlayAnim1()
        {
            yield return new WaitForSeconds(1f);
            carAnim.gameObject.SetActive(true);
            carAnim.speed = 1;
            warAnim.speed = 1;
        }
        

        public override void OnDestroy()
        {
            Debug.Log("OnDestroy");
        }

        public class test : MonoBehaviour
        {
        }
    }
}
