// NGUI replacement (NGUI 2.x input, checkbox, slider, popup list, scroll bar): each keeps its value and, when it changes, tells its receiver by message as NGUI 2.x does; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	string mText = string.Empty;
	string mDefaultText;

	// What was typed. The label shows it; while it is empty the label shows its own starting text.
	public string text
	{
		get { return mText; }
		set
		{
			if (label != null && mDefaultText == null) mDefaultText = label.text;
			mText = value ?? string.Empty;
			if (label != null) label.text = mText.Length > 0 ? mText : mDefaultText;
		}
	}

	protected virtual void Awake()
	{
		if (label != null && mDefaultText == null) mDefaultText = label.text;
	}

	// Return submits while this input is the selected object.
	protected virtual void Update()
	{
		if (UICamera.selectedObject == gameObject && Input.GetKeyDown(KeyCode.Return)) Submit();
	}

	void Submit()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
		receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
	}
}

public class UICheckbox : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool mChecked;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (mChecked == value) return;
			mChecked = value;
			if (string.IsNullOrEmpty(functionName)) return;
			GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
			receiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}
}

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	float mValue = 1f;

	// From 0 to 1.
	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			if (string.IsNullOrEmpty(functionName)) return;
			GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
			receiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";

	string mSelection;

	public string selection
	{
		get { return mSelection; }
		set
		{
			if (mSelection == value) return;
			mSelection = value;
			if (string.IsNullOrEmpty(functionName)) return;
			GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
			receiver.SendMessage(functionName, mSelection, SendMessageOptions.DontRequireReceiver);
		}
	}

	// A copy gets its own list of items, as a copied inspector list would be.
	internal override Component CloneComponent()
	{
		var clone = (UIPopupList)base.CloneComponent();
		clone.items = new List<string>(items);
		return clone;
	}
}

public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);

	public OnScrollBarChange onChange;

	float mScroll;
	float mSize = 1f;

	// Position of the bar, from 0 to 1.
	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mScroll) return;
			mScroll = v;
			if (onChange != null) onChange(this);
		}
	}

	// Length of the bar as a fraction of the whole, from 0 to 1.
	public float barSize
	{
		get { return mSize; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mSize) return;
			mSize = v;
			if (onChange != null) onChange(this);
		}
	}
}
