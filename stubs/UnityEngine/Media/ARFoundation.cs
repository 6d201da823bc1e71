// Stand-in for AR Foundation: the not-tracking reason the device reports and the planes the Player reports.
using System;
using System.Collections.Generic;
using UnityEngine.XR.ARSubsystems;

namespace UnityEngine.XR.ARSubsystems
{
    public enum NotTrackingReason { None, Initializing, Relocalizing, InsufficientLight, InsufficientFeatures, ExcessiveMotion, Unsupported, CameraUnavailable }

    public struct TrackableId
    {
        static ulong next = 1;

        public TrackableId(ulong subId1, ulong subId2)
        {
            this.subId1 = subId1;
            this.subId2 = subId2;
        }

        internal static TrackableId NewId() { return new TrackableId(next++, 0); }

        public ulong subId1 { get; set; }
        public ulong subId2 { get; set; }

        public override bool Equals(object obj) { return obj is TrackableId t && subId1 == t.subId1 && subId2 == t.subId2; }
        public override int GetHashCode() { return subId1.GetHashCode() * 486187739 + subId2.GetHashCode(); }
        public override string ToString() { return subId1.ToString("X16") + "-" + subId2.ToString("X16"); }
    }
}

namespace UnityEngine.XR.ARFoundation
{
    /// <summary>The AR session; its not-tracking reason is the device's, which the Player may set.</summary>
    public class ARSession : MonoBehaviour
    {
        public static NotTrackingReason notTrackingReason { get; set; } = NotTrackingReason.None;
    }

    /// <summary>Something the device tracks, with its id.</summary>
    public abstract class ARTrackable : MonoBehaviour
    {
        [SerializeField] ulong m_TrackableIdLow;

        public TrackableId trackableId { get { return new TrackableId(m_TrackableIdLow, 0); } internal set { m_TrackableIdLow = value.subId1; } }
    }

    /// <summary>A detected plane: its object sits at the plane's centre, turned so that its up is the plane's normal.</summary>
    public class ARPlane : ARTrackable
    {
        public Vector3 center { get { return transform.position; } }
    }

    public struct ARPlanesChangedEventArgs
    {
        public ARPlanesChangedEventArgs(List<ARPlane> added) { this.added = added; }
        public List<ARPlane> added { get; }
    }

    public class ARPlaneManager : MonoBehaviour
    {
        [SerializeField] GameObject m_PlanePrefab;

        public event Action<ARPlanesChangedEventArgs> planesChanged;

        /// <summary>The device found a plane: makes its object (from the plane prefab, if any) and raises planesChanged.</summary>
        public ARPlane ReportPlane(Vector3 center, Vector3 normal)
        {
            Quaternion rotation = Quaternion.FromToRotation(Vector3.up, normal);
            GameObject go = m_PlanePrefab != null ? Instantiate(m_PlanePrefab, center, rotation) : new GameObject();
            go.transform.SetPositionAndRotation(center, rotation);
            ARPlane plane = go.GetComponent<ARPlane>() ?? go.AddComponent<ARPlane>();
            plane.trackableId = TrackableId.NewId();
            go.name = "ARPlane " + plane.trackableId;
            planesChanged?.Invoke(new ARPlanesChangedEventArgs(new List<ARPlane> { plane }));
            return plane;
        }
    }

    [DisallowMultipleComponent]
    public class ARAnchor : ARTrackable
    {
        void Awake() { trackableId = TrackableId.NewId(); }
    }

    public class ARRaycastManager : MonoBehaviour
    {
    }
}
