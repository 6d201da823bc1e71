// Stand-in for Unity's Rect: the engine's 2D rectangle maths type (x, y, width, height), with Unity's semantics.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        private float m_XMin;
        private float m_YMin;
        private float m_Width;
        private float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        public Rect(Vector2 position, Vector2 size)
        {
            m_XMin = position.x;
            m_YMin = position.y;
            m_Width = size.x;
            m_Height = size.y;
        }

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
        {
            return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        }

        public float x
        {
            get => m_XMin;
            set => m_XMin = value;
        }

        public float y
        {
            get => m_YMin;
            set => m_YMin = value;
        }

        public float width
        {
            get => m_Width;
            set => m_Width = value;
        }

        public float height
        {
            get => m_Height;
            set => m_Height = value;
        }

        [JsonIgnore]
        public Vector2 center
        {
            get => new Vector2(x + m_Width / 2f, y + m_Height / 2f);
            set
            {
                m_XMin = value.x - m_Width / 2f;
                m_YMin = value.y - m_Height / 2f;
            }
        }

        // Setting xMin or yMin keeps the opposite edge where it is.
        [JsonIgnore]
        public float xMin
        {
            // Unlike Unity, which returns the stored x, this gives the smaller edge: x 10, width
            // -4 gives 6 here and 10 in Unity.
            get => Mathf.Min(m_XMin, m_XMin + m_Width);
            set
            {
                float oldXMax = xMax;
                m_XMin = value;
                m_Width = oldXMax - m_XMin;
            }
        }

        [JsonIgnore]
        public float yMin
        {
            get => Mathf.Min(m_YMin, m_YMin + m_Height);
            set
            {
                float oldYMax = yMax;
                m_YMin = value;
                m_Height = oldYMax - m_YMin;
            }
        }

        [JsonIgnore]
        public float xMax
        {
            // Unity returns x + width, so x 10, width -4 gives 10 here and 6 in Unity.
            get => Mathf.Max(m_XMin, m_XMin + m_Width);
            set => m_Width = value - m_XMin;
        }

        [JsonIgnore]
        public float yMax
        {
            get => Mathf.Max(m_YMin, m_YMin + m_Height);
            set => m_Height = value - m_YMin;
        }

        // Min edges inclusive, max edges exclusive.
        public bool Contains(Vector2 point)
        {
            // Sorted edges let a rect of negative size hold points, which Unity's
            // Contains(Vector2) never finds.
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public override bool Equals(object other)
        {
            return other is Rect r && x.Equals(r.x) && y.Equals(r.y) && width.Equals(r.width) && height.Equals(r.height);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return "(x:" + MathFormat.Float(x, "F2") + ", y:" + MathFormat.Float(y, "F2")
                + ", width:" + MathFormat.Float(width, "F2") + ", height:" + MathFormat.Float(height, "F2") + ")";
        }
    }
}
