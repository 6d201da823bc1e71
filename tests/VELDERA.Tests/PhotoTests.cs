/*
 * Enters the photo panel through ServerPlayer and checks the frame picker, taking and sharing a
 * photo, the release of old preview textures and video recording. A chosen frame is judged by
 * where its quad sits in front of the AR camera. Sharing is judged by decoding the QR texture with
 * ZXing and fetching the URL it holds, then comparing those bytes with the image the device stored
 * last. NativeDevice's Recording flag and LastImagePath show what the app asked of the device.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZXing;

namespace VELDERA.Tests
{
    public class PhotoTests : ServerPlayer
    {
        const string Panel = "Canvas/PhotoPanel/";

        [Fact]
        public void ChosenFrameFillsTheView()
        {
            EnterPhotoPanel();
            runner.Execute("click PhotoframeButton");
            // The first toggle is skipped, leaving the four frame toggles, whose icon textures
            // name the frames in list order.
            Toggle[] toggles = Get<Transform>(Panel + "PhotoFrameSelectPanel/PhotoFramePreviewContent").GetComponentsInChildren<Toggle>();
            Assert.Equal(new[] { "PhotoFrame_H1", "PhotoFrame_V1", "PhotoFrame_H2", "PhotoFrame_V2" },
                toggles.Skip(1).Select(t => t.transform.Find("Icon").GetComponent<Image>().overrideSprite.texture.name));
            // toggles[3] is the third frame once the first toggle is skipped, PhotoFrame_H2, which
            // the frame's material must then show.
            toggles[3].isOn = true;
            runner.Execute("click photoFrame_submit");
            Camera camera = Get<Camera>("AR Camera");
            GameObject frame = camera.transform.Find("PhotoFrameGO(Clone)").gameObject;
            Assert.True(frame.activeSelf && Shown(Panel + "TakePhotoPanel"));
            Assert.Equal("PhotoFrame_H2", frame.GetComponent<MeshRenderer>().material.mainTexture.name);
            // The quad sits just past the near plane at d = near + 0.005 and fills the view at
            // that depth: height 2·tan(fov/2)·d and width height times aspect, so fov 60 and d
            // 0.305 give a height of about 0.352.
            float d = camera.nearClipPlane + 0.005f, h = 2 * Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad / 2) * d;
            Assert.Equal(new Vector3(h * camera.aspect, h, 1), frame.transform.localScale);
            Assert.Equal(camera.transform.position + camera.transform.forward * d, frame.transform.position);
        }

        [Fact]
        public void PhotoSharesAsQrCodeOfTheStoredPhoto()
        {
            EnterPhotoPanel();
            runner.Execute("click Btn_TakePhoto");
            Assert.True(WaitShown(Panel + "PhotoSharePanel"));
            Assert.NotNull(Get<RawImage>("RawImage_shareImagePreview").texture);
            runner.Execute("click Button_Share");
            Assert.True(WaitShown(Panel + "RQCodePnael"));
            Texture2D qr = (Texture2D)Get<RawImage>("RQCodeRawImage").texture;
            // Texture rows run bottom-up; the image is read top-down.
            byte[] rgb = Enumerable.Range(0, qr.height).Reverse()
                .SelectMany(y => qr.GetPixels32().Skip(y * qr.width).Take(qr.width)).SelectMany(c => new[] { c.r, c.g, c.b }).ToArray();
            // PureBarcode tells the reader that the image holds only the code, and the RGB24
            // buffer has three bytes for each of width times height pixels.
            string url = new BarcodeReaderGeneric { Options = { PureBarcode = true } }.Decode(new RGBLuminanceSource(rgb, qr.width, qr.height, RGBLuminanceSource.BitmapFormat.RGB24)).Text;
            using MemoryStream served = new MemoryStream();
            // The URL is fetched synchronously, and its bytes must equal the file stored last, so
            // the code points at this photo.
            new HttpClient().Send(new HttpRequestMessage(HttpMethod.Get, url)).Content.ReadAsStream().CopyTo(served);
            Assert.Equal(File.ReadAllBytes(NativeDevice.LastImagePath), served.ToArray());
            runner.Execute("click RQcodeCancel");
            runner.Execute("click Button_Save");
            Assert.Contains(Scene.AllObjects(), g => g.name == "Tip_Text_Auto1" && g.GetComponentInChildren<Text>().text == "保存成功..");
            // After one save the button's CanvasGroup no longer takes input.
            Assert.False(Get<CanvasGroup>("Button_Save").interactable);
        }

        [Fact]
        public void AnotherShotReleasesThePreviousPreview()
        {
            EnterPhotoPanel();
            runner.Execute("click Btn_TakePhoto");
            Assert.True(WaitShown(Panel + "PhotoSharePanel"));
            // The first preview is kept so it can be checked after a second shot; one frame later
            // it compares equal to null, meaning it was destroyed, while the new preview is set.
            Texture first = Get<RawImage>("RawImage_shareImagePreview").texture;
            runner.Execute("click Button_ShareCancel");
            runner.Execute("click Btn_TakePhoto");
            Assert.True(WaitShown(Panel + "PhotoSharePanel"));
            runner.Frames(1);
            Assert.True(first == null && Get<RawImage>("RawImage_shareImagePreview").texture != null);
        }

        [Fact]
        public void RecordingRunsUntilOffOrTheLimitThenReturnPops()
        {
            EnterPhotoPanel();
            runner.Execute("click Btn_RecordSelect");
            runner.Execute("toggle Toggle_Record on");
            Assert.True(NativeDevice.Recording);
            runner.Wait(2);
            // After 2 seconds the timer shows 00:00:27, so it counts down rather than up.
            Assert.Equal("00:00:27", Get<Text>("record_timer").text);
            runner.Execute("toggle Toggle_Record off");
            Assert.False(NativeDevice.Recording);
            runner.Execute("toggle Toggle_Record on");
            // Waiting 30 seconds passes the limit, so recording stops by itself and the toggle is
            // switched off as well.
            runner.Wait(30);
            Assert.False(NativeDevice.Recording || Get<Toggle>("Toggle_Record").isOn);
            runner.Execute("click " + Panel + "TakePhotoPanel/Btn_Return");
            runner.Execute("click Canvas/TipPanel_TwoBtn1/Btn_Confirm");
            Assert.True(Shown("Canvas/SelectPanel"));
            Assert.False(Shown("Canvas/PhotoPanel"));

            // The second entry opens as the first did: the camera view, not the frame picker.
            runner.Execute("click Canvas/SelectPanel/Btn_Login");
            Assert.True(WaitShown("Canvas/PhotoPanel") && Shown(Panel + "TakePhotoPanel"));
            Assert.False(Shown(Panel + "PhotoFrameSelectPanel"));
            runner.Execute("click " + Panel + "TakePhotoPanel/Btn_Return");
            runner.Execute("click Canvas/TipPanel_TwoBtn1/Btn_Confirm");
            Assert.True(Shown("Canvas/SelectPanel"));
        }
    }
}
