// Stand-in for UnityEngine's textures, sprites, fonts, materials and shaders: plain assets holding their data
// (pixels, colours and textures by property name, shaders by name); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA32,
		ARGB32
	}

	public enum FilterMode
	{
		Point
	}

	public enum RenderTextureFormat
	{
		ARGB32
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; }
	}

	// Pixels are kept row by row from the bottom left, as Unity does.
	public class Texture2D : Texture
	{
		Color32[] pixels = new Color32[0];
		int w, h;

		public Texture2D()
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = Math.Max(0, width);
			h = Math.Max(0, height);
			pixels = new Color32[w * h];
		}

		public override int width { get { return w; } set { } }
		public override int height { get { return h; } set { } }

		public Color GetPixel(int x, int y)
		{
			if (w == 0 || h == 0)
				return Color.clear;
			return pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < w && y < h)
				pixels[y * w + x] = color;
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])pixels.Clone();
		}

		public void SetPixels32(Color32[] colors)
		{
			SetPixels32(0, 0, w, h, colors);
		}

		// Copies a block; pixels outside the texture, or beyond the given array, are left alone.
		public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					int k = j * blockWidth + i, px = x + i, py = y + j;
					if (k < colors.Length && px >= 0 && py >= 0 && px < w && py < h)
						pixels[py * w + px] = colors[k];
				}
			}
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		// There is no screen to read from: the pixels stay as they are.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
		}

		// No image is encoded: nothing reads the bytes back.
		public byte[] EncodeToPNG()
		{
			return new byte[0];
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
			: this(width, height, depth)
		{
		}

		public int antiAliasing { get; set; }

		public void Release()
		{
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; internal set; }
	}

	public class Font : Object
	{
		public Material material { get; set; }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		// Every name finds a shader; the same name gives the same shader.
		public static Shader Find(string name)
		{
			Shader shader;
			if (!shaders.TryGetValue(name ?? "", out shader) || shader == null)
			{
				shader = new Shader();
				shader.name = name;
				shaders[name ?? ""] = shader;
			}
			return shader;
		}
	}

	// Holds colours, floats and textures by property name; "_Color" and "_MainTex" back color and mainTexture.
	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		// The stand-in shaders have every property.
		public bool HasProperty(string name)
		{
			return true;
		}

		public void SetColor(string name, Color value) { colors[name] = value; }
		internal Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : Color.white; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public void SetTexture(string name, Texture value) { textures[name] = value; }
		internal Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
		public void EnableKeyword(string keyword) { }
	}
}
