/*
 * Moves a car into and out of the football area and switches that player's camera. A car counts
 * only if the trigger collider sits two levels below the object holding its NetworkRigidbody. On
 * entry the local player's camera turns toward the ball, and the car is added once to the shared
 * player list in FootballGameController.Instance. On exit the local player's camera returns to the
 * default view. camControl is looked up in Start and must exist before either camera method does
 * anything.
 */
using UnityEngine;

public class FootballAreaTrigger : MonoBehaviour {

    public CameraControl camControl;

	void Start () 
    {
        camControl = (CameraControl)FindObjectOfType(typeof(CameraControl));
	}
	
	void Update () 
    {
	    
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.collider.transform.parent == null) return; //slightly amusing error fix - static meshes aren't supposed to trigger
        // The car root is the grandparent of the collider's transform, so a collider placed one
        // level deep stops at the next null check.
        Transform t = other.collider.transform.parent.parent;

        if (t == null) return;
        NetworkRigidbody music = t.GetComponent<NetworkRigidbody>();

        if (music == null) return;
        // The camera switch runs before the duplicate check below, so re-entering still points the
        // local camera at the ball.
        if (music.IsMine)
        {
            NetworkBall ball = FindObjectOfType(typeof(NetworkBall)) as NetworkBall;
            if (ball != null)
            {
                BallCam(ball.transform);
            }
        }


        // Players is kept free of duplicates here; a second entry by the same car only logs an
        // error.
        if (FootballGameController.Instance.Players.Contains(music))
        {
            Debug.LogError("Car already playing");
            return;
        }

        FootballGameController.Instance.Players.Add(music);
    }

    void OnTriggerExit(Collider other)
    {

        if (other.collider.transform.parent == null) return;
        Transform t = other.collider.transform.parent.parent;

        if (t == null) return;
        NetworkRigidbody music = t.GetComponent<NetworkRigidbody>();

        if (music == null) return;
        if (music.IsMine)
        {
            NormalCam();
        }

    }

    public void BallCam(Transform ball)
    {
        if (camControl == null)
        {
            return;
        }

        camControl.m_scrSmoothLookAtFromPos.SetTarget(ball);

        // The FST and TPS views are kept as they are; any other view is forced to FST so the
        // look-at target is used.
        if (camControl.m_currCamera != CameraControl.eCam.FST && camControl.m_currCamera != CameraControl.eCam.TPS)
        {
            camControl.SwitchTo(CameraControl.eCam.FST);
        }
    }

    public void NormalCam()
    {
        if (camControl == null)
        {
            return;
        }
        // Clearing the look-at target before switching stops the default camera from following the
        // ball.
        camControl.m_scrSmoothLookAtFromPos.SetTarget(null);

        camControl.SwitchToDefaultCam();

    }
}
