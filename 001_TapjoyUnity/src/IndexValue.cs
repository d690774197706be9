using UnityEngine;

/// <summary>
/// Data holder only, where other code reads index, label and the object arrays.
/// </summary>
public class IndexValue : MonoBehaviour {
	public int index;
	
	public UILabel label;
	public GameObject[] enableObjects;
	public GameObject[] disableObjects;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
