// Stand-in for UnityEngine's Mathf and Random: float helpers, and a seeded deterministic generator of our own
// (a 32-bit counter state mixed into each output, so reading Random.seed and setting it back resumes the sequence).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		// Rounding as in .NET's default (halves go to the even number), as Unity does.
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }

		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

		// Critically damped spring towards target (angular frequency 2 / smoothTime), solved exactly for one step;
		// the distance taken into account is limited to maxSpeed * smoothTime, and the target is never overshot.
		internal static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Max(0.0001f, smoothTime);
			double omega = 2.0 / smoothTime;
			double limit = (double)maxSpeed * smoothTime;
			double x0 = Math.Max(-limit, Math.Min(limit, current - target));
			double v0 = currentVelocity, k = v0 + omega * x0, e = Math.Exp(-omega * deltaTime);
			double x = (x0 + k * deltaTime) * e;
			double v = (v0 - omega * k * deltaTime) * e;
			float result = (float)(current - x0 + x);
			if ((target - current > 0f) == (result > target) && current != target)
			{
				currentVelocity = 0f;
				return target;
			}
			currentVelocity = (float)v;
			return result;
		}

		// Smooth 2D gradient noise in [0, 1], the same value for the same (x, y).
		public static float PerlinNoise(float x, float y)
		{
			int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y);
			float xf = x - xi, yf = y - yi;
			float u = Fade(xf), v = Fade(yf);
			float n00 = Gradient(xi, yi, xf, yf), n10 = Gradient(xi + 1, yi, xf - 1f, yf);
			float n01 = Gradient(xi, yi + 1, xf, yf - 1f), n11 = Gradient(xi + 1, yi + 1, xf - 1f, yf - 1f);
			float n = n00 + (n10 - n00) * u + ((n01 + (n11 - n01) * u) - (n00 + (n10 - n00) * u)) * v;
			return Clamp01(0.5f + n * 0.7071f);
		}

		static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }

		static float Gradient(int ix, int iy, float dx, float dy)
		{
			uint h = Random.Mix((uint)ix * 0x8DA6B343u ^ (uint)iy * 0xD8163841u);
			double angle = (h & 0xFFFF) / 65536.0 * 2.0 * Math.PI;
			return (float)(Math.Cos(angle) * dx + Math.Sin(angle) * dy);
		}
	}

	public static class Random
	{
		static uint state = 1;

		// The generator's whole state: setting it back restores the sequence from that point.
		public static int seed
		{
			get { return (int)state; }
			set { state = (uint)value; }
		}

		internal static uint Mix(uint z)
		{
			z ^= z >> 16;
			z *= 0x85EBCA6Bu;
			z ^= z >> 13;
			z *= 0xC2B2AE35u;
			z ^= z >> 16;
			return z;
		}

		static uint Next()
		{
			state += 0x9E3779B9u;
			return Mix(state);
		}

		// A number in [0, 1], both ends included.
		public static float value { get { return (float)(Next() / (double)uint.MaxValue); } }

		// A float in [min, max], both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// An int in [min, max), max excluded (min when they are equal).
		public static int Range(int min, int max)
		{
			long span = (long)max - min;
			if (span == 0)
				return min;
			if (span > 0)
				return (int)(min + (long)(Next() % (ulong)span));
			return (int)(min - (long)(Next() % (ulong)(-span)));
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = value * 2f - 1f;
				float a = value * 2f * Mathf.PI;
				float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
				return new Vector3(r * (float)Math.Cos(a), r * (float)Math.Sin(a), z);
			}
		}

		// A uniformly distributed rotation.
		public static Quaternion rotation
		{
			get
			{
				double u1 = value, u2 = value * 2.0 * Math.PI, u3 = value * 2.0 * Math.PI;
				double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
