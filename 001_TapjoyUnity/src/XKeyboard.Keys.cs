using System;
using UnityEngine;

public partial class XKeyboard : MonoBehaviour {

	/// <summary>
	/// The key pressed down this frame, KeyCode.None when there is none.
	/// </summary>
	KeyCode FetchKey() {
		foreach (KeyCode kcode in Enum.GetValues(typeof(KeyCode))) {
			if (kcode != KeyCode.None && Input.GetKeyDown(kcode)) {
				return kcode;
			}
		}
		return KeyCode.None;
	}
}
