// Stand-in for Unity's Quaternion: the engine's rotation maths type (Unity's conventions: left-handed, Euler order Z then X then Y, degrees).
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion
    {
        public const float kEpsilon = 0.000001f;

        public float x;
        public float y;
        public float z;
        public float w;

        private static readonly Quaternion identityQuaternion = new Quaternion(0f, 0f, 0f, 1f);

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => identityQuaternion;

        // Degrees, each in [0, 360) (Unity leaves tiny negatives, above -0.0057, as they are).
        [JsonIgnore]
        public Vector3 eulerAngles
        {
            get
            {
                return MakePositive(ToEulerDegrees(this));
            }
            set
            {
                this = Euler(value);
            }
        }

        public static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Mathf.Min(Mathf.Abs(Dot(a, b)), 1f);
            return IsEqualUsingDot(dot) ? 0f : (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
        }

        // Rotation about Z, then X, then Y (q = qY * qX * qZ), angles in degrees.
        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * (Math.PI / 360.0);
            double hy = y * (Math.PI / 360.0);
            double hz = z * (Math.PI / 360.0);
            double cx = Math.Cos(hx);
            double sx = Math.Sin(hx);
            double cy = Math.Cos(hy);
            double sy = Math.Sin(hy);
            double cz = Math.Cos(hz);
            double sz = Math.Sin(hz);
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double mag = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
            if (mag <= 0.000001)
            {
                return identity;
            }
            double half = angle * (Math.PI / 360.0);
            double s = Math.Sin(half) / mag;
            return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            double fx = fromDirection.x;
            double fy = fromDirection.y;
            double fz = fromDirection.z;
            double tx = toDirection.x;
            double ty = toDirection.y;
            double tz = toDirection.z;
            double fm = Math.Sqrt(fx * fx + fy * fy + fz * fz);
            double tm = Math.Sqrt(tx * tx + ty * ty + tz * tz);
            if (fm < 1e-10 || tm < 1e-10)
            {
                return identity;
            }
            fx /= fm;
            fy /= fm;
            fz /= fm;
            tx /= tm;
            ty /= tm;
            tz /= tm;
            double d = fx * tx + fy * ty + fz * tz;
            if (d >= 1.0 - 1e-7)
            {
                return identity;
            }
            if (d <= -1.0 + 1e-7)
            {
                // Half turn about an axis normal to fromDirection, chosen like Unity: from the coordinate
                // axis along which fromDirection is smallest.
                double ax = Math.Abs(fx);
                double ay = Math.Abs(fy);
                double az = Math.Abs(fz);
                double px = 0.0;
                double py = 0.0;
                double pz = 0.0;
                if (ax < ay)
                {
                    if (ax < az)
                    {
                        px = 1.0;
                    }
                    else
                    {
                        pz = 1.0;
                    }
                }
                else if (ay < az)
                {
                    py = 1.0;
                }
                else
                {
                    pz = 1.0;
                }
                double cx = py * fz - pz * fy;
                double cy = pz * fx - px * fz;
                double cz = px * fy - py * fx;
                double cm = Math.Sqrt(cx * cx + cy * cy + cz * cz);
                return new Quaternion((float)(cx / cm), (float)(cy / cm), (float)(cz / cm), 0f);
            }
            double vx = fy * tz - fz * ty;
            double vy = fz * tx - fx * tz;
            double vz = fx * ty - fy * tx;
            double vw = 1.0 + d;
            double n = Math.Sqrt(vx * vx + vy * vy + vz * vz + vw * vw);
            return new Quaternion((float)(vx / n), (float)(vy / n), (float)(vz / n), (float)(vw / n));
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        // Z axis along forward, Y axis as close to upwards as possible. A zero forward gives identity;
        // upwards parallel to forward gives the shortest rotation from Vector3.forward, as in Unity.
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            double zx = forward.x;
            double zy = forward.y;
            double zz = forward.z;
            double zm = Math.Sqrt(zx * zx + zy * zy + zz * zz);
            // A zero forward returns identity silently in this stub. Unity also logs a message
            // saying the look rotation viewing vector is zero.
            if (zm < Vector3.kEpsilon)
            {
                return identity;
            }
            zx /= zm;
            zy /= zm;
            zz /= zm;
            double ux = upwards.x;
            double uy = upwards.y;
            double uz = upwards.z;
            double xx = uy * zz - uz * zy;
            double xy = uz * zx - ux * zz;
            double xz = ux * zy - uy * zx;
            double xm = Math.Sqrt(xx * xx + xy * xy + xz * xz);
            if (xm < Vector3.kEpsilon)
            {
                return FromToRotation(Vector3.forward, forward);
            }
            xx /= xm;
            xy /= xm;
            xz /= xm;
            double yx = zy * xz - zz * xy;
            double yy = zz * xx - zx * xz;
            double yz = zx * xy - zy * xx;
            return FromRotationMatrix(xx, yx, zx, xy, yy, zy, xz, yz, zz);
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x = rotation.x * 2f;
            float y = rotation.y * 2f;
            float z = rotation.z * 2f;
            float xx = rotation.x * x;
            float yy = rotation.y * y;
            float zz = rotation.z * z;
            float xy = rotation.x * y;
            float xz = rotation.x * z;
            float yz = rotation.y * z;
            float wx = rotation.w * x;
            float wy = rotation.w * y;
            float wz = rotation.w * z;
            Vector3 res;
            res.x = (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z;
            res.y = (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z;
            res.z = (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z;
            return res;
        }

        private static bool IsEqualUsingDot(float dot)
        {
            return dot > 1f - kEpsilon;
        }

        public static bool operator ==(Quaternion lhs, Quaternion rhs)
        {
            return IsEqualUsingDot(Dot(lhs, rhs));
        }

        public static bool operator !=(Quaternion lhs, Quaternion rhs)
        {
            return !(lhs == rhs);
        }

        // Rotation matrix given row by row (mRC = row R, column C), assumed orthonormal.
        internal static Quaternion FromRotationMatrix(double m00, double m01, double m02, double m10, double m11, double m12, double m20, double m21, double m22)
        {
            double trace = m00 + m11 + m22;
            double qx;
            double qy;
            double qz;
            double qw;
            if (trace > 0.0)
            {
                double s = Math.Sqrt(trace + 1.0) * 2.0;
                qw = 0.25 * s;
                qx = (m21 - m12) / s;
                qy = (m02 - m20) / s;
                qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
                qw = (m21 - m12) / s;
                qx = 0.25 * s;
                qy = (m01 + m10) / s;
                qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
                qw = (m02 - m20) / s;
                qx = (m01 + m10) / s;
                qy = 0.25 * s;
                qz = (m12 + m21) / s;
            }
            else
            {
                double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
                qw = (m10 - m01) / s;
                qx = (m02 + m20) / s;
                qy = (m12 + m21) / s;
                qz = 0.25 * s;
            }
            return NormalizeDouble(qx, qy, qz, qw);
        }

        private static Quaternion NormalizeDouble(double qx, double qy, double qz, double qw)
        {
            double n = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
            if (n < 1e-30)
            {
                return identity;
            }
            return new Quaternion((float)(qx / n), (float)(qy / n), (float)(qz / n), (float)(qw / n));
        }

        private static Vector3 ToEulerDegrees(Quaternion q)
        {
            double x = q.x;
            double y = q.y;
            double z = q.z;
            double w = q.w;
            double n = x * x + y * y + z * z + w * w;
            if (n < 1e-30)
            {
                return Vector3.zero;
            }
            double s = 2.0 / n;
            double m00 = 1.0 - s * (y * y + z * z);
            double m01 = s * (x * y - w * z);
            double m02 = s * (x * z + w * y);
            double m10 = s * (x * y + w * z);
            double m11 = 1.0 - s * (x * x + z * z);
            double m12 = s * (y * z - w * x);
            double m22 = 1.0 - s * (x * x + y * y);
            double ex;
            double ey;
            double ez;
            // R = Ry * Rx * Rz, so m12 = -sin(ex).
            if (m12 < 0.999999 && m12 > -0.999999)
            {
                ex = Math.Atan2(-m12, Math.Sqrt(m02 * m02 + m22 * m22));
                ey = Math.Atan2(m02, m22);
                ez = Math.Atan2(m10, m11);
            }
            else if (m12 <= -0.999999)
            {
                ex = Math.PI * 0.5;
                ey = Math.Atan2(m01, m00);
                ez = 0.0;
            }
            else
            {
                ex = -Math.PI * 0.5;
                ey = Math.Atan2(-m01, m00);
                ez = 0.0;
            }
            const double toDeg = 180.0 / Math.PI;
            return new Vector3((float)(ex * toDeg), (float)(ey * toDeg), (float)(ez * toDeg));
        }

        private static Vector3 MakePositive(Vector3 euler)
        {
            float negativeFlip = -0.0001f * Mathf.Rad2Deg;
            float positiveFlip = 360f + negativeFlip;
            for (int i = 0; i < 3; i++)
            {
                if (euler[i] < negativeFlip)
                {
                    euler[i] += 360f;
                }
                else if (euler[i] > positiveFlip)
                {
                    euler[i] -= 360f;
                }
            }
            return euler;
        }

        public override bool Equals(object other)
        {
            // This compares components with ==, so a quaternion with a NaN component is never
            // equal to another, even a copy of itself. Unity compares each component with
            // float.Equals, which counts NaN as equal to NaN.
            return other is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return MathFormat.Tuple("F5", x, y, z, w);
        }
    }
}
