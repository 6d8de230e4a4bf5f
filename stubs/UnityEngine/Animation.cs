// Stand-in for UnityEngine's legacy Animation component (every clip name is accepted, nothing plays or moves, and
// nobody reads a clip's state back), AnimationCurve (Hermite between keyframes, clamped at the ends) and Gradient
// (linear between keys).
using System;

namespace UnityEngine
{
	public enum PlayMode
	{
		StopAll
	}

	public class AnimationState
	{
		public bool enabled;
		public float time;
		public float weight;
	}

	public class Animation : Behaviour
	{
		public AnimationState this[string name]
		{
			get { return new AnimationState(); }
		}

		public bool Play(string animation)
		{
			return true;
		}

		public bool Play(string animation, PlayMode mode)
		{
			return true;
		}

		public void Sample()
		{
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
	}

	// keys is a public field so JSON fills it (each key: time, value, inTangent, outTangent).
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		public int length { get { return keys == null ? 0 : keys.Length; } }

		public Keyframe this[int index] { get { return keys[index]; } }

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time > b.time)
					continue;
				float dt = b.time - a.time;
				if (dt <= 0f)
					return b.value;
				float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
				return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
					+ (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;
	}

	// colorKeys and alphaKeys are public fields so JSON fills them; no keys means white, opaque.
	[Serializable]
	public class Gradient
	{
		public GradientColorKey[] colorKeys = new GradientColorKey[0];
		public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			if (colorKeys != null && colorKeys.Length > 0)
			{
				GradientColorKey[] k = colorKeys;
				c = k[0].color;
				for (int i = 0; i < k.Length; i++)
				{
					if (time <= k[i].time)
					{
						c = i == 0 ? k[0].color : Color.Lerp(k[i - 1].color, k[i].color, (time - k[i - 1].time) / Math.Max(1e-6f, k[i].time - k[i - 1].time));
						break;
					}
					c = k[i].color;
				}
			}
			c.a = 1f;
			if (alphaKeys != null && alphaKeys.Length > 0)
			{
				GradientAlphaKey[] k = alphaKeys;
				c.a = k[0].alpha;
				for (int i = 0; i < k.Length; i++)
				{
					if (time <= k[i].time)
					{
						c.a = i == 0 ? k[0].alpha : Mathf.Lerp(k[i - 1].alpha, k[i].alpha, (time - k[i - 1].time) / Math.Max(1e-6f, k[i].time - k[i - 1].time));
						break;
					}
					c.a = k[i].alpha;
				}
			}
			return c;
		}
	}
}
