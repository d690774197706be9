/*
 * Draws a red unit cube at this object's position when it is selected in the editor.
 */
using UnityEngine;

public class DrawGizmo : MonoBehaviour {

	void OnDrawGizmosSelected () {
		Gizmos.color = new Color (1,0,0,1);
		Gizmos.DrawCube (gameObject.transform.position, new Vector3(1, 1, 1));
	}
}
