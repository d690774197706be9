using UnityEngine;
using Edelweiss.DecalSystem;	// To use the decal system framework.


/// <summary>
/// Has no behaviour; attaching it changes nothing.
/// </summary>
public class DecalText : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
