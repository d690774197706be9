/*
 * For each listed shader name, creates a child object that draws one shared two-sided quad with a
 * new material using that shader. When the scene awakes, every found shader therefore has a
 * renderer using it. Names that Shader.Find cannot resolve make no object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreloadShaders : MonoBehaviour
{
	public List<string>			shaders;
		
	void Awake ()
	{
		Mesh mesh			= new Mesh();
        mesh.name			= "generated rectangle";
        mesh.vertices 		= new Vector3[]
						{
							new Vector3( -1,-1, 0.01f ),
							new Vector3( -1, 1, 0.01f ),
							new Vector3(  1, 1, 0.01f ),
							new Vector3(  1,-1, 0.01f ),
							new Vector3( -1,-1,-0.01f ),
							new Vector3( -1, 1,-0.01f ),
							new Vector3(  1, 1,-0.01f ),
							new Vector3(  1,-1,-0.01f )
						};
		
        mesh.uv 			= new Vector2[]
						{
                            new Vector2( 0, 0 ),
                            new Vector2( 0, 1 ),
                            new Vector2( 1, 1 ),
                            new Vector2( 1, 0 ),
                            new Vector2( 0, 0 ),
                            new Vector2( 0, 1 ),
                            new Vector2( 1, 1 ),
                            new Vector2( 1, 0 ),
						};
		
        // The last two triangles list the same corners in reverse winding, so the quad shows from
        // both sides.
        mesh.triangles 		= new int[]
						{
							0, 1, 2,
							2, 3, 0,

							0, 2, 1,
							2, 0, 3
						};
		
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		
		for( int i = 0; i < shaders.Count; i++ )
		{
			// A name that is not found gives null and is skipped.
			Shader 	shader	= Shader.Find( shaders[ i ] );
			if ( shader == null ) continue;
			
			GameObject go	= new GameObject( shader.name );
			MeshFilter mf	= go.AddComponent<MeshFilter>();
			
			// One mesh instance is shared by every child object.
			mf.mesh 			= mesh;
			
			Material material	= new Material( shader );
			
			MeshRenderer mr		= go.AddComponent<MeshRenderer>();
			
			
			mr.material			= material;
		
			go.transform.parent	= this.transform;
	
			go.transform.localPosition	= Vector3.zero;
			go.transform.localScale		= Vector3.one;
		}
	}
}
