/*
 * Detects when the first car listed by CarMain touches this object, then reports it through a
 * hitHat message to the object named MAIN. It then removes this component, so each trigger reports
 * at most once.
 */
using UnityEngine;

public class HatTrigger : MonoBehaviour
{
	private CarMain carMain;
	public Transform SnowManBase;
	
	
	// Use this for initialization
	void Start()
	{
		carMain = FindObjectOfType(typeof(CarMain)) as CarMain;
		// Looks for the sibling named SnowManBase; while it is null, collisions are ignored.
		SnowManBase = transform.parent.FindChild("SnowManBase");
	}

	void OnCollisionEnter(Collision collision)
	{
        if (!collision.collider.enabled || SnowManBase == null)
        {
            return;
        }

        Debug.Log("Hat collided with " + collision);

		Transform parentTransform = collision.collider.transform.parent;
		// The CarControl is expected two levels above the hit collider, so colliders without a
		// grandparent are skipped.
		Transform rootTransform = parentTransform != null ? parentTransform.parent : null;
		if (rootTransform == null)
		{
			return;
		}

		CarControl carControl = rootTransform.GetComponent<CarControl>();
		if (carControl != null && carMain != null && carMain.Cars[0] == carControl)
		{
			NetworkRigidbody networkRigidbody = rootTransform.GetComponent<NetworkRigidbody>();
			GameObject.Find("MAIN").SendMessage("hitHat", networkRigidbody, SendMessageOptions.DontRequireReceiver);
			// Destroys only this component, not its GameObject, so no further hat hits are sent
			// from it.
			Destroy(this);
		}
	}
}
