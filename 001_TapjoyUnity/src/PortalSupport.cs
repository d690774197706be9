/*
 * Empty component: its Start and Update do nothing.
 */
using UnityEngine;

public class PortalSupport : MonoBehaviour
{	
	void Start()
	{
		
	}
	
	void Update()
	{
		
	}
}
