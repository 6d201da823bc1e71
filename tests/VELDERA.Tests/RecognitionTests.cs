/*
 * Checks how the app responds to device reports while the photo panel is open: recognition
 * starting with the server's algorithm URL, token and map id, and a recognised pose placing the
 * content root. It also covers camera poses read under a comma-decimal culture, sensor and
 * tracking tips, and hand gestures moving a button. The runner's native commands feed poses as 16
 * numbers, sensor, tracking and gesture states, while its camera commands place, move or turn the
 * AR camera. TORTAVIAInterface.openIdentify is watched as the app switches it off and on.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;
using Xunit;

namespace VELDERA.Tests
{
    public class RecognitionTests : ServerPlayer
    {
        [Fact]
        public void EnteringStartsRecognitionAndAPosePlacesRootOnce()
        {
            EnterPhotoPanel();
            Assert.True(NativeDevice.Recognising);
            // Entering the panel starts recognition with the algorithm address, token and map id
            // that come from the test server.
            Assert.Equal("http://127.0.0.1:" + httpPort + "/algorithm", NativeDevice.Url);
            Assert.Equal("local-token", NativeDevice.Token);
            Assert.Equal("20213620000201", NativeDevice.MapId);

            // The map origin 2 units along the algorithm's z, seen from a camera at (1, 0, 0): getMatrix flips y on
            // input and z on output, so Root lands 2 units behind the camera, turned half a circle about x.
            runner.Execute("camera at 1 0 0");
            // The 16 numbers are a 4×4 matrix written row by row: identity rotation with
            // translation (0, 0, 2) in the last column.
            runner.Execute("native recognize 1 0 0 0 0 1 0 0 0 0 1 2 0 0 0 1");
            Transform root = RecognitionManager.Instance.Root;
            Assert.True(root.gameObject.activeSelf);
            Assert.True(Vector3.Distance(new Vector3(1, 0, -2), root.position) < 1e-4f);
            Assert.True(Quaternion.Angle(Quaternion.AngleAxis(180, Vector3.right), root.rotation) < 0.01f);
            // The pose also adds an ARAnchor to Root and stops recognition.
            Assert.NotNull(root.GetComponent<ARAnchor>());
            Assert.False(NativeDevice.Recognising);
            Assert.Contains(Find("Canvas").GetComponentsInChildren<Text>(), t => t.text == "识别成功");

            // A second pose with z 5 leaves Root at z −2, so only the first result is applied.
            runner.Execute("native recognize 1 0 0 0 0 1 0 0 0 0 1 5 0 0 0 1");
            Assert.True(Vector3.Distance(new Vector3(1, 0, -2), root.position) < 1e-4f);

            // After openIdentify is cleared, a camera move of 0.5 does not turn it back on, while
            // a further move of 1 does.
            TORTAVIAInterface.openIdentify = false;
            runner.Execute("camera move 0 0 0.5");
            Assert.False(TORTAVIAInterface.openIdentify);
            runner.Execute("camera move 0 0 1");
            Assert.True(TORTAVIAInterface.openIdentify);
        }

        [Fact]
        public void CommaLocaleReadsTheCameraPoseAndAnotherEntryGetsAFreshAnchor()
        {
            EnterPhotoPanel();
            Transform root = RecognitionManager.Instance.Root;
            runner.Execute("camera at 1.5 0 0");
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so x 1.5 only comes back as 1.5 if the pose text
            // is read independently of culture; the finally block restores the culture even if the
            // command throws.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { runner.Execute("native recognize 1 0 0 0 0 1 0 0 0 0 1 2 0 0 0 1"); }
            finally { CultureInfo.CurrentCulture = culture; }
            Assert.True(Vector3.Distance(new Vector3(1.5f, 0, -2), root.position) < 1e-4f);
            ARAnchor first = root.GetComponent<ARAnchor>();
            Assert.NotNull(first);

            // Back to the select screen and in again: the second pose replaces the root's anchor.
            runner.Execute("click Canvas/PhotoPanel/TakePhotoPanel/Btn_Return");
            runner.Execute("click Canvas/TipPanel_TwoBtn1/Btn_Confirm");
            runner.Execute("click Canvas/SelectPanel/Btn_Login");
            Assert.True(WaitShown("Canvas/PhotoPanel"));
            runner.Execute("native recognize 1 0 0 0 0 1 0 0 0 0 1 3 0 0 0 1");
            // One frame is waited because Unity destroys objects at the end of a frame, and only
            // then does the old anchor compare equal to null.
            runner.Frames(1);
            Assert.True(Vector3.Distance(new Vector3(1.5f, 0, -3), root.position) < 1e-4f);
            ARAnchor anchor = root.GetComponent<ARAnchor>();
            Assert.True(first == null && anchor != null);
        }

        [Fact]
        public void SensorAndTrackingTipsFollowTheDevice()
        {
            EnterPhotoPanel();
            // Sensor state 1 shows the manual tip about camera direction, and state 0 hides it.
            runner.Execute("native sensor 1");
            Assert.True(Shown("Canvas/Tip_Text_manual1"));
            Assert.Equal("相机方向不正确", Get<Text>("Canvas/Tip_Text_manual1/Text").text);
            runner.Execute("native sensor 0");
            Assert.False(Shown("Canvas/Tip_Text_manual1"));

            string[] tips = { "光照不足", "纹理特征不足", "移动太快" };
            // Tracking reasons 3, 4 and 5 index the tip array as reason − 3; each tip turns
            // openIdentify off, and state 0 hides the tip and turns it back on.
            for (int reason = 3; reason <= 5; reason++)
            {
                runner.Execute("native tracking " + reason);
                Assert.Equal(tips[reason - 3], Get<Text>("Canvas/Tip_Text_manual1/Text").text);
                Assert.False(TORTAVIAInterface.openIdentify);
                runner.Execute("native tracking 0");
                Assert.False(Shown("Canvas/Tip_Text_manual1"));
                Assert.True(TORTAVIAInterface.openIdentify);
            }

            runner.Execute("native sensor 1");
            // Once the panel is left with the sensor tip up, the tip is gone, and a new sensor 1
            // no longer shows it.
            runner.Execute("click Canvas/PhotoPanel/TakePhotoPanel/Btn_Return");
            runner.Execute("click Canvas/TipPanel_TwoBtn1/Btn_Confirm");
            Assert.False(Shown("Canvas/Tip_Text_manual1"));
            runner.Execute("native sensor 1");
            Assert.False(Shown("Canvas/Tip_Text_manual1"));
        }

        [Fact]
        public void HandGestureGlidesTheButtonToTheHand()
        {
            runner.Open("PanelApp");
            GameObject button = Find("ShowGameObject");
            runner.Execute("native hand 0 0 0 0 0 0 0 0 48 48");
            runner.Execute("native gesture 0");
            Assert.True(button.activeSelf);
            // The target is the screen point (540, 960) at 3 units from the camera, and after 5.2
            // seconds the button must be within 0.001 of it.
            Vector3 target = Camera.main.ScreenToWorldPoint(new Vector3(540, 960, 3));
            runner.Wait(5.2f);
            Assert.True(Vector3.Distance(target, button.transform.position) < 1e-3f);
            // Gesture 2 hides the button after the same wait.
            runner.Execute("native gesture 2");
            runner.Wait(5.2f);
            Assert.False(button.activeSelf);

            // Turned 90 degrees, the button still ends 3 units in front of the camera.
            runner.Execute("camera turn 0 90 0");
            runner.Execute("native gesture 0");
            runner.Wait(5.2f);
            Assert.True(Vector3.Distance(new Vector3(3, 0, 0), button.transform.position) < 1e-3f);
        }
    }
}
