/*
 * Declares inspector slots for body, face, helmet and flag transforms, their texture-name lists,
 * current texture names and skinned mesh renderers; its only behaviour is Start, which logs an
 * error and destroys the game object it sits on.
 */
using UnityEngine;

public class DriverSelector2 : MonoBehaviour {
	
	#region Body vars
	public Transform body;
	
	public string[] body_textures;
	#endregion
	#region Face vars
	public Transform face;
	
	public string[] face_textures;
	#endregion
	#region Helmet vars
	public Transform helmet;
	
	public string[] helmet_textures;
	#endregion
	#region Team vars
	public Transform flag;
	
	public string[] flag_textures;
	#endregion
	
	string current_body_texture;
	string current_face_texture;
	string current_helmet_texture;
	string current_flag_texture;
	
	#region Privates
	SkinnedMeshRenderer bodyMesh;
	SkinnedMeshRenderer faceMesh;
	SkinnedMeshRenderer helmetMesh;
	SkinnedMeshRenderer flagMesh;
	#endregion
	
	void Start()
	{
		Debug.LogError("Is this used ---------------------");
		Destroy(gameObject);
		
	}
}
