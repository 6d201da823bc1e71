// Stand-in for the device's native AR SDK binding: the callback interface and the data beans the SDK delivers.
using System;

namespace VELDERA
{
    /// <summary>What the native SDK calls back into Unity with; the app's TORTAVIAInterface implements it.</summary>
    public interface IZTEARCallback
    {
        void onRecognitionCallback(ResponseRecognitionBean recResult);
        void onStatusCallback(StatusBean bean);
        void onSensorCallback(string status);
        void onPoseDetectSuccess(string poseIndex);
        void onPoseDetectFail();
        void onUpdatePose(PoseInfo poseInfo);
        void onImagePathCallBack(string filePath);
        void onTrackingFailReason(int failCode);
    }

    /// <summary>A recognition result: the map-to-camera matrix and the AR camera pose of the recognised frame.</summary>
    [Serializable]
    public class ResponseRecognitionBean
    {
        /// <summary>16 floats, row-major.</summary>
        public float[] rtMatrix;
        /// <summary>16 floats separated by whitespace, row-major.</summary>
        public string cameraPose;
        /// <summary>"fx fy cx cy" of the camera image, in pixels.</summary>
        public string cameraIntrinsics;
    }

    /// <summary>The outcome of an SDK operation, named by message (e.g. "sendImageToServer").</summary>
    [Serializable]
    public class StatusBean
    {
        public string message;
        public bool status;
    }

    /// <summary>One hand joint on the SDK's 96x96 grid (y down).</summary>
    [Serializable]
    public class PoseBean
    {
        public float x;
        public float y;
    }

    [Serializable]
    public class PoseInfo
    {
        public PoseBean[] poseList;
    }
}
