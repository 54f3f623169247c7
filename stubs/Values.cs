// Stand-in for the Unity engine's UnityEngine value types: Vector2, Vector3, Quaternion, Color,
// Rect and Mathf. Not the engine; just enough for the game's scripts to run in a console.
using System;
using System.Globalization;

namespace UnityEngine;

/// <summary>
/// Vectors, a quaternion, colours, a rect and Mathf helpers for the game's scripts to run in a
/// console. == on vectors is true when the squared distance is under 1e-10, while Equals needs
/// exact components. Quaternion.Euler builds a rotation from degrees, and eulerAngles reads it back
/// in [0, 360). Unlike Unity, the quaternion's inverse is an internal instance method returning the
/// conjugate rather than the public static Quaternion.Inverse(q). Rect keeps only its four fields,
/// without Unity's derived members such as center or Contains.
/// </summary>
public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 zero => new(0f, 0f);
    public static Vector2 up => new(0f, 1f);

    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static Vector2 operator -(Vector2 a) => new(-a.x, -a.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static Vector2 operator *(float d, Vector2 a) => a * d;
    public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
    // Equal when closer than about 1e-5, like Unity.
    public static bool operator ==(Vector2 a, Vector2 b) => (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) < 1e-10f;
    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

    public override bool Equals(object other) => other is Vector2 v && x == v.x && y == v.y;
    public override int GetHashCode() => HashCode.Combine(x, y);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero => new(0f, 0f, 0f);
    public static Vector3 one => new(1f, 1f, 1f);
    public static Vector3 up => new(0f, 1f, 0f);
    public static Vector3 forward => new(0f, 0f, 1f);
    public static Vector3 right => new(1f, 0f, 0f);

    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) { Vector3 d = a - b; return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f; }
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public override bool Equals(object other) => other is Vector3 v && x == v.x && y == v.y && z == v.z;
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

// A unit quaternion; Euler angles in degrees, applied Z first, then X, then Y, as in Unity.
public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new(0f, 0f, 0f, 1f);

    public static Quaternion Euler(float x, float y, float z)
    {
        float h = MathF.PI / 360f;
        return new Quaternion(0f, MathF.Sin(y * h), 0f, MathF.Cos(y * h))
             * new Quaternion(MathF.Sin(x * h), 0f, 0f, MathF.Cos(x * h))
             * new Quaternion(0f, 0f, MathF.Sin(z * h), MathF.Cos(z * h));
    }

    // Angles in [0, 360), read back from the rotation matrix.
    public Vector3 eulerAngles
    {
        get
        {
            float sinX = Math.Clamp(2f * (w * x - y * z), -1f, 1f);
            float ax = MathF.Asin(sinX), ay, az;
            if (MathF.Abs(sinX) > 0.99999f)
            {
                // Gimbal lock: Y and Z turn about one axis, so Z is taken as 0.
                float m00 = 1f - 2f * (y * y + z * z), m01 = 2f * (x * y - w * z);
                ay = sinX > 0f ? MathF.Atan2(m01, m00) : MathF.Atan2(-m01, m00);
                az = 0f;
            }
            else
            {
                ay = MathF.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
                az = MathF.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
            }
            return new Vector3(Degrees(ax), Degrees(ay), Degrees(az));
        }
    }

    static float Degrees(float radians)
    {
        float d = radians * 180f / MathF.PI % 360f;
        if (d < 0f) d += 360f;
        return d >= 360f ? d - 360f : d;
    }

    internal Quaternion Inverse() => new(-x, -y, -z, w);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        // v + w*t + q x t, with t = 2 (q x v)
        Vector3 u = new(q.x, q.y, q.z);
        Vector3 t = Cross(u, v) * 2f;
        return v + t * q.w + Cross(u, t);
    }

    static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b) : this(r, g, b, 1f) { }
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static Color white => new(1f, 1f, 1f);
    public static Color black => new(0f, 0f, 0f);
    public static Color gray => new(0.5f, 0.5f, 0.5f);
    public static Color grey => gray;
    public static Color red => new(1f, 0f, 0f);
    public static Color green => new(0f, 1f, 0f);
    public static Color blue => new(0f, 0f, 1f);
    public static Color yellow => new(1f, 0.92f, 0.016f);
    public static Color cyan => new(0f, 1f, 1f);

    public static Color Lerp(Color a, Color b, float t)
    {
        t = Mathf.Clamp01(t);
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

public struct Rect
{
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

}

public static class Mathf
{

    public static float Abs(float f) => MathF.Abs(f);
    public static float Min(float a, float b) => a < b ? a : b;
    public static int Min(int a, int b) => a < b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float Pow(float f, float p) => MathF.Pow(f, p);
    // 1 for zero and positive values.
    public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
    // Halves go to the even number, e.g. 12.5 -> 12.
    public static int RoundToInt(float f) => (int)MathF.Round(f);
}
