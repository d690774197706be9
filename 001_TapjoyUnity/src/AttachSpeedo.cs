/*
 * Feeds the car's speed and engine revs to a speedometer GUI found in its children. Start has two
 * early exits. An AI-driven car gets its number plates linked and the component removes itself. On
 * a networked car this client does not own, the component disables itself. Otherwise Start caches
 * the speedometer and the car sound. Update works out speed each frame from the rigidbody velocity
 * and writes it, with RPM, to the dial.
 */
using UnityEngine;

public class AttachSpeedo : MonoBehaviour
{
    speedMeterGUI speedoMeter;
    CarSound carSound;
    public float speed;
    
    void CleanNumberPlates()
    {
        // Each plate marker under this car is destroyed along with its parent's collider, so no
        // plate collision is left behind.
        FocusAreaClass[] fPlates = this.gameObject.GetComponentsInChildren<FocusAreaClass>();
        for (int i = 0; i < fPlates.Length; i++)
        {
            Collider collider = fPlates[i].transform.parent.collider;
            if(collider)
                Destroy(collider);
            
            DestroyObject(fPlates[i].gameObject);
        }    
    }
    
    void Start()
    {
        if (GetComponent<AI4EdyVehiclePhysics>())
        {
            NumbersPlatesPrefabs fPlates = FindObjectOfType(typeof(NumbersPlatesPrefabs)) as NumbersPlatesPrefabs;
            if (fPlates)
            {
                fPlates.LinkToCar(this.gameObject, "Abu Dhabi", "F", "21997");
            }

            Destroy(this);
            return;
        }

        if (PhotonNetwork.connected)
        {
            if (!GetComponent<Photon.MonoBehaviour>().photonView.isMine)
            {
                this.enabled = false;
                return;
            }
        }

        speedoMeter = GetComponentInChildren<speedMeterGUI>();
        if(speedoMeter != null) 
        {
            speedoMeter.speedValue = 0;
        }
        else
        {
            Debug.Log("Speedo script is null...");
        }

        carSound = GetComponent<CarSound>();
    }
    
    void Update()
    {
            var localVelocity = Vector2.zero;
            // Projecting onto forward and right leaves vertical velocity out of the speed.
            localVelocity.x = Vector3.Dot(rigidbody.velocity, transform.forward);
            localVelocity.y = Vector3.Dot(rigidbody.velocity, transform.right);

            // 3.6 converts m/s to km/h: 10 m/s forward with no sideways speed gives 36.
            speed = (localVelocity.magnitude * 3.6f);
        
        // Speed is still computed for cars owned by others, but only the owner writes it to the
        // dial.
        if (PhotonNetwork.isMasterClient || Network.isClient)
        {
            if (!GetComponent<Photon.MonoBehaviour>().photonView.isMine)
            {
                return;
            }
        }
        
        if (speedoMeter!=null)
        {
            speedoMeter.speedValue = (int)speed;
            
            if (carSound != null)
            {
                // The dial shows RPM in hundreds, so 6500 RPM becomes 65.
                speedoMeter.rpmValue = (int)((carSound.engineRPM / 100f) * 1f);
            }
        }
    }
}
