// Stand-in for UnityEngine (the Unity engine): Vector2, Vector3, Quaternion, Color (alpha only), Rect, Mathf, Random (seedable)
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0, 0); }
        }

        public static Vector2 up
        {
            get { return new Vector2(0, 1); }
        }

        public static Vector2 operator +(Vector2 first, Vector2 second)
        {
            return new Vector2(first.x + second.x, first.y + second.y);
        }

        public static Vector2 operator -(Vector2 first, Vector2 second)
        {
            return new Vector2(first.x - second.x, first.y - second.y);
        }

        public static Vector2 operator *(Vector2 vector, float scale)
        {
            return new Vector2(vector.x * scale, vector.y * scale);
        }

        public static implicit operator Vector2(Vector3 vector)
        {
            return new Vector2(vector.x, vector.y);
        }

        public static implicit operator Vector3(Vector2 vector)
        {
            return new Vector3(vector.x, vector.y, 0);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 one
        {
            get { return new Vector3(1, 1, 1); }
        }

        public static Vector3 up
        {
            get { return new Vector3(0, 1, 0); }
        }

        public static Vector3 down
        {
            get { return new Vector3(0, -1, 0); }
        }

        public static Vector3 left
        {
            get { return new Vector3(-1, 0, 0); }
        }

        public static Vector3 right
        {
            get { return new Vector3(1, 0, 0); }
        }

        public static Vector3 forward
        {
            get { return new Vector3(0, 0, 1); }
        }

        public Vector3 normalized
        {
            get
            {
                float length = (float)Math.Sqrt(x * x + y * y + z * z);
                if (length > 1e-5f)
                {
                    return new Vector3(x / length, y / length, z / length);
                }
                return zero;
            }
        }

        public static Vector3 operator +(Vector3 first, Vector3 second)
        {
            return new Vector3(first.x + second.x, first.y + second.y, first.z + second.z);
        }

        public static Vector3 operator -(Vector3 first, Vector3 second)
        {
            return new Vector3(first.x - second.x, first.y - second.y, first.z - second.z);
        }

        public static Vector3 operator -(Vector3 vector)
        {
            return new Vector3(-vector.x, -vector.y, -vector.z);
        }

        public static Vector3 operator *(Vector3 vector, float scale)
        {
            return new Vector3(vector.x * scale, vector.y * scale, vector.z * scale);
        }

        //和 Unity 一样，距离极小就算相等
        public static bool operator ==(Vector3 first, Vector3 second)
        {
            Vector3 difference = first - second;
            return difference.x * difference.x + difference.y * difference.y + difference.z * difference.z < 1e-10f;
        }

        public static bool operator !=(Vector3 first, Vector3 second)
        {
            return !(first == second);
        }

        public override bool Equals(object other)
        {
            if (!(other is Vector3))
            {
                return false;
            }
            Vector3 vector = (Vector3)other;
            return x == vector.x && y == vector.y && z == vector.z;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2;
        }

        public override string ToString()
        {
            return $"({x:F1}, {y:F1}, {z:F1})";
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        /// <summary>
        /// This constructor is private here, unlike Unity, where the constructor taking x, y, z and
        /// w is public.
        /// </summary>
        private Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0, 0, 0, 1); }
        }

        /// <summary>
        /// 和 Unity 一样先绕 z 轴，再绕 x 轴，最后绕 y 轴
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            double halfRadian = Math.PI / 360;
            Quaternion aroundX = new Quaternion((float)Math.Sin(x * halfRadian), 0, 0, (float)Math.Cos(x * halfRadian));
            Quaternion aroundY = new Quaternion(0, (float)Math.Sin(y * halfRadian), 0, (float)Math.Cos(y * halfRadian));
            Quaternion aroundZ = new Quaternion(0, 0, (float)Math.Sin(z * halfRadian), (float)Math.Cos(z * halfRadian));
            return aroundY * aroundX * aroundZ;
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public Vector3 eulerAngles
        {
            get
            {
                //旋转矩阵里用得到的元素
                double m00 = 1 - 2 * (y * y + z * z);
                double m02 = 2 * (x * z + w * y);
                double m10 = 2 * (x * y + w * z);
                double m11 = 1 - 2 * (x * x + z * z);
                double m12 = 2 * (y * z - w * x);
                double m20 = 2 * (x * z - w * y);
                double m22 = 1 - 2 * (x * x + y * y);
                double angleX = Math.Asin(Math.Clamp(-m12, -1, 1));
                double angleY;
                double angleZ;
                if (Math.Abs(m12) < 0.99999)
                {
                    angleY = Math.Atan2(m02, m22);
                    angleZ = Math.Atan2(m10, m11);
                }
                else
                {
                    angleY = Math.Atan2(-m20, m00);
                    angleZ = 0;
                }
                return new Vector3(ToDegree(angleX), ToDegree(angleY), ToDegree(angleZ));
            }
        }

        //弧度转成 0 到 360 度
        private static float ToDegree(double radian)
        {
            double degree = radian * 180 / Math.PI % 360;
            if (degree < 0)
            {
                degree += 360;
            }
            if (Math.Abs(degree) < 1e-4 || Math.Abs(degree - 360) < 1e-4)
            {
                return 0;
            }
            return (float)degree;
        }

        internal static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        public static Quaternion operator *(Quaternion first, Quaternion second)
        {
            return new Quaternion(
                first.w * second.x + first.x * second.w + first.y * second.z - first.z * second.y,
                first.w * second.y + first.y * second.w + first.z * second.x - first.x * second.z,
                first.w * second.z + first.z * second.w + first.x * second.y - first.y * second.x,
                first.w * second.w - first.x * second.x - first.y * second.y - first.z * second.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Quaternion rotated = rotation * new Quaternion(point.x, point.y, point.z, 0) * Inverse(rotation);
            return new Vector3(rotated.x, rotated.y, rotated.z);
        }
    }

    /// <summary>
    /// 颜色：只有透明度有人读写
    /// </summary>
    public struct Color
    {
        public float a;

        /// <summary>
        /// Only alpha is set, so white and clear differ just in a. Unity's white also has r, g and
        /// b at 1, and clear has them at 0.
        /// </summary>
        public static Color white
        {
            get { return new Color { a = 1 }; }
        }

        public static Color clear
        {
            get { return new Color { a = 0 }; }
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 size
        {
            get { return new Vector2(width, height); }
        }

        public Vector2 center
        {
            get { return new Vector2(x + width / 2, y + height / 2); }
        }
    }

    public static class Mathf
    {
        public static float Clamp01(float value)
        {
            if (value < 0)
            {
                return 0;
            }
            if (value > 1)
            {
                return 1;
            }
            return value;
        }

        public static int FloorToInt(float value)
        {
            return (int)Math.Floor(value);
        }
    }

    public static class Random
    {
        private static System.Random m_Generator = new System.Random();

        public static void InitState(int seed)
        {
            // This uses System.Random, so a seed gives a different sequence from Unity's own
            // generator with the same seed. Runs repeat only within this stub.
            m_Generator = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return m_Generator.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max itself is never returned, unlike Unity's float
            // Range, which can return max. For example, Range(0f, 1f) gives values from 0 up to
            // just under 1.
            return min + (float)m_Generator.NextDouble() * (max - min);
        }
    }
}
