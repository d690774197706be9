/*
 * Aims this object at a tracked point that chases the target, closing dt times moveSpeed of the
 * gap each frame using unscaled real time. With moveSpeed 1 and 0.1-second frames, each frame
 * covers a tenth of the remaining distance.
 */
using UnityEngine;

public class LookAtTheTarget : MonoBehaviour
{
    private Vector3 currentTargetPos;
    public Transform target;
    public float moveSpeed = 1f;
    
    private float deltaTime;
    private float lastRealtime;
    
    private void OnAwake() {
        lastRealtime = Time.realtimeSinceStartup;
    }
    
	void Start () {
        if (target == null) {
            // With no target, the point starts one unit ahead, so the initial facing is kept.
            this.currentTargetPos = this.transform.position + this.transform.forward;
        } else {
            this.currentTargetPos = target.transform.position;
        }
        // Starting the clock here makes the first Update's dt the time elapsed since Start.
        this.lastRealtime = Time.realtimeSinceStartup;
    }

    private float getRealDeltaTime() {
        float realTime = Time.realtimeSinceStartup - lastRealtime;
        lastRealtime = Time.realtimeSinceStartup;
        return realTime;
    }
	
	void Update() {

        float dt = this.getRealDeltaTime();

        // avoid extreme jumps in time.
        if (dt > 0.5f) {
            return;
        }
        if (target == null) {
            return;
        }

        Vector3 targetPos = target.transform.position;
        Vector3 diff = targetPos - this.currentTargetPos;

        // scale it with time and move multiplier
        currentTargetPos += diff * dt * moveSpeed;
        this.transform.LookAt(this.currentTargetPos);
    }
}
