/*
 * A selectable effect in a rotating showroom. Pressing or dragging it holds off camera rotation by
 * raising DisableRotating to at least 0.2 or 0.1. Selecting it saves the effect name in encrypted
 * prefs and passes it to the BuyEffect.
 */
using UnityEngine;
using LitJson;

public class EffectButton : MonoBehaviour 
{
	public EffectButton Left;
	public EffectButton Right;
	
	progressBarGUI ppg;
	CameraRotate r;
	/// <summary>
	/// This is static, so it is shared by every button; OnDestroy clears it so that the next scene
	/// looks it up again.
	/// </summary>
	static BuyEffect buyButton;
	
	public string effect;
	// Use this for initialization
	void Start () 
	{
		if (ppg == null)
		{
			ppg = GetComponent<progressBarGUI>();
		}
		
		if (buyButton == null)
		{
			buyButton = GameObject.FindObjectOfType(typeof(BuyEffect)) as BuyEffect;
		}
		
	}
	
	void OnPress(bool pressed)
	{
		if (pressed)
		{
			if (r==null)
				r = GameObject.FindObjectOfType(typeof(CameraRotate)) as CameraRotate;
			
			if (r == null)
				return;
			
			if (r.DisableRotating<0.2f)
				r.DisableRotating = 0.2f;
		}
	}
	
	void OnSelectItem()
	{
		if (ppg == null)
		{
			ppg = GetComponent<progressBarGUI>();
		}
		EncryptedPlayerPrefs.SetString("EffectPrefab" , effect);
		
		if (buyButton == null)
			buyButton = GameObject.FindObjectOfType(typeof(BuyEffect)) as BuyEffect;
		
		buyButton.SetEffect(effect);
	}
	
	void OnDrag (Vector2 delta) 
	{
		if (r==null)
			r = GameObject.FindObjectOfType(typeof(CameraRotate)) as CameraRotate;
		
		if (r == null)
			return;
		
		if (r.DisableRotating<0.1f)
			r.DisableRotating = 0.1f;
	}
	
	void OnDestroy()
	{
		buyButton = null;
	}
	
}
