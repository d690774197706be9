/*
 * Puts the player's country flag texture on a flag mesh and blends its idle and wave2 animations
 * by how fast the object moves. FixFlag runs in Awake. It reads the car_CountryCode pref and falls
 * back to the encrypted Country pref, whose default is ConfigFile.defaultFlag. It then builds a
 * grey-tinted Mobile/Diffuse material with the flag texture, resolved through the texture
 * replacer. The material goes on the first SkinnedMeshRenderer in the children, or else on the
 * object's own renderer. Start disables the component if either animation state is missing.
 */
using UnityEngine;

public class FlagAnimation : MonoBehaviour {

    AnimationState flagAnimation_idle;
    AnimationState flagAnimation_wave;

    string country;
    private Vector3 oldPos;
    private float elapsed;


    void Awake()
    {
        FixFlag();
    }

    // Use this for initialization
    void Start () {
        flagAnimation_idle = animation["idle"];
        flagAnimation_wave = animation["wave2"];
        if (flagAnimation_idle == null || flagAnimation_wave == null)
        {
            Debug.LogError("flag animation not found");
            enabled = false;
            return;
        }
        animation.Blend("idle");
        animation.Blend("wave2");

        oldPos = transform.position;
	}
    public void FixFlag()
    {
        //Find the flag and apply the texture
        country = PlayerPrefsWrapper.GetString("car_CountryCode");

        if (string.IsNullOrEmpty(country))
            country = EncryptedPlayerPrefs.GetString("Country", ConfigFile.defaultFlag);

        string path = "theme1/HD/flags/flag_" + country;
        Material mat = new Material(Shader.Find("Mobile/Diffuse"));
        mat.color = new Color(0.6f, 0.6f, 0.6f, 1.0f);
        mat.mainTexture = (Texture2D)Resources.Load(TexturesReplacerListData.GetAlternativeTextureName(path), typeof(Texture2D));


        SkinnedMeshRenderer sr = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
        if (mat != null && sr != null)
        {
            sr.renderer.material = mat;
        }
        if (sr == null)
        {
            Renderer r = gameObject.renderer;
            if (mat != null && r != null)
            {
                r.renderer.material = mat;
            }
        }
    }
	// Update is called once per frame
	void Update () {
        float deltaTime = Time.deltaTime;

        // Frames shorter than 0.01 s are skipped, and oldPos is kept, so the next frame measures
        // all the movement since the last update.
        if (deltaTime < 0.01f)
        {
            return;
        }
        // Speed in units per second, divided by 10. For example, 0.1 units in 0.02 s is 5 u/s,
        // giving 0.5: the wave weight and speed become 0.5, and the idle weight becomes 0.5.
        float ang = (transform.position - oldPos).magnitude / deltaTime/10.0f;
        // Capped at 1, full wave, so the idle weight never goes negative.
        ang = Mathf.Clamp(ang, 0.0f, 1.0f);
        if ((bool)flagAnimation_wave)
        {
            flagAnimation_wave.weight = ang;
            flagAnimation_wave.speed = ang;
        }
        if ((bool)flagAnimation_idle)
        {
            flagAnimation_idle.weight = 1.0f - ang;
            flagAnimation_idle.speed = 1.0f;
        }

        oldPos = transform.position;
	}
}
