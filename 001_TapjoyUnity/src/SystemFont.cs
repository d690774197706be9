/*
 * Holds a material made with the "Unlit/Transparent Colored" shader.
 */
using UnityEngine;

public class SystemFont  {
	public Material material = new Material(Shader.Find("Unlit/Transparent Colored"));
}
