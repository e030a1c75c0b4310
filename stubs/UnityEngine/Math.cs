// A stand-in for the Unity engine, not the engine: vectors, rotations and the maths helpers that
// the scripts call. Left-handed: x right, y up, z forward; angles in degrees.
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);

        public float magnitude => System.MathF.Sqrt(x * x + y * y + z * z);
        /// <summary>
        /// Returns zero only below a length of 1e-9 here, where Unity's cut-off is a length of
        /// 1e-5.
        /// </summary>
        internal Vector3 normalized => magnitude > 1e-9f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        // Approximate, as the engine's: equal when the difference is under 1e-5 long.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
        internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        internal N.Vector3 N => new N.Vector3(x, y, z);
        internal static Vector3 From(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Quaternion
    {
        internal N.Quaternion q;

        public static Quaternion identity => new Quaternion { q = N.Quaternion.Identity };

        // Turns about z first, then x, then y.
        internal static Quaternion Euler(Vector3 e) => new Quaternion
        {
            q = N.Quaternion.CreateFromYawPitchRoll(e.y * Mathf.Deg2Rad, e.x * Mathf.Deg2Rad, e.z * Mathf.Deg2Rad)
        };

        internal Quaternion Inverse => new Quaternion { q = N.Quaternion.Inverse(q) };

        // Back to Euler angles from the turned forward, right and up, each in 0–360.
        internal Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * new Vector3(0, 0, 1), r = this * new Vector3(1, 0, 0), u = this * Vector3.up;
                return new Vector3(Wrap(System.MathF.Asin(Mathf.Clamp(-f.y, -1, 1))), Wrap(System.MathF.Atan2(f.x, f.z)), Wrap(System.MathF.Atan2(r.y, u.y)));
            }
        }

        static float Wrap(float radians) => (radians * Mathf.Rad2Deg % 360 + 360) % 360;

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { q = a.q * b.q };
        public static Vector3 operator *(Quaternion a, Vector3 v) => Vector3.From(N.Vector3.Transform(v.N, a.q));
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        internal const float Deg2Rad = System.MathF.PI / 180;
        internal const float Rad2Deg = 180 / System.MathF.PI;

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Pow(float f, float p) => System.MathF.Pow(f, p);
        public static float Exp(float power) => System.MathF.Exp(power);
        public static float Abs(float f) => System.MathF.Abs(f);
        public static float Sqrt(float f) => System.MathF.Sqrt(f);
        public static float Max(float a, float b) => System.MathF.Max(a, b);
    }

    public struct Color
    {
        /// <summary>
        /// This Color has no alpha channel, while Unity's Color also carries a, which its
        /// three-argument constructor sets to 1.
        /// </summary>
        public float r;
        public float g;
        public float b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color white => new Color(1, 1, 1);
        public static Color cyan => new Color(0, 1, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();

        // Both ends included.
        public static float Range(float min, float max) => min + source.Next(0x1000001) / (float)0x1000000 * (max - min);

        // The upper end excluded.
        public static int Range(int min, int max) => max <= min ? min : source.Next(min, max);
    }
}
