/*
 * Holds fields of many Unity types: transforms, UI controls, colliders, animation, audio, video,
 * materials, textures and particles. Three private methods call DOTween tweens, Animator.Play and
 * a ParticleSystem restart on some of those fields. The methods read `trans`, `rectTrans`, `mat`,
 * `animator` and `particle`, none of which is assigned within this class.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace HotFix_Project.MyProject
{
    class CLRTest : HotFixMono
    {
        private Transform trans;
        private GameObject go;
        private RectTransform rectTrans;
        private Camera camera;
        private Array array;
        private List<GameObject> goList;
        
        //UI
        private Button btn;
        private Toggle tg;
        private Slider slider;
        private Dropdown dropdown;


        //3D
        private Texture texture;
        private Sprite sprite;
        //碰撞器
        private Collider collider;
        private BoxCollider boxCollider;
        private SphereCollider sphereCollider;
        private CapsuleCollider capsuleCollider;
        private MeshCollider meshCollider;

        //动画

        private Animation animation;
        private AnimationClip animationClip;
        private AnimationCurve animationCurve;
        private Animator animator;
        private AnimatorClipInfo animatorClipInfo;
        private AnimatorStateInfo info;

        //声音
        private AudioSource audioSource;
        private AudioClip audioClip;

        //视频
        private VideoPlayer videoPlayer;
        private VideoClip videoClip;
        private VideoSource videoSource;

        //材质
        private Material mat;
        private Shader shader;


        //特效
        private Texture2D texture2D;
        private ParticleSystem particle;
        private void Dotween()
        {
            // Moves to the world origin over 1 second, then logs when the tween completes.
            trans.DOMove(new Vector3(0, 0, 0), 1).OnComplete(()=> { Debug.Log("OnComplete"); });
            rectTrans.DOAnchorPos(new Vector2(0, 0), 1);
            // Tweens the material float property "test" to 1 over 2 seconds.
            mat.DOFloat(1, "test", 2);
        }

        private void  Anim()
        {
            animator.Play("test");

        }
        private void Particle()
        {
            // Simulate(0) resets the system to time zero, so Play starts the effect from the
            // beginning.
            particle.Simulate(0);
            particle.Play();
        }
    }
}
