/*
 * Applies a saved look to this object's renderer. The name stored under key is either a "color_"
 * code that sets the material color, or a texture name loaded from Resources. After a change, a
 * parent OnBodyTextureChanged is told the name. Start and OnEnable do this only while Photon is
 * not connected.
 */
using UnityEngine;

public class SetTextureFromPlayerPref : MonoBehaviour
{
	public string key;
	public int materialIndex;
	public string tex;
	void Start()
	{
		if (!PhotonNetwork.connected)
		{
			LoadLocal();
		}
	}
	void OnEnable()
	{
		if (!PhotonNetwork.connected)
		{
			doSet(PlayerPrefsWrapper.GetString(key, string.Empty));
		}
	}

	public void LoadLocal()
	{
		tex = PlayerPrefsWrapper.GetString(key, string.Empty);
		doSet(tex);
	}

	public void doSet(string texName)
	{
		// Skips everything when an AI4EdyVehiclePhysics component is found among the parents.
		if (utiles.GetComponetInParent<AI4EdyVehiclePhysics>(transform))
		{
			return;
		}
		tex = texName;
		if (renderer.material == null) renderer.material = new Material(Shader.Find("Diffuse"));
		if (texName.StartsWith("color_"))
		{
			Color c = GetColorFromString(texName.Substring(6));
			if (tex != string.Empty && renderer && renderer.materials != null && renderer.materials.Length > materialIndex)
			{
				renderer.materials[materialIndex].color = c;
				OnBodyTextureChanged p = GetComponentInParent<OnBodyTextureChanged>();
				if (p != null)
				{
					p.ChangeBodyTo(texName);
				}
			}
		}
		else
		{
			// An empty name or a materialIndex past the end of the materials array leaves the
			// renderer unchanged.
			if (tex != string.Empty && renderer && renderer.materials != null && renderer.materials.Length > materialIndex)
			{
				Texture2D texture = (Texture2D)Resources.Load(TexturesReplacerListData.GetAlternativeTextureName(tex), typeof(Texture2D));
				// A missing resource clears the slot's texture and skips the notification.
				if (texture == null)
				{
					Debug.LogError("Can not find texture " + tex);
					renderer.materials[materialIndex].mainTexture = null;
					return;
				}
				renderer.materials[materialIndex].mainTexture = texture;
				OnBodyTextureChanged p = GetComponentInParent<OnBodyTextureChanged>();
				if (p != null)
				{
					p.ChangeBodyTo(texName);
				}
			}
		}
	}

	private Color GetColorFromString(string input)
	{
		Color c = new Color(0, 0, 0, 0);
		try
		{
			// Reads only the first digit of each hex pair and divides it by 16, so "ff8000" gives
			// 0.9375, 0.5, 0; input shorter than five characters falls to the catch and returns
			// transparent black.
			float r = System.Convert.ToInt32(input.Substring(0, 1), 16) / 16f;
			float g = System.Convert.ToInt32(input.Substring(2, 1), 16) / 16f;
			float b = System.Convert.ToInt32(input.Substring(4, 1), 16) / 16f;
			c = new Color(r, g, b);
		}
		catch
		{
			Debug.LogError("Invalid Color value provided");
		}
		return c;
	}
}
