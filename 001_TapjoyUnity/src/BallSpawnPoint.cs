/*
 * Spawns one networked copy of the named prefab through Photon at this object's position and
 * rotation. It refuses while an earlier copy still exists.
 */
using UnityEngine;
using System.Collections;

public class BallSpawnPoint : MonoBehaviour {

	public string prefab;
	
	// thrown cones/objects
	private GameObject created;
	
	/// <summary>
	/// -1 keeps the spawned object forever. Any other value is the delay in seconds before the
	/// networked destroy.
	/// </summary>
	public int destroyAfter = -1;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Spawn() {
		if (created != null) {
			Debug.Log(prefab + " Already created.");
			return;
		}
		created = PhotonNetwork.Instantiate(prefab, transform.position, transform.rotation, 0);
		if (destroyAfter != -1) {
			StartCoroutine( dodestroy( destroyAfter ) );
		}
	}
	
	IEnumerator dodestroy(int delay) {
		yield return new WaitForSeconds(delay);
		PhotonNetwork.Destroy( created );
	}
	
}
