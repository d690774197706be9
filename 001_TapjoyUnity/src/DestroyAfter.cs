/*
 * Destroys its whole game object immediately, sec seconds after Start.
 */
using UnityEngine;

public class DestroyAfter : MonoBehaviour 
{
    public float sec;

	void Start () 
    {
        Invoke("Destroy", sec);
	}

    void Destroy()
    {
        DestroyImmediate(this.gameObject);
    }
}
