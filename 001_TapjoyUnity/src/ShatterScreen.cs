/*
 * OnCarHit breaks the object: it swaps in the breakable model, disables the collider and look-at,
 * and plays the sound. With tntEfeect set, it also pushes every car in NetworkRigidbody.all after
 * 0.1 s. Update waits fadeAfter seconds, then fades over fadeTime, raising _FresnelPower on a
 * shared material or darkening per-piece trail colours, and finally destroys the object. Start
 * copies those materials so the fade does not alter the source materials.
 */
using UnityEngine;
using System.Collections;

public class ShatterScreen : MonoBehaviour {
	
	public GameObject shatter, breakableShatter;
	public MeshRenderer[] pieces;
	
	public bool destroyed = false;
	
	private float from = 0.05f;
	private float to = 5f;
	
	public float fadeAfter = 2.5f;
	private float fadeTime = 0.5f;
	
	public float tntForceOnOwner = 1f;
	public float tntForce = 1f;
	public float tntMinRadius = 10f;
	public float tntMaxRadius = 20f;
	
	private Material m;
	
	
	private bool hasTrailRenderer = false;
	private TrailRenderer[] trails;
	
	public bool tntEfeect = false;
	
	private float elapsed1 = 0, elapsed2 = 0;
	
	void Start () {
		
		// The first piece decides the fade mode: trail colours if it has a TrailRenderer,
		// otherwise one shared material copy for all pieces.
		if(pieces.Length > 0){
			if(pieces[0].GetComponent<TrailRenderer>() != null){
				hasTrailRenderer  = true;
				trails = new TrailRenderer[pieces.Length];
			}
		
		
			if(!hasTrailRenderer){
				m = new Material(pieces[0].material);
				if(SceneParameters.Instance.cubmap && m.HasProperty("_Cube"))
					m.SetTexture("_Cube", SceneParameters.Instance.cubmap);
			}
		}
		
		for(int i = 0; i < pieces.Length; i++){
			if(hasTrailRenderer){
				TrailRenderer tr = pieces[i].GetComponent<TrailRenderer>();
				if(tr != null){
					tr.material = new Material(tr.material);
					trails[i] = tr;
				}
			}else{
				pieces[i].material = m;
			}
		}
	}
	
	public void OnCarHit(GameObject car, NetworkRigidbody owner){
		
		// Repeat hits are ignored once destroyed is set.
		if(destroyed) {
			return;
		}

		shatter.SetActive(false);
		breakableShatter.SetActive(true);
		
		collider.enabled = false;
		
		LookAtTheTarget lookat = gameObject.GetComponent<LookAtTheTarget>();
		if(lookat) lookat.enabled = false;
		
		destroyed = true;
		
		audio.Play();
		
		if( tntEfeect ){

		StartCoroutine(pushCars(transform.position, owner, 0.1f));

		}
	}
	
	
	void Update () {
		if(destroyed){
			elapsed1 += Time.deltaTime;
			if(elapsed1 < fadeAfter){
				return;
			}
			
			// rate is this frame's share of the fade, and elapsed2 runs from 0 to 1. With fadeTime
			// 0.5 and 0.02 s frames, each frame adds 0.04, so the fade takes 25 frames.
			float rate = Time.deltaTime/fadeTime;
			elapsed2 += rate;
			
			if(m){
				// Rises linearly from 0.05 when elapsed2 is 0 to 5 when it reaches 1.
				float fresnelPower = from + (to - from)*elapsed2;
				m.SetFloat("_FresnelPower", fresnelPower);
			}
			
			if(hasTrailRenderer){
				
				for(int i = 0; i < trails.Length; i++){
					if(trails[i] == null) continue;
					Color c = trails[i].material.color;
					// Each colour channel drops by rate and stops at 0.
					if(c.r >= rate){
						c.r -= rate;
					}else{
						c.r = 0;
					}
					if(c.g >= rate){
						c.g -= rate;
					}else{
						c.g = 0;
					}
					if(c.b >= rate){
						c.b -= rate;
					}else{
						c.b = 0;
					}
					trails[i].material.color = c;
				}
				
			}
			
			if(elapsed2 >= 1){
				Destroy(gameObject);
			}
		}
	}
	
	IEnumerator pushCars(Vector3 effectPos, NetworkRigidbody owner, float delay){
		
		if(delay > 0){
			yield return new WaitForSeconds(delay);
		}
		
		if(NetworkRigidbody.all != null){

			for(int i = 0; i < NetworkRigidbody.all.Count; i++){
				
				if(NetworkRigidbody.all[i] == null){
					
					Debug.LogError("car is null ");					
					
				}else{
					Vector3 carPos = NetworkRigidbody.all[i].transform.position;
			        Vector3 dir = effectPos - carPos ;
	
			        float dist = dir.magnitude;
			        // Cars within 0.5 of the blast get a downward direction instead of a
			        // normalised near-zero vector.
			        if ( dist < 0.5f ) {
			            dir = Vector3.down;
			        } else {
			            dir.Normalize();
			        }
	
			        Vector3 forcePos = carPos + dir;
			        float forcePower = 0f;
			        if(NetworkRigidbody.all[i] == owner){
			            // The force scales from 0 at tntMaxRadius up to full at tntMinRadius or
			            // closer. With 10/20, a car 15 away gets (20-15)/10 = half.
			            forcePower = Mathf.Clamp(tntMaxRadius - dist, 0, tntMaxRadius - tntMinRadius) 
			            				/ (tntMaxRadius - tntMinRadius) * tntForceOnOwner;
			        }else{
			         	forcePower = Mathf.Clamp(tntMaxRadius - dist, 0, tntMaxRadius - tntMinRadius)
			         				/ (tntMaxRadius - tntMinRadius) * tntForce;
			        }
			        
			        // Up minus the direction to the blast lifts each car and pushes it away. The
			        // force is applied one unit from the car, toward the blast.
			        NetworkRigidbody.all[i].rigidbody.AddForceAtPosition((Vector3.up - dir) * forcePower, forcePos, ForceMode.VelocityChange );
				}
			}
		}
	}
}
