// Stand-in for the device's native AR SDK binding: the scene component that registers the callback and forwards calls.
using UnityEngine;

namespace VELDERA
{
    /// <summary>The SDK's Unity-side component; every call goes to NativeDevice.</summary>
    public class VELDERAInterface : MonoBehaviour
    {
        public void setCallback(IZTEARCallback callback) { NativeDevice.SetCallback(callback); }
        public void startRecognition() { NativeDevice.StartRecognition(); }
        public void stopRecognition() { NativeDevice.StopRecognition(); }
        public void saveImage() { NativeDevice.SaveImage(); }
        public void startRecord() { NativeDevice.StartRecord(); }
        public void stopRecord() { NativeDevice.StopRecord(); }
        public void sendImageToServer(string baseUrl, string phone) { NativeDevice.SendImageToServer(baseUrl, phone); }
    }
}
