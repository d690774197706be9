/*
 * Each LateUpdate, after the target has moved, this object is set to the target's rotation and
 * placed at a fixed world offset from it: distance along both x and z, and height above.
 */
using UnityEngine;

public class CamLookAtTarget : MonoBehaviour
{
    public Transform target;
    public float distance = 10.0f;
    public float height = 5.0f;
    
    void Start () 
	{	
	}

    void LateUpdate()
    {
        if (!target)
            return;
        transform.rotation = target.rotation;
        transform.position = new Vector3(target.transform.position.x + distance, target.transform.position.y + height, target.transform.position.z + distance);
    }
}
