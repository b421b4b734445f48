// Stand-in for the Unity engine (UnityEngine.dll): vectors, quaternions, Mathf and Color, with
// Unity's conventions (Euler angles applied Z, then X, then Y). Written for this project from its
// callers; not Unity's code. System.Numerics does the quaternion work.
using System;
using SN = System.Numerics;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public override string ToString() { return string.Format("({0:F2}, {1:F2})", x, y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y) : this(x, y, 0) { }
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		internal SN.Vector3 Num { get { return new SN.Vector3(x, y, z); } }
		internal static Vector3 From(SN.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
		public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		SN.Quaternion Num { get { return new SN.Quaternion(x, y, z, w); } }
		static Quaternion From(SN.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			return From(SN.Quaternion.CreateFromAxisAngle(SN.Vector3.Normalize(axis.Num), angle * Mathf.Deg2Rad));
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		public static Quaternion Inverse(Quaternion q) { return From(SN.Quaternion.Inverse(q.Num)); }

		/// <summary>The rotation whose forward (+z) is the given direction, with y kept up.</summary>
		public static Quaternion LookRotation(Vector3 forward)
		{
			// A zero direction gives NaN components here, whereas Unity returns the identity
			// rotation.
			SN.Vector3 f = SN.Vector3.Normalize(forward.Num);
			SN.Vector3 r = SN.Vector3.Cross(SN.Vector3.UnitY, f);
			r = r.LengthSquared() < 1e-10f ? SN.Vector3.UnitX : SN.Vector3.Normalize(r);
			SN.Vector3 u = SN.Vector3.Cross(f, r);
			SN.Matrix4x4 m = new SN.Matrix4x4(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1);
			return From(SN.Quaternion.Normalize(SN.Quaternion.CreateFromRotationMatrix(m)));
		}

		/// <summary>Angles in degrees, 0 to 360, for the Z-X-Y order that Euler uses.</summary>
		public Vector3 eulerAngles
		{
			get
			{
				float m02 = 2 * (x * z + y * w), m22 = 1 - 2 * (x * x + y * y);
				float m10 = 2 * (x * y + z * w), m11 = 1 - 2 * (x * x + z * z), m12 = 2 * (y * z - x * w);
				float ax = (float)Math.Asin(Math.Clamp(-m12, -1f, 1f)) * Mathf.Rad2Deg;
				float ay = (float)Math.Atan2(m02, m22) * Mathf.Rad2Deg;
				float az = (float)Math.Atan2(m10, m11) * Mathf.Rad2Deg;
				return new Vector3(Wrap(ax), Wrap(ay), Wrap(az));
			}
		}

		static float Wrap(float angle)
		{
			angle %= 360;
			if (angle < 0) angle += 360;
			return angle >= 359.9999f ? 0 : angle;
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) { return From(SN.Quaternion.Multiply(a.Num, b.Num)); }
		public static Vector3 operator *(Quaternion q, Vector3 v) { return Vector3.From(SN.Vector3.Transform(v.Num, q.Num)); }
		public override string ToString() { return string.Format("({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w); }
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)(Math.PI / 180);
		public const float Rad2Deg = (float)(180 / Math.PI);
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Clamp01(float f) { return Math.Clamp(f, 0f, 1f); }
		public static float Clamp(float f, float min, float max) { return Math.Clamp(f, min, max); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b) : this(r, g, b, 1) { }
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color Lerp(Color x, Color y, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
		public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}
}
