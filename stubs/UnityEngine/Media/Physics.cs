// Stand-in for Unity's physics: colliders with world bounds, rigidbodies that keep their state, and real raycasts against collider bounds (no simulation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Raycasts here test only each collider's axis-aligned world box, not its real shape, so a
    /// sphere or a rotated box can be hit where Unity would miss, and a hit carries only its
    /// collider and distance.
    /// </summary>
    public struct RaycastHit
    {
        internal Collider m_Collider;

        public float distance { get; set; }
        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        /// <summary>Every hit of the ray on an active, enabled collider's world bounds (triggers included) within maxDistance, nearest first.</summary>
        static List<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled) continue;
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                Bounds b = c.bounds;
                // A ray that starts inside a collider does not hit it, as in Unity.
                if (!b.IntersectRay(ray, out float distance) || distance < 0f || distance > maxDistance) continue;
                hits.Add(new RaycastHit { m_Collider = c, distance = distance });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = Cast(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Count > 0;
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>The world-space box around the collider.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>Encloses a local box transformed to world space through the transform.</summary>
        internal Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 e = size * 0.5f;
            Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                b.Encapsulate(m.MultiplyPoint3x4(corner));
            }
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        public override Bounds bounds { get { return WorldBox(m_Center, m_Size); } }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] float m_Radius = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(m_Center), Vector3.one * (2f * r));
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;
        public override Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.one * (2f * m_Radius);
                size[m_Direction] = Math.Max(m_Height, 2f * m_Radius);
                return WorldBox(m_Center, size);
            }
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;

        /// <summary>The mesh's box, else the renderer's bounds, else a unit box, in world space.</summary>
        public override Bounds bounds
        {
            get
            {
                Mesh mesh = m_Mesh;
                // A mesh collider with no mesh still gets a box from its renderer or a unit cube
                // and can be hit, whereas Unity's MeshCollider with no mesh is not hit.
                if (mesh == null) { MeshFilter f = GetComponent<MeshFilter>(); if (f != null) mesh = f.sharedMesh; }
                if (mesh != null && mesh.vertexCount > 0) { Bounds local = mesh.bounds; return WorldBox(local.center, local.size); }
                Renderer r = GetComponent<Renderer>();
                if (r != null) return r.bounds;
                return WorldBox(Vector3.zero, Vector3.one);
            }
        }
    }

    /// <summary>A rigidbody that keeps what it is told; nothing is simulated.</summary>
    public class Rigidbody : Component
    {
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        /// <summary>
        /// Both setters move the transform at once; Unity's MovePosition takes effect during the
        /// next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
    }
}
