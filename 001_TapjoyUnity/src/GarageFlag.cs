using UnityEngine;

public class GarageFlag : MonoBehaviour {


	// Use this for initialization
	void Start () {


	}

	// Update is called once per frame
	void Update () {
	}

    public void ChangeFlagTo(string country)
    {
        string path = "theme1/HD/flags/flag_" + country;
        Texture2D test = (Texture2D)Resources.Load(path, typeof(Texture2D));
        if (test == null)
        {
            Debug.LogError("Can not find flag "+country);
            return;
        }
        // This changes the shared material, so every renderer using that material switches flag.
        renderer.sharedMaterial.mainTexture = test;

    }
}
