/*
 * Each time it is enabled, deactivates every assigned object in gameObjects, skipping null or
 * destroyed entries.
 */
using UnityEngine;

public class DeactivateGameObjects : MonoBehaviour {

    public GameObject[] gameObjects;

	void OnEnable () {

        if (gameObjects != null && gameObjects.Length > 0)
        {
            foreach (GameObject obj in gameObjects)
            {
                if (obj)
                {
                    obj.SetActive(false);
                }
            }
        }
	}
}
