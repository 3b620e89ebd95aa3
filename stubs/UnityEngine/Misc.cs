// Plain stand-in for Unity's engine API (Unity is the host and is not part of this project): only the members this project calls.
using System;

namespace UnityEngine
{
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

        public override string ToString()
        {
            return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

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

        public static Quaternion identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        public override string ToString()
        {
            return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color magenta
        {
            get { return new Color(1f, 0f, 1f, 1f); }
        }

        public static Color black
        {
            get { return new Color(0f, 0f, 0f, 1f); }
        }

        public static bool operator ==(Color lhs, Color rhs)
        {
            return lhs.r == rhs.r && lhs.g == rhs.g && lhs.b == rhs.b && lhs.a == rhs.a;
        }

        public static bool operator !=(Color lhs, Color rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object other)
        {
            return other is Color && this == (Color)other;
        }

        public override int GetHashCode()
        {
            return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    /// <summary>
    /// Pixels in memory; Apply has nothing to upload.
    /// </summary>
    public class Texture2D : Object
    {
        private readonly int columns;
        private readonly int rows;
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentException("Texture size must be positive.");
            columns = width;
            rows = height;
            pixels = new Color[width * height];
        }

        public int width
        {
            get { return columns; }
        }

        public int height
        {
            get { return rows; }
        }

        /// <summary>
        /// Coordinates outside the texture are ignored.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < columns && y < rows)
                pixels[y * columns + x] = color;
        }

        /// <summary>
        /// Coordinates outside the texture are clamped to its edge.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            x = Math.Max(0, Math.Min(columns - 1, x));
            y = Math.Max(0, Math.Min(rows - 1, y));
            return pixels[y * columns + x];
        }

        public void Apply()
        {
        }
    }

    /// <summary>
    /// No shaders here: a material is a plain named object.
    /// </summary>
    public class Material : Object
    {
    }

    /// <summary>
    /// Empty in this stub, unlike Unity's AnimationCurve, which holds keyframes and can be
    /// evaluated.
    /// </summary>
    public sealed class AnimationCurve
    {
    }

    /// <summary>
    /// Empty in this stub, unlike Unity's Gradient, which holds color and alpha keys and can be
    /// evaluated.
    /// </summary>
    public sealed class Gradient
    {
    }
}
