using UnityEngine;
using System.Collections;

public class SupplySpawnPoint : MonoBehaviour 
{
    public string prefab;
    private GameObject created;
    public int destroyAfter = -1;
    
	// Use this for initialization
	void Start() 
	{
	
	}
	
	// Update is called once per frame
	void Update() 
	{
	
	}

    /// <summary>
    /// Creates the prefab by resource name on every client. With destroyAfter set to -1 it stays
    /// until something else removes it.
    /// </summary>
    public void Spawn() 
    {
        created = PhotonNetwork.Instantiate( prefab, transform.position, transform.rotation, 0 );
        if (destroyAfter != -1)
        {
            // Each timer destroys the object spawned with it, even if Spawn runs again meanwhile.
            StartCoroutine(dodestroy(destroyAfter));
        }
    }

    IEnumerator dodestroy(int delay)
    {
        GameObject spawned = created;
        yield return new WaitForSeconds(delay);
        PhotonNetwork.Destroy(spawned);
    }
}
