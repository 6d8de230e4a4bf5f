// Stand-in for UnityEngine's Camera (projection maths from the camera's transform, field of view or orthographic
// size, clip planes and the screen or target texture size; Render draws nothing), GeometryUtility's frustum tests
// and Gizmos (nothing is drawn).
using System;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox,
		SolidColor
	}

	public enum DepthTextureMode
	{
		None,
		Depth
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public CameraClearFlags clearFlags;
		public Color backgroundColor;
		public DepthTextureMode depthTextureMode;
		public RenderTexture targetTexture;

		static Camera cachedMain;
		static int cachedFrame = -1;

		// The first enabled camera of an active object tagged "MainCamera" (looked up once a frame).
		public static Camera main
		{
			get
			{
				if (cachedFrame == Time.frameCount && cachedMain != null && cachedMain.enabled)
					return cachedMain;
				cachedMain = null;
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (c != null && c.enabled && c.gameObject.tag == "MainCamera")
					{
						cachedMain = c;
						break;
					}
				}
				cachedFrame = Time.frameCount;
				return cachedMain;
			}
		}

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

		public void Render()
		{
		}

		// Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
		float HalfHeight { get { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		// Viewport (0..1 across the view, z = distance along the view direction) from a world point.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight, w = h * aspect;
			if (!orthographic)
			{
				if (Math.Abs(p.z) < 1e-12f)
					return new Vector3(0.5f, 0.5f, 0f);
				h *= p.z;
				w *= p.z;
			}
			return new Vector3(0.5f + 0.5f * p.x / w, 0.5f + 0.5f * p.y / h, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight, w = h * aspect;
			if (!orthographic)
			{
				h *= position.z;
				w *= position.z;
			}
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * w, (position.y - 0.5f) * 2f * h, position.z);
			return transform.position + transform.rotation * local;
		}

		// Screen pixels (origin bottom left) from a world point; z = distance along the view direction.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewport(position));
		}

		Vector3 ScreenToViewport(Vector3 position)
		{
			return new Vector3(position.x / Math.Max(1, pixelWidth), position.y / Math.Max(1, pixelHeight), position.z);
		}

		// Ray from the near plane through a screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewport(position);
			v.z = nearClipPlane;
			Vector3 origin = ViewportToWorldPoint(v);
			Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, direction);
		}
	}

	public static class GeometryUtility
	{
		// The six planes of the camera's view (left, right, bottom, top, near, far), normals pointing inwards.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			float n = camera.nearClipPlane, f = camera.farClipPlane;
			Vector3 n00 = camera.ViewportToWorldPoint(new Vector3(0f, 0f, n)), n10 = camera.ViewportToWorldPoint(new Vector3(1f, 0f, n));
			Vector3 n01 = camera.ViewportToWorldPoint(new Vector3(0f, 1f, n)), n11 = camera.ViewportToWorldPoint(new Vector3(1f, 1f, n));
			Vector3 f00 = camera.ViewportToWorldPoint(new Vector3(0f, 0f, f)), f10 = camera.ViewportToWorldPoint(new Vector3(1f, 0f, f));
			Vector3 f01 = camera.ViewportToWorldPoint(new Vector3(0f, 1f, f));
			Vector3 inside = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, (n + f) * 0.5f));
			Plane[] planes =
			{
				new Plane(n00, n01, f00),
				new Plane(n10, f10, n11),
				new Plane(n00, f00, n10),
				new Plane(n01, n11, f01),
				new Plane(n00, n10, n01),
				new Plane(f00, f01, f10)
			};
			for (int i = 0; i < planes.Length; i++)
			{
				if (planes[i].GetDistanceToPoint(inside) < 0f)
					planes[i] = new Plane(-planes[i].normal, -planes[i].distance);
			}
			return planes;
		}

		// False when the box lies wholly outside one of the planes.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center, e = bounds.extents;
			foreach (Plane p in planes)
			{
				float r = Math.Abs(p.normal.x) * e.x + Math.Abs(p.normal.y) * e.y + Math.Abs(p.normal.z) * e.z;
				if (p.GetDistanceToPoint(c) < -r)
					return false;
			}
			return true;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawSphere(Vector3 center, float radius)
		{
		}
	}
}
