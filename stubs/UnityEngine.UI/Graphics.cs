// Stand-in for UnityEngine.UI's graphics (Graphic, MaskableGraphic, Image, RawImage, Text): they hold their values
// (colour, material, sprite, fill, texture, text, font, size, alignment); nothing is drawn.
// Serialized fields are named after the property with a leading underscore ("_text", "_color", "_sprite" …).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		static Material defaultMaterial;

		[SerializeField] Color _color = Color.white;
		[SerializeField] Material _material;

		public Color color
		{
			get { return _color; }
			set { _color = value; }
		}

		// With no material of its own a graphic shows the UI's shared default one, as in Unity.
		public virtual Material material
		{
			get
			{
				if (_material != null)
					return _material;
				if (defaultMaterial == null)
					defaultMaterial = new Material();
				return defaultMaterial;
			}
			set { _material = value; }
		}

		// The object's transform, which [RequireComponent] made a RectTransform.
		public RectTransform rectTransform
		{
			get
			{
				RectTransform rt = transform as RectTransform;
				return rt != null ? rt : gameObject.AddComponent<RectTransform>();
			}
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite _sprite;
		[SerializeField] float _fillAmount = 1f;

		public Sprite sprite
		{
			get { return _sprite; }
			set { _sprite = value; }
		}

		public float fillAmount
		{
			get { return _fillAmount; }
			set { _fillAmount = Math.Clamp(value, 0f, 1f); }
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture _texture;

		public Texture texture
		{
			get { return _texture; }
			set { _texture = value; }
		}
	}

	public class Text : MaskableGraphic
	{
		static Font defaultFont;

		[SerializeField] string _text = "";
		[SerializeField] Font _font;
		[SerializeField] int _fontSize;
		[SerializeField] TextAnchor _alignment;

		public string text
		{
			get { return _text; }
			set { _text = value ?? ""; }
		}

		// A label made without a font gets the built-in default font, shared by all such labels (a blank asset here).
		public Font font
		{
			get
			{
				if (_font != null)
					return _font;
				if (defaultFont == null)
					defaultFont = new Font { material = new Material() };
				return defaultFont;
			}
			set { _font = value; }
		}

		public int fontSize
		{
			get { return _fontSize; }
			set { _fontSize = value; }
		}

		public TextAnchor alignment
		{
			get { return _alignment; }
			set { _alignment = value; }
		}
	}
}
