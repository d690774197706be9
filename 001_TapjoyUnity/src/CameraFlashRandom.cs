using UnityEngine;

// this script toggels a lensflare on and off randomly.
// attach to light
public class CameraFlashRandom : MonoBehaviour {
	float nextSoundChange;
	public float OffStart = 10f;
	public float OffLength = 10.0f;
	public float OnStart = 1f;
	public float OnLength = 1.0f;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	/// <summary>
	/// Each toggle schedules the next one: on lasts OnStart to OnStart+OnLength seconds and off
	/// lasts OffStart to OffStart+OffLength, so 10 to 20 s off by default.
	/// </summary>
	void Update () 
	{		
		if (Time.time > nextSoundChange)
		{
			// toggle
			LensFlare flare = GetComponent<LensFlare>();
			if (flare)
			{
				flare.enabled = !flare.enabled;
				
				if (flare.enabled) {
					nextSoundChange = Time.time + UnityEngine.Random.Range(OnStart, OnStart + OnLength);
				}
				else
				{
					nextSoundChange = Time.time + UnityEngine.Random.Range(OffStart, OffStart + OffLength);
				}
			}
			else	// just use the light as a failback
			{
				// The Light uses the same on and off timing as the flare.
				gameObject.light.enabled = !gameObject.light.enabled;
				
				if (gameObject.light.enabled) {
					nextSoundChange = Time.time + UnityEngine.Random.Range(OnStart, OnStart + OnLength);
				}
				else
				{
					nextSoundChange = Time.time + UnityEngine.Random.Range(OffStart, OffStart + OffLength);
				}
			}
			
			
		}
	}
}
