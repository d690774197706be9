using UnityEngine;

/// <summary>
/// Gives the reflective materials of this object's renderer the level's cubemap (SceneParameters.cubmap).
/// </summary>
public class CubemapSetter : MonoBehaviour
{
	public void AssignCubemap()
	{
		Cubemap cube = SceneParameters.Instance.cubmap;
		if (cube == null || renderer == null)
			return;
		foreach (Material m in renderer.materials)
			if (m != null && m.HasProperty("_Cube"))
				m.SetTexture("_Cube", cube);
	}
}
