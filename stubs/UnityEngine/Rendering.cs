// Stand-in for UnityEngine's renderers, lights, projectors, text meshes and the render/quality settings: plain holders
// of their values, nothing is drawn.
using System;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public enum AmbientMode
	{
		Flat
	}

	public enum ShadowCastingMode
	{
		Off,
		On
	}
}

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public bool receiveShadows;
		public ShadowCastingMode shadowCastingMode;
		[NonSerialized]
		Material ownMaterial;

		// This renderer's own copy of its material, made on first use (a blank material when there is none).
		public Material material
		{
			get
			{
				if (ownMaterial == null || ownMaterial != sharedMaterial)
				{
					sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
					ownMaterial = sharedMaterial;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				ownMaterial = value;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public enum LightType
	{
		Directional,
		Point
	}

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
	}

	public class Projector : Behaviour
	{
	}

	public enum FogMode
	{
		Linear
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; }
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static AmbientMode ambientMode { get; set; }
		public static Color ambientLight { get; set; }
		public static float ambientIntensity { get; set; }
	}

	// Unity's default quality levels; the current one is only remembered.
	public static class QualitySettings
	{
		static readonly string[] levels = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int current = 3;

		public static string[] names { get { return (string[])levels.Clone(); } }

		public static int GetQualityLevel()
		{
			return current;
		}

		public static void SetQualityLevel(int index)
		{
			SetQualityLevel(index, true);
		}

		/// <summary>
		/// applyExpensiveChanges is ignored here and only the clamped index is kept, unlike Unity,
		/// where it decides whether costly changes such as anti-aliasing are applied at once.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			current = Mathf.Clamp(index, 0, levels.Length - 1);
		}
	}
}
