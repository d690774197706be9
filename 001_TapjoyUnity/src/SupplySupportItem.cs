/*
 * Pickup item that reports its spawn and collection to GameData and removes itself when a car
 * touches it. Only a hit by the local player's car counts as a collection, and item 0 also shows
 * the +10 nos effect. Any car hit removes the item: the owning client destroys it over the
 * network, others move it far away.
 */
using UnityEngine;

public class SupplySupportItem : MonoBehaviour 
{
    public int item = 0;
    /// <summary>
    /// Fetched in Start and again on collision if still null.
    /// </summary>
    private PhotonView photon;
    
	// Use this for initialization
	void Start() 
	{
        if (photon == null)
            photon = gameObject.GetComponent<PhotonView>();

        GameData.ItemSpawnedAt(transform.position, item);
	}
	
	// Update is called once per frame
	void Update() 
	{
	
	}

    void OnDisable()
    {
        Debug.Log("OnDisable " + gameObject.name);
    }

    void OnDestroy()
    {
        Debug.Log("OnDestroy " + gameObject.name);                                                                                  
    }

    void OnCollisionEnter(Collision collision)
    {
        print("OnCollisionEnter  " + collision);
        CarControl carControl = collision.gameObject.GetComponent<CarControl>();
        if (carControl != null)
        {
            // Collection is credited only on the client whose own car touched the item; remote
            // cars just remove it.
            if(RelayGUIInput.instance != null && RelayGUIInput.instance.CarObject == carControl.gameObject)
            {
                GameData.ItemCollectedAt(transform.position, item);

                if (item == 0)
                    RelayGUIInput.instance.ShowAdd10NosEffect();
            }
           
            if (photon == null)
                photon = gameObject.GetComponent<PhotonView>();

            // Detached from any parent before it is destroyed or moved.
            photon.transform.parent = null;

            if (photon.isMine)
            {
                PhotonNetwork.Destroy(photon);
            }
            else
            {
                // move it off the map until the master handles the destruction
                transform.position = new Vector3(9999,99999,99999);
            }

            
        }
    }
}
