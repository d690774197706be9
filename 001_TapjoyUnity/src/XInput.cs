/*
 * Holds a key binding for each named action as a ScriptableObject singleton. It loads the
 * Resources asset "XInput", or creates an empty one if that asset is missing. The working list is
 * rebuilt from defaultMapping, and each entry is overridden by a key name saved in PlayerPrefs
 * under XINPUT_KEY_ plus the action name. SaveKey and preset loading write those entries back.
 * Only actions named in defaultMapping appear in the working list.
 */
using UnityEngine;
using System.Collections.Generic;

public class XInput : ScriptableObject {

	private static XInput _instance;
	
	public static XInput instance {	
		get {
			if (_instance == null) {
				_instance = XInput.Get();
			}
			return _instance;
		}
	}
	private static XInput Get() {
		XInput setting = Resources.Load("XInput", typeof(XInput)) as XInput;
		if (setting == null) {
			setting = ScriptableObject.CreateInstance<XInput>();
		}
		setting.loadFromPrefs();
		return setting;
	}
	
	[System.Serializable]
	public class ActionKey {
		public string name;
		public KeyCode keycode;
	}
	
	List<ActionKey> actionKeys;

	public List<ActionKey> defaultMapping = new List<ActionKey>();
	public List<ActionKey> presetA = new List<ActionKey>();
	public List<ActionKey> presetB = new List<ActionKey>();

	void Start() {
	}
	
	public void loadFromPrefs() {
		
		actionKeys = new List<ActionKey>();
		foreach (ActionKey ak in defaultMapping) {
			ActionKey newKey = new ActionKey();
			newKey.name = ak.name;
			newKey.keycode = ak.keycode;
			
			KeyCode k = ak.keycode;
			string kn = PlayerPrefs.GetString("XINPUT_KEY_" + ak.name);
			if (!string.IsNullOrEmpty(kn)) {
				// The stored string is parsed as a KeyCode enum name. A saved value of None keeps
				// the default key.
				k = (KeyCode) System.Enum.Parse(typeof(KeyCode), kn);
			}

			if (k != KeyCode.None) {
				newKey.keycode = k;	
			}
			
			actionKeys.Add(newKey);
		}		
	}
	
	/// <summary>
	/// Returns the name of the first action bound to kcode, or an empty string if no action uses
	/// it.
	/// </summary>
	public string IsKeyUsed(KeyCode kcode)
	{
		foreach(ActionKey ak in actionKeys) {
			if (ak.keycode == kcode){
				return ak.name;
			}
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Finds the binding by action name and returns KeyCode.None for unknown names. If
	/// loadFromPrefs has not run, it searches the defaultMapping entries themselves.
	/// </summary>
	public KeyCode GetKeyFor(string keycode) {
		if (actionKeys == null) {
			actionKeys = new List<ActionKey>(defaultMapping);
		}
		ActionKey k = null;
		for (int i = 0; i < actionKeys.Count; i++) {
			ActionKey ak = actionKeys[i];
			if (ak.name == keycode) {
				k = ak;
				break;
			}
		}
		if (k != null) {
			return k.keycode;
		}	
		return KeyCode.None;
	}
	
	public void SaveKey(string actiontochange, KeyCode newkey) {		
		ActionKey ak = actionKeys.Find(x => x.name == actiontochange);
		if (ak != null) {
			ak.keycode = newkey;
			PlayerPrefs.SetString("XINPUT_KEY_" + ak.name, ak.keycode.ToString());
		}
	}
	
	/// <summary>
	/// An unrecognised preset name changes no bindings but is still stored under XINPUT_PRESET.
	/// </summary>
	public void LoadPreset(string preset) {
		
		if (string.IsNullOrEmpty(preset)) {
			return;
		}
		
		if (preset == "Default") {
			_loadPreset(defaultMapping);
		} else if (preset == "PresetA") {
			_loadPreset( presetA);
		} else if (preset == "PresetB") {
			_loadPreset(presetB);
		}
		
		PlayerPrefs.SetString("XINPUT_PRESET", preset);
	}
	
	/// <summary>
	/// Each default action takes the preset's key when the preset names that action, and otherwise
	/// keeps its default key. Every resulting binding is persisted, and preset entries for actions
	/// missing from defaultMapping are dropped.
	/// </summary>
	private void _loadPreset(List<ActionKey> mapping) {
		
		actionKeys = new List<ActionKey>();
		foreach (ActionKey ak in defaultMapping) {
			ActionKey newKey = new ActionKey();
			newKey.name = ak.name;
			newKey.keycode = ak.keycode;
			
			ActionKey fak = mapping.Find(x => x.name == ak.name);
			if (fak != null){
				newKey.name = fak.name;
				newKey.keycode = fak.keycode;
			}
			
			PlayerPrefs.SetString("XINPUT_KEY_" + newKey.name, newKey.keycode.ToString());
			
			actionKeys.Add(newKey);
		}
	}
}
