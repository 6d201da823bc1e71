// Stand-in for AR Foundation: the session state the device reports, planes the Player reports, and raycasts from the screen against them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.XR.ARSubsystems;

namespace UnityEngine
{
    public struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;

        public Pose(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
        public override string ToString() { return "(" + position + ", " + rotation + ")"; }
    }
}

namespace UnityEngine.XR.ARSubsystems
{
    [Flags]
    public enum TrackableType
    {
        None = 0,
        PlaneWithinPolygon = 1,
        PlaneWithinBounds = 2,
        PlaneWithinInfinity = 4,
        PlaneEstimated = 8,
        Planes = 15,
        FeaturePoint = 16,
        Image = 32,
        Face = 64,
        Depth = 128,
        AllTypes = 255
    }

    public enum TrackingState { None, Limited, Tracking }

    public enum NotTrackingReason { None, Initializing, Relocalizing, InsufficientLight, InsufficientFeatures, ExcessiveMotion, Unsupported, CameraUnavailable }

    public struct TrackableId : IEquatable<TrackableId>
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

        public bool Equals(TrackableId other) { return subId1 == other.subId1 && subId2 == other.subId2; }
        public override bool Equals(object obj) { return obj is TrackableId t && Equals(t); }
        public override int GetHashCode() { return subId1.GetHashCode() * 486187739 + subId2.GetHashCode(); }
        public static bool operator ==(TrackableId a, TrackableId b) { return a.Equals(b); }
        public static bool operator !=(TrackableId a, TrackableId b) { return !a.Equals(b); }
        public override string ToString() { return subId1.ToString("X16") + "-" + subId2.ToString("X16"); }
    }
}

namespace UnityEngine.XR.ARFoundation
{
    public enum ARSessionState { None, Unsupported, CheckingAvailability, NeedsInstall, Installing, Ready, SessionInitializing, SessionTracking }

    public struct ARSessionStateChangedEventArgs
    {
        public ARSessionStateChangedEventArgs(ARSessionState state) { this.state = state; }
        public ARSessionState state { get; }
    }

    /// <summary>The AR session; its state and not-tracking reason are the device's, which the Player may set.</summary>
    public class ARSession : MonoBehaviour
    {
        static ARSessionState sessionState = ARSessionState.SessionTracking;

        public static event Action<ARSessionStateChangedEventArgs> stateChanged;

        /// <summary>Setting a new state raises stateChanged.</summary>
        public static ARSessionState state
        {
            get { return sessionState; }
            set
            {
                if (sessionState == value) return;
                sessionState = value;
                stateChanged?.Invoke(new ARSessionStateChangedEventArgs(value));
            }
        }
        public static NotTrackingReason notTrackingReason { get; set; } = NotTrackingReason.None;
    }

    /// <summary>Something the device tracks, with its id; everything tracked here is tracking.</summary>
    public abstract class ARTrackable : MonoBehaviour
    {
        [SerializeField] ulong m_TrackableIdLow;

        public TrackableId trackableId { get { return new TrackableId(m_TrackableIdLow, 0); } internal set { m_TrackableIdLow = value.subId1; } }
        public TrackingState trackingState { get { return TrackingState.Tracking; } }
    }

    /// <summary>A detected plane: its object sits at the plane's centre, turned so that its up is the plane's normal.</summary>
    public class ARPlane : ARTrackable
    {
        internal static readonly List<ARPlane> reported = new List<ARPlane>();

        public Vector3 center { get { return transform.position; } }
        public Vector3 normal { get { return transform.up; } }
        public Pose pose { get { return new Pose(transform.position, transform.rotation); } }
    }

    public struct ARPlanesChangedEventArgs
    {
        public ARPlanesChangedEventArgs(List<ARPlane> added, List<ARPlane> updated, List<ARPlane> removed)
        {
            this.added = added;
            this.updated = updated;
            this.removed = removed;
        }
        public List<ARPlane> added { get; }
        public List<ARPlane> updated { get; }
        public List<ARPlane> removed { get; }
    }

    public class ARPlaneManager : MonoBehaviour
    {
        [SerializeField] GameObject m_PlanePrefab;

        public event Action<ARPlanesChangedEventArgs> planesChanged;

        public GameObject planePrefab { get { return m_PlanePrefab; } set { m_PlanePrefab = value; } }
        public IEnumerable<ARPlane> trackables { get { return ARPlane.reported.Where(p => p != null).ToList(); } }

        /// <summary>The device found a plane: makes its object (from the plane prefab, if any) and raises planesChanged.</summary>
        public ARPlane ReportPlane(Vector3 center, Vector3 normal)
        {
            Quaternion rotation = Quaternion.FromToRotation(Vector3.up, normal);
            GameObject go = m_PlanePrefab != null ? Instantiate(m_PlanePrefab, center, rotation) : new GameObject();
            go.transform.SetPositionAndRotation(center, rotation);
            ARPlane plane = go.GetComponent<ARPlane>() ?? go.AddComponent<ARPlane>();
            plane.trackableId = TrackableId.NewId();
            go.name = "ARPlane " + plane.trackableId;
            ARPlane.reported.Add(plane);
            planesChanged?.Invoke(new ARPlanesChangedEventArgs(new List<ARPlane> { plane }, new List<ARPlane>(), new List<ARPlane>()));
            return plane;
        }
    }

    public class ARAnchor : ARTrackable
    {
        void Awake() { trackableId = TrackableId.NewId(); }
    }

    public struct ARRaycastHit
    {
        public ARRaycastHit(TrackableId trackableId, Pose pose, float distance, TrackableType hitType, ARTrackable trackable)
        {
            this.trackableId = trackableId;
            this.pose = pose;
            this.distance = distance;
            this.hitType = hitType;
            this.trackable = trackable;
        }
        public TrackableId trackableId { get; }
        public Pose pose { get; }
        public float distance { get; }
        public TrackableType hitType { get; }
        public ARTrackable trackable { get; }
    }

    public class ARRaycastManager : MonoBehaviour
    {
        const TrackableType PlaneTypes = TrackableType.Planes;

        /// <summary>Casts the main camera's ray through a screen point against the reported planes (taken as unbounded), nearest first.</summary>
        public bool Raycast(Vector2 screenPoint, List<ARRaycastHit> hitResults, TrackableType trackableTypes = TrackableType.AllTypes)
        {
            Camera cam = Camera.main;
            if (cam == null) { hitResults?.Clear(); return false; }
            return Raycast(cam.ScreenPointToRay(screenPoint), hitResults, trackableTypes);
        }

        public bool Raycast(Ray ray, List<ARRaycastHit> hitResults, TrackableType trackableTypes = TrackableType.AllTypes)
        {
            if (hitResults == null) throw new ArgumentNullException(nameof(hitResults));
            hitResults.Clear();
            if ((trackableTypes & PlaneTypes) == 0) return false;
            TrackableType hitType = (trackableTypes & TrackableType.PlaneWithinPolygon) != 0 ? TrackableType.PlaneWithinPolygon : trackableTypes & PlaneTypes;
            foreach (ARPlane plane in ARPlane.reported.Where(p => p != null))
            {
                Vector3 n = plane.normal;
                float denom = Vector3.Dot(n, ray.direction);
                if (Math.Abs(denom) < 1e-6f) continue;
                float d = Vector3.Dot(plane.center - ray.origin, n) / denom;
                if (d < 0f) continue;
                hitResults.Add(new ARRaycastHit(plane.trackableId, new Pose(ray.GetPoint(d), plane.transform.rotation), d, hitType, plane));
            }
            hitResults.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hitResults.Count > 0;
        }
    }
}
