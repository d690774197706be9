// NGUI replacement (NGUI 2.x widgets): widgets keep what is set on them (colour, text, sprite, material) and measure their text; nothing is drawn.
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	// Size in local units, before the transform's scale: a plain widget is one unit square.
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	// Nothing is drawn, so there is no geometry to rebuild.
	public virtual void MarkAsChanged() { }

	// Puts the widget on whole pixels: position and size (the scale) are rounded.
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		transform.localPosition = pos;
		Vector3 scale = transform.localScale;
		scale.x = Mathf.Max(1f, Mathf.Round(scale.x));
		scale.y = Mathf.Max(1f, Mathf.Round(scale.y));
		transform.localScale = scale;
	}

	// Width and height are the transform's scale; these keep the height (or width) and fit the
	// other to the shape of what the widget shows.
	public void ChangeWidthToAspectRatio()
	{
		float ratio = AspectRatio();
		if (ratio <= 0f) return;
		Vector3 scale = transform.localScale;
		scale.x = scale.y * ratio;
		transform.localScale = scale;
	}

	public void ChangeHeightToAspectRatio()
	{
		float ratio = AspectRatio();
		if (ratio <= 0f) return;
		Vector3 scale = transform.localScale;
		scale.y = scale.x / ratio;
		transform.localScale = scale;
	}

	// Width over height of the content; 0 when it has no shape.
	protected virtual float AspectRatio()
	{
		Vector2 size = relativeSize;
		return size.y > 0f ? size.x / size.y : 0f;
	}
}

public class UILabel : UIWidget
{
	// Average glyph width, as a fraction of the line height.
	const float GlyphWidth = 0.5f;
	static readonly Regex colourCode = new Regex(@"\[([0-9A-Fa-f]{6}|-)\]");

	public string text = string.Empty;
	public Color effectColor = Color.black;
	public bool mFixArabic;

	// One unit high per line, GlyphWidth wide per character of the longest line; colour codes
	// ([rrggbb] and [-]) take no room.
	public override Vector2 relativeSize
	{
		get
		{
			string[] lines = colourCode.Replace(text ?? string.Empty, string.Empty).Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Mathf.Max(longest, line.TrimEnd('\r').Length);
			return new Vector2(longest * GlyphWidth, lines.Length);
		}
	}
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UISlicedSprite : UISprite
{
}

public class UITexture : UIWidget
{
	// The material each texture widget made for itself, so that setting one widget's texture
	// leaves copies of it (which share the material they were copied with) alone.
	static readonly ConditionalWeakTable<UITexture, Material> ownMaterials = new ConditionalWeakTable<UITexture, Material>();

	public Material material = new Material((Shader)null);

	public Texture mainTexture
	{
		get { return material != null ? material.mainTexture : null; }
		set
		{
			Material own;
			if (!ownMaterials.TryGetValue(this, out own) || own != material)
			{
				own = material != null ? new Material(material) : new Material((Shader)null);
				ownMaterials.AddOrUpdate(this, own);
				material = own;
			}
			own.mainTexture = value;
		}
	}

	protected override float AspectRatio()
	{
		Texture tex = mainTexture;
		return tex != null && tex.height > 0 ? (float)tex.width / tex.height : base.AspectRatio();
	}
}
