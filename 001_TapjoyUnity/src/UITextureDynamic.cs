using UnityEngine;

/// <summary>
/// A texture widget that loads its texture from Resources by file name.
/// </summary>
public class UITextureDynamic : UITexture
{
	string file = string.Empty;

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
			mainTexture = Resources.Load(value, typeof(Texture2D)) as Texture2D;
		}
	}
}
