// Stand-in for the device's native AR SDK binding: the device state, and the callbacks a driver (the Player's `native` command) delivers.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace VELDERA
{
    /// <summary>
    /// What the native SDK keeps: its configuration, whether it recognises or records, the registered
    /// callback and the current camera image. Callbacks reach the app on the main thread at the next frame,
    /// as native callbacks do.
    /// </summary>
    public static class NativeDevice
    {
        static Texture2D cameraImage;
        static readonly HttpClient client = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true,
        });

        public static string Url { get; private set; }
        public static string MapId { get; private set; }
        public static string Token { get; private set; }
        public static bool Recognising { get; private set; }
        public static bool Recording { get; private set; }
        public static IZTEARCallback Callback { get; private set; }
        /// <summary>The path of the last image saved by saveImage/saveImageToLocal.</summary>
        public static string LastImagePath { get; private set; }

        /// <summary>The current camera frame; a blank 640x480 grey image unless set.</summary>
        public static Texture2D CameraImage
        {
            get
            {
                if (cameraImage == null)
                {
                    cameraImage = new Texture2D(640, 480);
                    Color32 grey = new Color32(128, 128, 128, 255);
                    cameraImage.SetPixels32(Enumerable.Repeat(grey, 640 * 480).ToArray());
                    cameraImage.Apply();
                }
                return cameraImage;
            }
            set { cameraImage = value; }
        }

        static void Log(string message) { Debug.Log("[NativeSDK] " + message); }

        // ---- Calls from the app ----

        internal static void SetCallback(IZTEARCallback callback)
        {
            Callback = callback;
            Log("setCallback " + (callback == null ? "null" : callback.GetType().Name));
        }

        internal static void Init(string url, string mapId, string token, int sendFrameRate)
        {
            Url = url;
            MapId = mapId;
            Token = token;
            Log("init url=" + url + " map=" + mapId + " token=" + token + " rate=" + sendFrameRate);
        }

        internal static void StartRecognition()
        {
            Recognising = true;
            Log("startRecognition");
            DeliverStatus("startRecognitionNative", true);
        }

        internal static void StopRecognition()
        {
            Recognising = false;
            Log("stopRecognition");
        }

        internal static void StartRecord()
        {
            Recording = true;
            Log("startRecord");
        }

        internal static void StopRecord()
        {
            Recording = false;
            Log("stopRecord");
        }

        /// <summary>Writes the camera image as a PNG under persistentDataPath and reports its path.</summary>
        internal static void SaveImage()
        {
            string path = Path.Combine(Application.persistentDataPath, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture) + ".png").Replace('\\', '/');
            File.WriteAllBytes(path, CameraImage.EncodeToPNG());
            LastImagePath = path;
            Log("saveImage " + path);
            DeliverImagePath(path);
        }

        /// <summary>Posts the last saved image (else the camera image) as the multipart part "file" to {baseUrl}/phone/upload, then reports the outcome.</summary>
        internal static void SendImageToServer(string baseUrl, string phone)
        {
            Log("sendImageToServer url=" + baseUrl + " phone=" + phone);
            string fileName = LastImagePath != null && File.Exists(LastImagePath) ? Path.GetFileName(LastImagePath) : "camera.png";
            byte[] png = LastImagePath != null && File.Exists(LastImagePath) ? File.ReadAllBytes(LastImagePath) : CameraImage.EncodeToPNG();
            Task.Run(async () =>
            {
                bool ok;
                try
                {
                    using MultipartFormDataContent form = new MultipartFormDataContent();
                    ByteArrayContent file = new ByteArrayContent(png);
                    file.Headers.TryAddWithoutValidation("Content-Type", "image/png");
                    form.Add(file, "file", fileName);
                    form.Add(new StringContent(phone ?? ""), "phone");
                    using HttpResponseMessage reply = await client.PostAsync(baseUrl + "/phone/upload", form);
                    ok = reply.IsSuccessStatusCode;
                    Log("sendImageToServer reply " + (int)reply.StatusCode);
                }
                catch (Exception ex)
                {
                    ok = false;
                    Log("sendImageToServer failed: " + ex.Message);
                }
                DeliverStatus("sendImageToServer", ok);
            });
        }

        // ---- Callbacks a driver delivers, as the device would ----

        static void Deliver(string what, Action<IZTEARCallback> call)
        {
            EngineLoop.Post(() =>
            {
                if (Callback == null)
                {
                    Log(what + " dropped: no callback registered");
                    return;
                }
                Log("callback " + what);
                call(Callback);
            });
        }

        static string Format(float f) { return f.ToString("R", CultureInfo.InvariantCulture); }

        /// <summary>
        /// A recognition result: pose is the 4x4 map-to-camera matrix (16 floats, row-major). cameraPose is the
        /// AR camera's pose for the recognised frame; when null, the current main camera's is taken.
        /// </summary>
        public static void DeliverRecognition(float[] pose, float[] cameraPose = null)
        {
            if (pose == null || pose.Length != 16) throw new ArgumentException("pose needs 16 floats");
            if (cameraPose == null)
            {
                Matrix4x4 m = Camera.main != null ? Camera.main.transform.localToWorldMatrix : Matrix4x4.identity;
                cameraPose = new float[16];
                for (int i = 0; i < 16; i++) cameraPose[i] = m[i / 4, i % 4];
            }
            if (cameraPose.Length != 16) throw new ArgumentException("cameraPose needs 16 floats");
            Texture2D image = CameraImage;
            ResponseRecognitionBean bean = new ResponseRecognitionBean
            {
                rtMatrix = (float[])pose.Clone(),
                cameraPose = string.Join(" ", cameraPose.Select(Format)),
                cameraIntrinsics = string.Join(" ", new float[] { image.width, image.width, image.width / 2f, image.height / 2f }.Select(Format)),
            };
            if (!Recognising) Log("recognition result delivered while recognition is stopped");
            Deliver("onRecognitionCallback", c => c.onRecognitionCallback(bean));
        }

        public static void DeliverImagePath(string path) { Deliver("onImagePathCallBack " + path, c => c.onImagePathCallBack(path)); }

        public static void DeliverStatus(string message, bool status)
        {
            StatusBean bean = new StatusBean { message = message, status = status };
            Deliver("onStatusCallback " + message + " " + status, c => c.onStatusCallback(bean));
        }

        /// <summary>Camera orientation: "-1", "0" or "1" (1 = wrong orientation).</summary>
        public static void DeliverSensor(string status) { Deliver("onSensorCallback " + status, c => c.onSensorCallback(status)); }

        /// <summary>Tracking state: 0-2 fine, 3 too dark, 4 too little texture, 5 moving too fast.</summary>
        public static void DeliverTrackingFailReason(int failCode) { Deliver("onTrackingFailReason " + failCode, c => c.onTrackingFailReason(failCode)); }

        /// <summary>A detected hand gesture: "-1" none, "0"/"1" show, "2" send back.</summary>
        public static void DeliverPoseDetectSuccess(string poseIndex) { Deliver("onPoseDetectSuccess " + poseIndex, c => c.onPoseDetectSuccess(poseIndex)); }

        public static void DeliverPoseDetectFail() { Deliver("onPoseDetectFail", c => c.onPoseDetectFail()); }

        /// <summary>Hand joints as x,y pairs on the 96x96 grid (up to 14 joints; index 4 is the right wrist).</summary>
        public static void DeliverPose(float[] xy)
        {
            if (xy == null || xy.Length % 2 != 0) throw new ArgumentException("pose needs x,y pairs");
            PoseInfo info = new PoseInfo { poseList = new PoseBean[xy.Length / 2] };
            for (int i = 0; i < info.poseList.Length; i++) info.poseList[i] = new PoseBean { x = xy[2 * i], y = xy[2 * i + 1] };
            Deliver("onUpdatePose " + info.poseList.Length + " joints", c => c.onUpdatePose(info));
        }
    }
}
