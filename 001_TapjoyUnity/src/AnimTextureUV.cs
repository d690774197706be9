using UnityEngine;

// attach this script to a cloud, sun, or anything you would like to be animated using texture tiling
public class AnimTextureUV : MonoBehaviour {
	
	public int totalFrames = 0; 							// the number of frames you would like this animation to have.	
	public int  uvAnimationTileX = 24; 						//this will define how many tiles (frames) are in a row.
	public int  uvAnimationTileY = 1;						//this will define how many  tiles (frames) are in a column.
	public float framesPerSecond = 10.0f;					// how many frames you would like this animation to play per second.
	/// <summary>
	/// Starting at -1 makes the first tick show frame 0.
	/// </summary>
	public int index = -1;
	private float lastTime;
	
	void Start(){
		// The frame count always comes from the tile grid, overriding the inspector value; 24 x 1
		// gives 24 frames.
		totalFrames = uvAnimationTileX * uvAnimationTileY;
		lastTime = Time.time;
	}
	
	
	// Update is called once per frame
	void Update () 
	{		
		float time = Time.time;
		float dt = time-lastTime;
		
		// At most one frame advances per Update, so a low frame rate delays frames rather than
		// skipping them.
		if ( dt < 1f/framesPerSecond) return;
		lastTime = time;
		
		if(index<totalFrames - 1)
        {
            index++;
        }
		else{
			index = 0;
		}
		
		Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
		// split into horizontal and vertical index
		float uIndex = index % uvAnimationTileX;
		// Integer division gives the row; with 8 x 4 tiles, frame 10 is column 2, row 1, offset
		// (0.25, 0.5).
		float vIndex = index / uvAnimationTileX;
		// build offset
		// v coordinate is the bottom of the image in opengl so we need to invert.
		Vector2 offset = new Vector2(uIndex * size.x, (1.0f - size.y) - vIndex * size.y);
		renderer.material.SetTextureOffset ("_MainTex", offset);
		renderer.material.SetTextureScale  ("_MainTex", size);
	}

	void reset() {
		index = 0;
		lastTime = Time.time;
		Debug.Log("reset tex");
	}
	
	/// <summary>
	/// Update only runs while some camera sees the renderer.
	/// </summary>
	void OnBecameVisible ()
	{
		enabled = true;
	}
	void OnBecameInvisible ()
	{
		enabled = false;
	}
}
