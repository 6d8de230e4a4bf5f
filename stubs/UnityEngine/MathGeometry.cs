// Stand-in for UnityEngine's Rect, Bounds (axis-aligned box), Plane and Ray: plain geometry structs.
using System;

namespace UnityEngine
{
	// x, y, width and height are public fields so JSON fills them.
	[Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMin { get { return x; } }
		public float yMin { get { return y; } }

		// Only x and y count.
		public bool Contains(Vector3 point)
		{
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
	}

	[Serializable]
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public bool Intersects(Bounds other)
		{
			Vector3 lo = min, hi = max, olo = other.min, ohi = other.max;
			return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
		}

		public void Encapsulate(Vector3 point)
		{
			Vector3 lo = Vector3.Min(min, point), hi = Vector3.Max(max, point);
			extents = (hi - lo) * 0.5f;
			center = lo + extents;
		}

		// Where the line origin + t * direction enters (tmin) and leaves (tmax) the box, with the face normal at the
		// entry; false when it misses the box or the box lies behind the origin.
		internal bool RayEntry(Vector3 origin, Vector3 direction, out float tmin, out float tmax, out Vector3 normal)
		{
			Vector3 lo = min, hi = max;
			tmin = float.NegativeInfinity;
			tmax = float.PositiveInfinity;
			normal = Vector3.zero;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				float o = origin[i], d = direction[i];
				if (Math.Abs(d) < 1e-12f)
				{
					if (o < lo[i] || o > hi[i])
						return false;
					continue;
				}
				float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d, s = -1f;
				if (t1 > t2)
				{
					float t = t1;
					t1 = t2;
					t2 = t;
					s = 1f;
				}
				if (t1 > tmin)
				{
					tmin = t1;
					axis = i;
					sign = s;
				}
				tmax = Math.Min(tmax, t2);
			}
			if (axis < 0 || tmin > tmax || tmax < 0f)
				return false;
			normal[axis] = sign;
			return true;
		}
	}

	[Serializable]
	public struct Plane
	{
		public Vector3 normal;
		public float distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normal = inNormal.normalized;
			distance = -Vector3.Dot(normal, inPoint);
		}

		public Plane(Vector3 inNormal, float d)
		{
			normal = inNormal.normalized;
			distance = d;
		}

		public Plane(Vector3 a, Vector3 b, Vector3 c)
			: this(Vector3.Cross(b - a, c - a), a)
		{
		}

		public float GetDistanceToPoint(Vector3 point)
		{
			return Vector3.Dot(normal, point) + distance;
		}

		// Distance along the ray to the plane; false when parallel or when the plane is behind the ray.
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, normal);
			float ndot = -Vector3.Dot(ray.origin, normal) - distance;
			if (Math.Abs(vdot) < 1e-12f)
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}

	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin { get { return m_Origin; } }
		public Vector3 direction { get { return m_Direction; } }

		public Vector3 GetPoint(float distance)
		{
			return m_Origin + m_Direction * distance;
		}
	}
}
