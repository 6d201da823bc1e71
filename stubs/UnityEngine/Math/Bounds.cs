// Stand-in for Unity's Bounds: the engine's axis-aligned bounding box maths type (center and extents), with Unity's semantics.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center
        {
            get => m_Center;
            set => m_Center = value;
        }

        public Vector3 extents
        {
            get => m_Extents;
            set => m_Extents = value;
        }

        [JsonIgnore]
        public Vector3 size
        {
            get => m_Extents * 2f;
            set => m_Extents = value * 0.5f;
        }

        [JsonIgnore]
        public Vector3 min
        {
            get => m_Center - m_Extents;
            set => SetMinMax(value, max);
        }

        [JsonIgnore]
        public Vector3 max
        {
            get => m_Center + m_Extents;
            set => SetMinMax(min, value);
        }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public void Encapsulate(Vector3 point)
        {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        // Slab test as in Unity: distance is where the ray enters the box along ray.direction;
        // it is negative when the ray starts inside. False if the box is entirely behind the origin.
        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            Vector3 t = m_Center - ray.origin;
            Vector3 e = m_Extents;
            Vector3 d = ray.direction;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) > 1e-6f)
                {
                    float f = 1f / d[i];
                    float t0 = (t[i] + e[i]) * f;
                    float t1 = (t[i] - e[i]) * f;
                    if (t0 > t1)
                    {
                        float tmp = t0;
                        t0 = t1;
                        t1 = tmp;
                    }
                    if (t0 > tMin)
                    {
                        tMin = t0;
                    }
                    if (t1 < tMax)
                    {
                        tMax = t1;
                    }
                    if (tMin > tMax || tMax < 0f)
                    {
                        return false;
                    }
                }
                else if (-t[i] - e[i] > 0f || -t[i] + e[i] < 0f)
                {
                    return false;
                }
            }
            distance = tMin;
            return true;
        }

        /// <summary>
        /// Equals compares exactly. Unity's Bounds also defines == and !=, comparing center and
        /// extents with Vector3's approximate ==, and this stub declares neither.
        /// </summary>
        public override bool Equals(object other)
        {
            return other is Bounds b && center.Equals(b.center) && extents.Equals(b.extents);
        }

        public override int GetHashCode()
        {
            return center.GetHashCode() ^ (extents.GetHashCode() << 2);
        }

        public override string ToString()
        {
            return "Center: " + m_Center + ", Extents: " + m_Extents;
        }
    }
}
