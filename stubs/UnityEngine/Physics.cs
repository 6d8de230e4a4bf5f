// Stand-in for UnityEngine's physics queries: colliders as boxes in their local space (box, mesh bounds), and mesh
// colliders tested triangle by triangle; raycasts nearest first, honouring distance and layer mask; trigger
// enter/exit messages when a trigger's world bounds start or stop overlapping another collider's.
// Rigidbody moves its object by its velocity under gravity (no collisions); LayerMask knows the layer names.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_Collider;

		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return m_Collider; } }
	}

	public static class Physics
	{
		public const int AllLayers = -1;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			RaycastHit[] hits = RaycastAll(ray.origin, ray.direction, float.PositiveInfinity, AllLayers);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return RaycastAll(ray.origin, ray.direction, float.PositiveInfinity, AllLayers);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			return RaycastAll(ray.origin, ray.direction, maxDistance, AllLayers);
		}

		// Every enabled collider of an active object the ray meets within maxDistance, nearest first.
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layermask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			direction = direction.normalized;
			if (direction.sqrMagnitude < 0.5f)
				return hits.ToArray();
			foreach (Collider c in ActiveColliders())
			{
				int layer = c.gameObject.layer;
				if ((layermask & (1 << layer)) == 0)
					continue;
				float distance, leave;
				Vector3 normal;
				if (!c.bounds.RayEntry(origin, direction, out distance, out leave, out normal) || distance > maxDistance)
					continue;
				if (c.Intersect(origin, direction, out distance, out normal) && distance <= maxDistance)
				{
					RaycastHit hit = new RaycastHit();
					hit.m_Collider = c;
					hit.distance = distance;
					hit.point = origin + direction * distance;
					hit.normal = normal;
					hits.Add(hit);
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		static List<Collider> ActiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c != null && c.enabled)
					list.Add(c);
			}
			return list;
		}

		static readonly HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();

		// Called by the engine loop once a frame: sends OnTriggerEnter/OnTriggerExit(Collider other) to both sides
		// when a trigger's world bounds start or stop overlapping another collider's. Pairs whose collider was
		// destroyed, disabled or deactivated are dropped without a message, as Unity does.
		internal static void Step()
		{
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
				body.Move(Time.deltaTime);
			List<Collider> colliders = ActiveColliders();
			Bounds[] bounds = new Bounds[colliders.Count];
			for (int i = 0; i < colliders.Count; i++)
				bounds[i] = colliders[i].bounds;
			HashSet<Collider> alive = new HashSet<Collider>(colliders);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				if (!colliders[i].isTrigger)
					continue;
				for (int j = 0; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (j == i || (b.isTrigger && j < i) || a.gameObject == b.gameObject || !bounds[i].Intersects(bounds[j]))
						continue;
					(Collider, Collider) key = Key(a, b);
					now.Add(key);
					if (!overlaps.Contains(key))
						entered.Add(key);
				}
			}
			List<(Collider, Collider)> exited = new List<(Collider, Collider)>();
			foreach ((Collider, Collider) key in overlaps)
			{
				if (!now.Contains(key) && alive.Contains(key.Item1) && alive.Contains(key.Item2))
					exited.Add(key);
			}
			overlaps.Clear();
			overlaps.UnionWith(now);
			foreach ((Collider a, Collider b) in entered)
				Send("OnTriggerEnter", a, b);
			foreach ((Collider a, Collider b) in exited)
				Send("OnTriggerExit", a, b);
		}

		static (Collider, Collider) Key(Collider a, Collider b)
		{
			return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
		}

		static void Send(string message, Collider a, Collider b)
		{
			if (a != null && b != null)
				a.gameObject.InvokeMessage(message, b);
			if (a != null && b != null)
				b.gameObject.InvokeMessage(message, a);
		}
	}

	// Layer names: the default layer and the ones the game names.
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "Player", "Occluder" };

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(names, layerName);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// The collider's shape as a box in the object's local space.
		internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }

		// World-space axis-aligned box around the collider.
		public Bounds bounds
		{
			get
			{
				Matrix4x4 m = transform.localToWorldMatrix;
				Bounds local = LocalBox;
				Vector3 c = m.MultiplyPoint3x4(local.center), e = local.extents;
				Vector3 ext = new Vector3(
					Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
					Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
					Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
				return new Bounds(c, ext * 2f);
			}
		}

		// Where a ray (direction normalized) enters the shape; rays starting inside hit nothing.
		internal virtual bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			Matrix4x4 w2l = transform.worldToLocalMatrix;
			float tmax;
			Vector3 n;
			bool hit = LocalBox.RayEntry(w2l.MultiplyPoint3x4(origin), w2l.MultiplyVector(direction), out distance, out tmax, out n);
			normal = NormalToWorld(w2l, n);
			return hit && distance >= 0f;
		}

		// A local normal to world space (through the transposed inverse), normalized.
		internal static Vector3 NormalToWorld(Matrix4x4 w2l, Vector3 n)
		{
			return new Vector3(
				w2l.m00 * n.x + w2l.m10 * n.y + w2l.m20 * n.z,
				w2l.m01 * n.x + w2l.m11 * n.y + w2l.m21 * n.z,
				w2l.m02 * n.x + w2l.m12 * n.y + w2l.m22 * n.z).normalized;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
	}

	// Mesh colliders test the mesh's triangles (both faces); without a mesh they act as a unit box.
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public bool convex;

		Mesh ShapeMesh
		{
			get
			{
				if (sharedMesh != null)
					return sharedMesh;
				MeshFilter filter = GetComponent<MeshFilter>();
				return filter != null ? filter.sharedMesh : null;
			}
		}

		internal override Bounds LocalBox
		{
			get
			{
				Mesh mesh = ShapeMesh;
				return mesh != null ? mesh.bounds : base.LocalBox;
			}
		}

		internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			Mesh mesh = ShapeMesh;
			if (mesh == null || mesh.m_Triangles == null || mesh.m_Triangles.Length < 3 || mesh.m_Vertices == null)
				return base.Intersect(origin, direction, out distance, out normal);
			Matrix4x4 w2l = transform.worldToLocalMatrix;
			Vector3 o = w2l.MultiplyPoint3x4(origin), d = w2l.MultiplyVector(direction);
			float tmin, tmax;
			Vector3 n;
			distance = 0f;
			normal = Vector3.zero;
			if (!mesh.bounds.RayEntry(o, d, out tmin, out tmax, out n) || tmax < 0f)
				return false;
			Vector3[] v = mesh.m_Vertices;
			int[] tri = mesh.m_Triangles;
			float best = float.PositiveInfinity;
			Vector3 bestNormal = Vector3.zero;
			const float edge = 1e-5f; // a ray through a shared edge or vertex hits, despite rounding
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				Vector3 v0 = v[tri[i]], e1 = v[tri[i + 1]] - v0, e2 = v[tri[i + 2]] - v0;
				Vector3 p = Vector3.Cross(d, e2);
				float det = Vector3.Dot(e1, p);
				if (Math.Abs(det) < 1e-12f)
					continue;
				float inv = 1f / det;
				Vector3 s = o - v0;
				float u = Vector3.Dot(s, p) * inv;
				if (u < -edge || u > 1f + edge)
					continue;
				Vector3 qv = Vector3.Cross(s, e1);
				float w = Vector3.Dot(d, qv) * inv;
				if (w < -edge || u + w > 1f + edge)
					continue;
				float t = Vector3.Dot(e2, qv) * inv;
				if (t >= 0f && t < best)
				{
					best = t;
					bestNormal = Vector3.Cross(e1, e2);
				}
			}
			if (float.IsPositiveInfinity(best))
				return false;
			distance = best;
			normal = NormalToWorld(w2l, bestNormal);
			if (Vector3.Dot(normal, direction) > 0f)
				normal = -normal;
			return true;
		}
	}

	// The game only changes velocities directly.
	public enum ForceMode
	{
		VelocityChange
	}

	// Each physics step the velocity moves the object and gravity pulls it down; nothing turns.
	public class Rigidbody : Component
	{
		Vector3 velocity;

		internal void Move(float deltaTime)
		{
			velocity += new Vector3(0f, -9.81f, 0f) * deltaTime;
			transform.position += velocity * deltaTime;
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			velocity += force;
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.VelocityChange)
		{
		}
	}
}
