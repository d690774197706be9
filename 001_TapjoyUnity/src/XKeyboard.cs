/*
 * Drives the key-rebinding screen. GetKeyForAction shows the info prompt and arms capture for one
 * action. Each Update then polls FetchKey until it returns a key other than None, saves that key
 * through XInput, disarms capture and refreshes every child XInputKey. Enabling or disabling the
 * object cancels any pending capture. Enabling also shows one of two panels, depending on whether
 * WheelCtrl reports a connected wheel.
 */
using UnityEngine;

public partial class XKeyboard : MonoBehaviour {

	private static XKeyboard _instance;
	
	public static XKeyboard instance {	
		get {
			if (_instance == null) {
				_instance = GameObject.FindObjectOfType( typeof(XKeyboard) ) as XKeyboard;
			}
			return _instance;
		}
	}
	
	private XInputKey[] allKeys;	
	private string actiontochange = string.Empty;
	private bool changenow = false;
	
	public GameObject info;
	public GameObject ThurstMasterConnected;
	public GameObject NoThurstMaster;

	void Start () {
		Refresh();
	}
	
	void OnEnable() {
		Reset();
		bool bShowT500Info = WheelCtrl.instance() != null && WheelCtrl.instance().IsConnected();
		ThurstMasterConnected.SetActive( bShowT500Info );
		NoThurstMaster.SetActive( !bShowT500Info );
	}
	
	void OnDisable() {
		Reset();
	}

	public void Refresh() {
		// Children are collected only on the first Refresh, so XInputKey children added later are
		// not refreshed.
		if (allKeys == null) {
			allKeys = GetComponentsInChildren<XInputKey>();
		}
		foreach (XInputKey key in allKeys) {
			key.Set();	
		}
	}
	
	public void GetKeyForAction(string actionname) {			
		info.SetActive(true);
		actiontochange = actionname;
		changenow = true;
	}
	
	public void Reset() {
		actiontochange = string.Empty;
		changenow = false;
		info.SetActive(false);	
	}
	
	void Update () {
		if (changenow) {
			if (!string.IsNullOrEmpty(actiontochange)) {
				KeyCode kcode = FetchKey();
				if (kcode != KeyCode.None) {
					XInput.instance.SaveKey(actiontochange, kcode);
					Reset();
					Refresh();
				}	
			}
		}
	}
	
	private string sanitycheck(KeyCode kcode)
	{
		return XInput.instance.IsKeyUsed( kcode );
	}
	
	private void SetPreset(string preset) {
		XInput.instance.LoadPreset(preset);
		Refresh();
	}
}
