/*
 * Opens the ModelScripts and ModelScreens scenes and moves the camera through runner commands to
 * check portals, the museum video trigger and the snapshot save. It also drives the scrolling
 * comment's TextController. Arm builds keypoint frames that Gesture feeds to a fresh
 * GesturesAlgorithm.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

namespace VELDERA.Tests
{
    public class ModelScriptTests : TestPlayer
    {
        /// <summary>
        /// Invariant formatting keeps the command parseable in any locale: 1.85f prints as "1.85",
        /// never "1,85".
        /// </summary>
        void CameraAt(float x, float y, float z) { runner.Execute(FormattableString.Invariant($"camera at {x} {y} {z}")); }

        [Fact]
        public void PortalsShowTheirSceneOnceTheCameraCrossesTheDoorAndHideItWhenItComesBack()
        {
            runner.Open("ModelScripts");
            CameraAt(0.3f, 0, 1.85f);   // close to the door plane, but beside the door
            CameraAt(0, 0, 0);
            Assert.False(Shown("Portal/ActiveScene"));
            CameraAt(0, 0, 1.85f);      // into the door from the front
            Assert.True(Shown("Portal/ActiveScene"));
            CameraAt(0, 0, 2.5f);       // through it
            Assert.True(Shown("Portal/ActiveScene"));
            CameraAt(0, 0, 1.85f);
            CameraAt(0, 0, 0);          // back out the front
            Assert.False(Shown("Portal/ActiveScene"));
            CameraAt(0, 0, 2.5f);       // a jump past the door is no crossing
            Assert.False(Shown("Portal/ActiveScene"));

            // The ControPlay video must play while the Evrobex scene is shown and stop when the
            // camera backs out.
            VideoPlayer video = Get<VideoPlayer>("ControPlay");
            CameraAt(20, 0, 1.85f);
            Assert.True(Shown("Evrobex/ActiveScene"));
            Assert.True(video.isPlaying);
            CameraAt(20, 0, 0);
            Assert.False(Shown("Evrobex/ActiveScene"));
            Assert.False(video.isPlaying);
        }

        [Fact]
        public void TheMuseumVideoShowsWithinTheTriggerDistanceWhateverTheCameraHeight()
        {
            runner.Open("ModelScripts");
            Assert.False(Shown("Museum/BaiNXW_Grp"));
            // The camera sits 5 units up here and at 0 below. Only the distance along the floor
            // decides, with z 1.1 inside the trigger and 0.9 outside.
            CameraAt(30, 5, 1.1f);
            Assert.True(Shown("Museum/BaiNXW_Grp"));
            Assert.False(Shown("Museum/Play_BY"));
            Assert.True(Get<VideoPlayer>("Museum/BaiNXW_Grp/Video_Bndx").isPlaying);
            CameraAt(30, 0, 0.9f);
            Assert.False(Shown("Museum/BaiNXW_Grp"));
            Assert.True(Shown("Museum/Play_BY"));
        }

        [Fact]
        public void TheMuseumVideoShowsWithinTheTriggerDistanceWhateverTheTriggerHeight()
        {
            runner.Open("ModelScripts");
            // Raising the trigger to y 1.5 while the camera stays at y 0 checks that the trigger's
            // height is ignored as well.
            Find("Museum").transform.position = new Vector3(30, 1.5f, 2);
            CameraAt(30, 0, 1.1f);
            Assert.True(Shown("Museum/BaiNXW_Grp"));
            CameraAt(30, 0, 0.9f);
            Assert.False(Shown("Museum/BaiNXW_Grp"));
        }

        [Fact]
        public void CameraSnapshotIsSavedInTheWritableDataFolder()
        {
            runner.Open("ModelScreens");
            runner.Execute("wait 1");
            runner.Execute("click Btn_Open");
            runner.Execute("click Btn_Save");
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "1.png")));
        }

        static float[,] Arm(float wristX, float wristY, float elbowY = 50, float shoulderY = 40)
        {
            // Row 0 holds x and row 1 holds y; columns 2, 3 and 4 take the shoulder, elbow and
            // wrist values, and columns 0 and 1 stay 0. A smaller y is higher: Arm(60, 30) puts
            // the wrist at 30, above the elbow at 50.
            float[,] p = new float[2, 5];
            p[0, 2] = 50; p[1, 2] = shoulderY;
            p[0, 3] = 50; p[1, 3] = elbowY;
            p[0, 4] = wristX; p[1, 4] = wristY;
            return p;
        }

        /// <summary>Feeds the frames to a fresh detector, which must stay silent until the last: the gesture it reports there, or -1.</summary>
        static int Gesture(params float[][,] frames)
        {
            GesturesAlgorithm detector = new GameObject("Gestures").AddComponent<GesturesAlgorithm>();
            // actionType is static, so it is reset to keep a previous detector's result from
            // leaking into this one.
            GesturesAlgorithm.actionType = -1;
            for (int i = 0; i < frames.Length - 1; i++) Assert.False(detector.isHandWave(frames[i]));
            return detector.isHandWave(frames[frames.Length - 1]) ? GesturesAlgorithm.actionType : -1;
        }

        [Fact]
        public void CommentScrollsReportsOnceAllShownAndIsDestroyedOffScreen()
        {
            runner.Open("ModelScreens");
            GameObject template = Find("BarrageText");
            GameObject comment = UnityEngine.Object.Instantiate(template, template.transform.parent);
            comment.SetActive(true);
            TextController controller = comment.GetComponent<TextController>();
            int reported = 0;
            controller.SetContent("hello", Color.white, 40, 0.5f, 1f, 2, line => { Assert.Equal(2, line); reported++; });
            Assert.Equal(0.5f, comment.GetComponent<UnityEngine.UI.Text>().color.a);
            runner.Frames(5);
            // After five frames the comment must already have moved left of the screen's right
            // edge.
            Assert.True(comment.transform.position.x < Screen.width);
            // Unity's overloaded equality makes a destroyed object compare equal to null, so this
            // waits for the comment to destroy itself.
            Assert.True(runner.WaitUntil(() => comment == null, 10));
            Assert.Equal(1, reported);
            // The travelled length covers the whole screen plus the comment's own width.
            Assert.True(controller.totalLen > Screen.width + controller.width);
        }

        [Fact]
        public void HandWaveTellsAWaveARaiseAndAPutDown()
        {
            // The shoulder sits at y 40, so a wrist at 38 is at shoulder height, swinging between
            // x 60 and 66.
            Assert.Equal(0, Gesture(Arm(60, 38), Arm(66, 38), Arm(60, 38), Arm(66, 38)));   // wrist at shoulder height, swinging
            Assert.Equal(1, Gesture(Arm(60, 30), Arm(60, 30), Arm(60, 30), Arm(60, 30)));   // wrist held above the elbow
            float[,] down = Arm(50, 70, 55, 30), bent = Arm(80, 70, 55, 30);
            Assert.Equal(2, Gesture(down, down, down));                                       // straight arm hanging
            // The bent frame moves the wrist to x 80, off the straight line x 50. The single down
            // frame after it is not enough, so nothing is reported.
            Assert.Equal(-1, Gesture(down, down, bent, down));                                // a bent arm starts the count again
        }
    }
}
