using UnityEngine;

/// <summary>
/// The driver seated in the car. Init dresses it: each texture, loaded from Resources by its name,
/// goes on the renderer of its part, the children "Body", "Face", "Helmet" and "Flag"; an empty name
/// leaves that part as it is.
/// </summary>
public class PrepareRacer : MonoBehaviour
{
	public void Init(string body, string face, string helmet, string flag)
	{
		Dress("Body", body);
		Dress("Face", face);
		Dress("Helmet", helmet);
		Dress("Flag", flag);
	}

	void Dress(string part, string texture)
	{
		if (string.IsNullOrEmpty(texture))
			return;
		Renderer partRenderer = utiles.findChildByName<Renderer>(gameObject, part);
		if (partRenderer != null)
			partRenderer.material.mainTexture = (Texture2D)Resources.Load(texture, typeof(Texture2D));
	}
}
