/*
 * Puts the scene parameter "FuraiMaterial" into the first material slot of a mesh renderer when
 * that parameter exists, using this object's own MeshRenderer if none is assigned.
 */
using UnityEngine;

public class LoadSceneSpecificMaterial : MonoBehaviour
{
  public MeshRenderer meshRenderer;
	void Start ()
	{
    if (meshRenderer == null)
    {
      meshRenderer = GetComponent<MeshRenderer>();
    }
	  if (meshRenderer != null && meshRenderer.materials.Length > 0)
	  {
	    if (SceneParameters.ParamExist("FuraiMaterial"))
	    {
	      // Unity returns a copy of the materials array, so it is edited and then assigned back.
	      Material[] cachedMaterials = meshRenderer.materials;
	      cachedMaterials[0] = SceneParameters.ParamValue("FuraiMaterial", ParamError.DebugError) as Material;
	      meshRenderer.materials = cachedMaterials;
	    }
	  }
	}
}
