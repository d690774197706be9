/*
 * Each time it is enabled, deactivates the first active object found with searchName, if any.
 */
using UnityEngine;

public class DeactivateByName : MonoBehaviour {
    public string searchName = string.Empty;

	void OnEnable () {
        if (!string.IsNullOrEmpty(searchName))
        {
            GameObject obj = GameObject.Find(searchName);
            if (obj)
            {
                obj.SetActive(false);
            }
        }
	}
}
