// Stand-in for UnityEngine's renderers, lights, projectors, text meshes and the render/quality settings: plain holders
// of their values, nothing is drawn.
using System;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public enum AmbientMode
	{
		Skybox = 0,
		Trilight = 1,
		Flat = 3,
		Custom = 4
	}

	public enum ShadowCastingMode
	{
		Off,
		On,
		TwoSided,
		ShadowsOnly
	}
}

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public bool receiveShadows = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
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
		Spot,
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
		Linear = 1,
		Exponential,
		ExponentialSquared
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static float ambientIntensity { get; set; } = 1f;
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

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			current = Mathf.Clamp(index, 0, levels.Length - 1);
		}
	}
}
