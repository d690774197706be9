/*
 * Turns this object toward the target with a slerp whose fraction is real elapsed time times
 * damping, so it keeps turning even when game time is paused or scaled.
 */
using UnityEngine;

public class LookAtRealTarget : MonoBehaviour
{
    public Transform target;
    public float damping = 1.0f;
    private float lastRealtime;
    
    private void OnAwake() {
        lastRealtime = Time.realtimeSinceStartup;
    }
    
    private float getRealDeltaTime() {
        // Returns the seconds since the previous call and restarts the clock for the next one.
        float realTime = Time.realtimeSinceStartup - lastRealtime;
        lastRealtime = Time.realtimeSinceStartup;
        return realTime;
    }
    
    void LateUpdate()
    {
        if (!target)
            return;

        var targetRotation = Quaternion.LookRotation(target.position - transform.position);
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, this.getRealDeltaTime() * damping);
    }
}
