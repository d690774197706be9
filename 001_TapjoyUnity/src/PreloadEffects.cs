/*
 * On Start, loads CarFlames and spawns a muted copy of the child effect named by EffectPrefab
 * (default TNT), then breaks it once through ShatterScreen. Logs an error if the child is missing.
 */
using UnityEngine;

public class PreloadEffects : MonoBehaviour {

	private Object flame_preload;

	void Start () {
		flame_preload = Resources.Load("CarFlames");
		GameObject car = gameObject;
		
		string effect = EncryptedPlayerPrefs.GetString("EffectPrefab", "TNT");
		GameObject effectPrefab = utiles.findChildByName(gameObject, effect, false);
		
		if(effectPrefab == null) {
			Debug.LogError(effect + " not found !!");
			return;
		} 

		Transform t = effectPrefab.transform;
			
		GameObject obj = (GameObject)(Instantiate(t.gameObject, t.position, t.rotation));
		obj.SetActive(true);
		obj.audio.volume = 0;
		ShatterScreen shConstraint = obj.GetComponent<ShatterScreen>();
		shConstraint.OnCarHit(car, null);

	}
}
