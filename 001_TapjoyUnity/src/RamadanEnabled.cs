/*
 * Shows or hides its object, and optionally a list of other transforms, according to a stored
 * Ramadan flag or a named scheduled event. Each instance registers itself in the static All map
 * under its instance ID, so a manager can reapply the rule, and removes itself on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using P31RestKit;
using UnityEngine;

public class RamadanEnabled : MonoBehaviour
{
	public bool Enable;
	
	public string OnEvent;
	
	public List<Transform> ApplyTo;

	[HideInInspector]
	public Animation eventAnimation;
	
	public static Dictionary<int, RamadanEnabled> All = new Dictionary<int, RamadanEnabled>();
	
	void Awake()
	{
		All[GetInstanceID()] = this;
		StartEventLogic();
	}

	void OnDestroy()
	{
		All.Remove(GetInstanceID());
	}

	public void StartEventLogic()
	{
		StopCoroutine("_StartEventLogic");
		// Run in place: a coroutine would not start on the object that an earlier run deactivated.
		_StartEventLogic().MoveNext();
	}

	IEnumerator _StartEventLogic()
	{
		if(string.IsNullOrEmpty(OnEvent))
		{
			int ramadan = PlayerPrefs.GetInt("Ramadan", 0);
			// The object is active when the stored flag matches Enable; with Enable false, it
			// shows only when the flag is off.
			gameObject.SetActive((ramadan != 0) == Enable);
		}
		else
		{
			bool eventExists = RamadanManager.HasEvent(OnEvent);
	        foreach(Transform t in ApplyTo)
	            t.gameObject.SetActive(eventExists ? Enable : !Enable);
	        gameObject.SetActive(eventExists ? Enable : !Enable);
		}
		yield break;
	}
	
	public void PlayAnimation()
	{
		// Inactive objects skip their animation.
		if(!gameObject.activeSelf)
			return;
		if(eventAnimation != null)
		{
			eventAnimation.Play();
		}
	}
}
