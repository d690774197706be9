/*
 * Forwards NGUI input events as a SendMessage call carrying a string argument. Each event handler
 * checks the configured trigger before calling Send.
 */
using UnityEngine;

/// <summary>
/// Very simple script that sends the specified function a specified message.
/// Note that it's fairly inefficient compared to a delegate, so use it sparingly.
/// </summary>

[AddComponentMenu("NGUI/Examples/Button Message Param")]
public class UIButtonMessageParam : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public string parameter;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;
	
	private bool isHolded;
	
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnHold,
	}
	
	void OnHover (bool isOver)
	{
		if ((isOver && (trigger == Trigger.OnMouseOver)) || (!isOver && (trigger == Trigger.OnMouseOut))) Send();
	}
	
	void OnPress (bool isPressed)
	{
		// Remembered so Update can repeat the message while the button is held down.
		isHolded = isPressed;
		
		if ((isPressed && (trigger == Trigger.OnPress)) || (!isPressed && (trigger == Trigger.OnRelease))) Send();
	}
	
	void OnClick()
	{
		if(trigger == Trigger.OnClick) Send();
	}
	
	void Update()
	{
		// Fires every frame while held, not once per press.
		if(isHolded && trigger == Trigger.OnHold) Send();
	}

	void Send()
	{
		// Stops silently when disabled, when inactive, or when no function name is given.
		if (!enabled || !gameObject.active || string.IsNullOrEmpty(functionName)) return;
		
		// Once empty, the target becomes this object for good.
		if (target == null) target = gameObject;
		
		if (includeChildren)
		{
			Transform[] transforms = target.GetComponentsInChildren<Transform>();
			// Includes the target itself, and every child receives the same string.
			foreach (Transform t in transforms) t.gameObject.SendMessage(functionName, parameter, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			target.SendMessage(functionName, parameter, SendMessageOptions.DontRequireReceiver);
		}
	}
}
