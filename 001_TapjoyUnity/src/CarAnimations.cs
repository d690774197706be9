/*
 * Plays door animations on the car's child Animator through openDoor and closeDoor triggers. Each
 * call looks up the Animator if it has not been found yet. Offline, Start opens the doors at once.
 * When connected to Photon, Start does nothing, and a network-instantiated car closes its doors
 * instead.
 */
using UnityEngine;

public class CarAnimations : MonoBehaviour
{
    Animator animator;
    bool shouldStartOnAwake = true;
    
    void Start()
    {
        if (PhotonNetwork.connected)
            return;

        if (animator == null)
            animator = GetComponentInChildren<Animator>();

        if (shouldStartOnAwake)
            StartAnimation();
    }
    
    void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        if (animator == null)
            animator = GetComponentInChildren<Animator>();

        if ( animator != null )
            animator.SetTrigger("closeDoor");
    }

    public void StartAnimation()
    {
        if (animator == null)
            animator = GetComponentInChildren<Animator>();

        if (animator != null)
            animator.SetTrigger("openDoor");
    }

    public void EndAnimation()
    {
        if (animator == null)
            animator = GetComponentInChildren<Animator>();

        if (animator != null)
            animator.SetTrigger("closeDoor");
    }
}
