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
	/// Matches on the component's name, which is the GameObject's name, so the first MonoBehaviour
	/// is enabled when that matches.
	/// </summary>
	public void enableComponent( string cName ) {
		
		MonoBehaviour[] behaves = GetComponents<MonoBehaviour>();
		foreach ( MonoBehaviour behaviour in behaves ) {
			if (behaviour.name == cName) {
				behaviour.enabled = true;
				break;
			}
		}
	}
}
