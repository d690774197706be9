using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A texture widget that loads its texture from Resources by file name.
/// </summary>
public class UITextureDynamic : UITexture
{
	string file = string.Empty;
	// Shown while no file is set.
	public string defaultFile = string.Empty;
	// The texture corners drawn (a part of an atlas), when set.
	public List<Vector2> uv = new List<Vector2>();

	public Color TextureColor
	{
		get
		{
			return color;
		}
		set
		{
			color = value;
		}
	}

	public string File
	{
		get
		{
			return file;
		}
		set
		{
			file = value;
			string shown = string.IsNullOrEmpty(value) ? defaultFile : value;
			mainTexture = string.IsNullOrEmpty(shown) ? null : Resources.Load(shown, typeof(Texture2D)) as Texture2D;
		}
	}

	public void SetEnabled(bool value)
	{
		enabled = value;
	}
}
