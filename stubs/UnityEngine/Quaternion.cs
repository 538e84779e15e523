// Stand-in for UnityEngine.Quaternion (Unity engine API): rotations with Unity's Euler order (z, then x, then y).
using System.Globalization;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>Degrees about z, then x, then y (each about the fixed world axes).</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            double half = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)System.Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)System.Math.Cos(half));
        }

        /// <summary>Euler angles in degrees, each in [0, 360), such that Euler(eulerAngles) gives this rotation.</summary>
        [JsonIgnore]
        public Vector3 eulerAngles
        {
            get
            {
                // Rotation matrix entries needed for the z-x-y decomposition.
                float m00 = 1f - 2f * (y * y + z * z);
                float m02 = 2f * (x * z + w * y);
                float m10 = 2f * (x * y + w * z);
                float m11 = 1f - 2f * (x * x + z * z);
                float m12 = 2f * (y * z - w * x);
                float m20 = 2f * (x * z - w * y);
                float m22 = 1f - 2f * (x * x + y * y);

                // cos(x) from the entries that carry it, which keeps x exact near +-90 degrees.
                double cx = System.Math.Sqrt((double)m10 * m10 + (double)m11 * m11);
                float ax = (float)System.Math.Atan2(-m12, cx);
                float ay;
                float az;
                if (cx > 1e-4)
                {
                    ay = (float)System.Math.Atan2(m02, m22);
                    az = (float)System.Math.Atan2(m10, m11);
                }
                else
                {
                    // Looking straight up or down: y and z turn about the same axis, so z is taken as 0.
                    ay = (float)System.Math.Atan2(-m20, m00);
                    az = 0f;
                }
                return new Vector3(Wrap(ax * Mathf.Rad2Deg), Wrap(ay * Mathf.Rad2Deg), Wrap(az * Mathf.Rad2Deg));
            }
            set
            {
                this = Euler(value);
            }
        }

        private static float Wrap(float degrees)
        {
            degrees %= 360f;
            if (degrees < 0f)
            {
                degrees += 360f;
            }
            if (degrees >= 360f || degrees == 0f)
            {
                // Also turns -0 into 0.
                degrees = 0f;
            }
            return degrees;
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        /// <summary>Same rotation (q and -q are the same rotation).</summary>
        public static bool operator ==(Quaternion a, Quaternion b) => Mathf.Abs(Dot(a, b)) > 0.999999f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        public override bool Equals(object other) =>
            other is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
        public override int GetHashCode() =>
            x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
    }
}
