using UnityEngine;

/// <summary>
/// On MAIN: fires the effect that RelayGUIInput.EffectOn asks for (ShowEffect) at the driven car,
/// as PreloadEffects does: an active copy of the car's effect child of that name hits the car,
/// with its sound.
/// </summary>
public class EffectLauncher : MonoBehaviour
{
	void ShowEffect(string effect)
	{
		GameObject car = GetComponent<RelayGUIInput>().CarObject;
		GameObject effectPrefab = car != null ? utiles.findChildByName(car, effect, false) : null;
		if (effectPrefab == null)
		{
			Debug.LogError(effect + " not found !!");
			return;
		}
		Transform t = effectPrefab.transform;
		GameObject obj = (GameObject)Instantiate(t.gameObject, t.position, t.rotation);
		obj.SetActive(true);
		obj.GetComponent<ShatterScreen>().OnCarHit(car, car.GetComponent<NetworkRigidbody>());
	}
}
