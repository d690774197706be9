using UnityEngine;

public class EnableComponent : MonoBehaviour {

	public string compName;
	
	// Use this for initialization
	void Start () {
		if (compName.Length > 0) {
			enableComponent( compName );
		}
	}
	
	/// <summary>
	/// Enables the first MonoBehaviour whose type is named cName.
	/// </summary>
	public void enableComponent( string cName ) {
		
		MonoBehaviour[] behaves = GetComponents<MonoBehaviour>();
		foreach ( MonoBehaviour behaviour in behaves ) {
			if (behaviour.GetType().Name == cName) {
				behaviour.enabled = true;
				break;
			}
		}
	}
}
