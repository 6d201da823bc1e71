// Stand-in for Unity's Color: the engine's RGBA float colour maths type, with Unity's semantics.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }

        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color yellow => new Color(1f, 235f / 255f, 4f / 255f, 1f);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return LerpUnclamped(a, b, t);
        }

        public static Color LerpUnclamped(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static Color HSVToRGB(float H, float S, float V)
        {
            return HSVToRGB(H, S, V, true);
        }

        public static Color HSVToRGB(float H, float S, float V, bool hdr)
        {
            Color retval = white;
            if (S == 0f)
            {
                retval.r = V;
                retval.g = V;
                retval.b = V;
            }
            else if (V == 0f)
            {
                retval.r = 0f;
                retval.g = 0f;
                retval.b = 0f;
            }
            else
            {
                retval.r = 0f;
                retval.g = 0f;
                retval.b = 0f;
                float hToFloor = H * 6f;
                int temp = (int)Mathf.Floor(hToFloor);
                float t = hToFloor - temp;
                float var1 = V * (1f - S);
                float var2 = V * (1f - S * t);
                float var3 = V * (1f - S * (1f - t));
                switch (temp)
                {
                    case 0:
                    case 6:
                        retval.r = V;
                        retval.g = var3;
                        retval.b = var1;
                        break;
                    case 1:
                        retval.r = var2;
                        retval.g = V;
                        retval.b = var1;
                        break;
                    case 2:
                        retval.r = var1;
                        retval.g = V;
                        retval.b = var3;
                        break;
                    case 3:
                        retval.r = var1;
                        retval.g = var2;
                        retval.b = V;
                        break;
                    case 4:
                        retval.r = var3;
                        retval.g = var1;
                        retval.b = V;
                        break;
                    case 5:
                    case -1:
                        retval.r = V;
                        retval.g = var1;
                        retval.b = var2;
                        break;
                }
                if (!hdr)
                {
                    retval.r = Mathf.Clamp(retval.r, 0f, 1f);
                    retval.g = Mathf.Clamp(retval.g, 0f, 1f);
                    retval.b = Mathf.Clamp(retval.b, 0f, 1f);
                }
            }
            return retval;
        }

        public static bool operator ==(Color lhs, Color rhs)
        {
            return (Vector4)lhs == (Vector4)rhs;
        }

        public static bool operator !=(Color lhs, Color rhs)
        {
            return !(lhs == rhs);
        }

        public static implicit operator Vector4(Color c)
        {
            return new Vector4(c.r, c.g, c.b, c.a);
        }

        public override bool Equals(object other)
        {
            return other is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
        }

        public override int GetHashCode()
        {
            return ((Vector4)this).GetHashCode();
        }

        public override string ToString()
        {
            return "RGBA" + MathFormat.Tuple("F3", r, g, b, a);
        }
    }
}
