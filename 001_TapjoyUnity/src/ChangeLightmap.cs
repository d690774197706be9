/*
 * When enabled, switches the scene to alternative lighting. It enables night grass and disables
 * day grass under a 'euro2016' object. Then, if the scene has lightmaps, it loads from Resources
 * and applies a replacement far lightmap for index 0, new light probes and a new cubemap. Each
 * replacement is skipped when its name is empty or the resource fails to load. A new cubemap is
 * stored in SceneParameters and pushed to every CubemapSetter.
 */
using UnityEngine;

public class ChangeLightmap : MonoBehaviour {
	public string newLightmap;
	public string newProps;
	public string cubeMap;
	public LightmapData[] lightmaps;

	// Use this for initialization
	void Start () {
		if (LightmapSettings.lightmaps == null || LightmapSettings.lightmaps.Length == 0)
		{
			return;
		}
		
		lightmaps = LightmapSettings.lightmaps;
	}

	void updateGrassInScene() {
		GameObject grassObj = GameObject.Find("euro2016");
		if (grassObj != null) {
			utiles.enableChildrenByName(grassObj.transform, true, "grass_night");
			utiles.enableChildrenByName(grassObj.transform, false, "grass_day");
		}
	}

	void OnEnable() {
		updateGrassInScene ();

		if (LightmapSettings.lightmaps == null || LightmapSettings.lightmaps.Length < 1)
		{
			return;
		}
		
		if (!string.IsNullOrEmpty (newLightmap)) {
			Texture2D newLightMap = Resources.Load<Texture2D>(newLightmap);

			if (newLightMap != null) {
				LightmapData[] tdata = LightmapSettings.lightmaps;
				tdata[0].lightmapFar = newLightMap;				
				LightmapSettings.lightmaps = tdata;
			}
		}
		
		if (!string.IsNullOrEmpty(newProps))
		{
			LightProbes newProbe = Resources.Load<LightProbes>(newProps);

			if (newProbe != null)
			{
				LightmapSettings.lightProbes = newProbe;
			}
		}

		if (!string.IsNullOrEmpty(cubeMap))
		{
			Cubemap newCube = Resources.Load<Cubemap>(cubeMap);
			
			if (newCube != null)
			{
				SceneParameters.Instance.cubmap = newCube;

				CubemapSetter[] mapSetters = FindObjectsOfType<CubemapSetter>();
				foreach (CubemapSetter mapSetter in mapSetters)
				{
					mapSetter.AssignCubemap();
				}
			}
		}
	}
}
