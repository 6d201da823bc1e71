// Stand-in for the device's native AR SDK binding: the static entry points and the SDK's log helper.
using UnityEngine;

namespace VELDERA
{
    /// <summary>Static calls into the native SDK; the state lives in NativeDevice.</summary>
    public static class NativeInterface
    {
        public static void init(string url, string mapId, string token, int sendFrameRate) { NativeDevice.Init(url, mapId, token, sendFrameRate); }
        public static void startRecognition() { NativeDevice.StartRecognition(); }
        public static void stopRecognition() { NativeDevice.StopRecognition(); }
        public static void saveImageToLocal() { NativeDevice.SaveImage(); }
        public static void startRecord() { NativeDevice.StartRecord(); }
        public static void stopRecord() { NativeDevice.StopRecord(); }
    }

    public static class VELDERAUtils
    {
        /// <summary>The SDK writes to the platform log; here it goes to Debug.Log.</summary>
        public static void printLog(string tag, string msg) { Debug.Log("[" + tag + "] " + msg); }
    }
}
