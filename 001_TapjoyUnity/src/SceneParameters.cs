using UnityEngine;

/// <summary>
/// Settings of the level loaded, read by its scripts: named parameters, each a colour (the dirt
/// colour of "Snow" or "Sand") or an asset (the "FuraiMaterial"), a name alone being a flag
/// ("NoTyreBurst"); and the level's reflection cubemap.
/// </summary>
public class SceneParameters : MonoBehaviour
{
	[System.Serializable]
	public class Param
	{
		public string name;
		public Color color = Color.white;
		public Object asset;
	}

	public Param[] parameters = new Param[0];
	public Cubemap cubmap;

	static SceneParameters instance;

	/// <summary>The level's parameters; a level without any gets an empty set.</summary>
	public static SceneParameters Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(SceneParameters)) as SceneParameters;
				if (instance == null)
					instance = new GameObject("SceneParameters").AddComponent<SceneParameters>();
			}
			return instance;
		}
	}

	static Param Find(string name)
	{
		foreach (Param p in Instance.parameters)
			if (p != null && p.name == name)
				return p;
		return null;
	}

	public static bool ParamExist(string name)
	{
		return Find(name) != null;
	}

	/// <summary>The parameter's asset, or else its colour; null when the level has no such parameter.</summary>
	public static object ParamValue(string name, ParamError onMissing = ParamError.None)
	{
		Param p = Find(name);
		if (p == null)
		{
			if (onMissing == ParamError.DebugError)
				Debug.LogError("Scene parameter " + name + " is missing");
			return null;
		}
		if (p.asset != null)
			return p.asset;
		return p.color;
	}
}
