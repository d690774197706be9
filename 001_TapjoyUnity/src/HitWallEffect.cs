/*
 * Plays the Effect prefab where a ball hits this object, and removes it after Period seconds.
 */
using UnityEngine;

public class HitWallEffect : MonoBehaviour {
	
	public GameObject Effect;
    public float Period;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnCollisionEnter(Collision c)
	{
		NetworkBall ball = c.gameObject.GetComponent<NetworkBall>();
		if(ball != null)
		{
			GameObject go = (GameObject) GameObject.Instantiate(Effect);
			go.transform.position = c.contacts[0].point;
			// The effect's up axis is set to the contact normal, so it faces out of the surface
			// that was hit.
			go.transform.up = c.contacts[0].normal;
            Destroy(go, Period);
		}
	}
}
