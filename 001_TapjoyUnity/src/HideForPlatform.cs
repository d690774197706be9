/*
 * Deactivates its GameObject at start and on every enable when the running platform is in the
 * platforms list.
 */
using UnityEngine;
using System.Collections.Generic;

public class HideForPlatform : MonoBehaviour
{
	public List<RuntimePlatform> platforms;
		
	// Use this for initialization
	void Start ()
	{		
		Hide();
	}
	
	void OnEnable()
	{
		Hide();
	}
	
	private void Hide()
	{
		if(platforms.Contains(Application.platform))
		{
			gameObject.SetActive(false);
		}
	}
}
