/*
 * Shows the bats once per run. They stay hidden while an object named Tutorial exists, and on any
 * later enable after a showing they are destroyed.
 */
using UnityEngine;
using System.Collections;

public class HalweenBats : MonoBehaviour
{
	public GameObject bats;
	static bool played = false;
	
	
	// Use this for initialization
	void Start () {
	}
	
	void OnEnable()
	{
		if(!played)
			StartCoroutine(on_enable());
		else 
			Destroy(bats);
	}
	
	IEnumerator on_enable()
	{
		bats.SetActive(false);
		
		while(GameObject.Find("Tutorial") != null)
			yield return new WaitForSeconds(0.2f);
		
		bats.SetActive(true);
		
		if(!gameObject.activeInHierarchy) 
			yield break;
		
		played = true;
	}
}
