/*
 * Blends a cloth's GhuthraIdle animation with a wave animation, weighted by how fast the object
 * moves. Start needs a NetworkRigidbody in the parents and disables itself without one. It picks
 * Animated01 when the rigidbody's name contains any specialCars entry, ignoring case, and Animated
 * otherwise. It disables itself if the chosen wave state is missing.
 */
using UnityEngine;
using System.Collections.Generic;

public class GhutraAnimation : MonoBehaviour {

	public Animation anim; 
	AnimationState idle;
	AnimationState wave;
	string country;
    public float animSpeed;
    public List<string> specialCars=new List<string>();

	bool isSpecial = false;
    void Awake()
    {
    }
	// Use this for initialization
	void Start () 
    {
        NetworkRigidbody rigid = gameObject.GetComponentInParent<NetworkRigidbody>();
        if (rigid == null) 
        {
            Debug.LogError("rigid is null");
            enabled = false;
            return;
        } 
       
		// For example, a rigidbody named "MyCar_Special" matches the entry "special", since both
		// sides are lowercased before Contains.
		if (specialCars.FindIndex (x => rigid.name.ToLower ().Contains (x.ToLower ())) != -1) {
			isSpecial = true;
		} else 
        {
			isSpecial = false;
		}
		anim.Blend ("GhuthraIdle");

		if (isSpecial)
			anim.Blend ("Animated01");
		else
			anim.Blend ("Animated");

		idle = anim ["GhuthraIdle"];

		if (isSpecial)
			wave = anim ["Animated01"];
		else
			wave = anim ["Animated"];

        if (wave == null) 
        {
            Debug.LogError("wave animation not found");
            enabled = false;
            return;
        }
        oldPos = transform.position;
	}

    private Vector3 oldPos;
    private float elapsed;
	// Update is called once per frame
	void Update () {
        // Very short frames are skipped so the speed division does not blow up; oldPos is kept for
        // the next frame.
        if (Time.deltaTime < 0.001f)
            return;

        // Same speed scale as FlagAnimation, capped at 1 so the idle weight never goes negative.
        animSpeed = (transform.position - oldPos).magnitude / Time.deltaTime/10f;
        // animSpeed is public but is overwritten here every frame.
        animSpeed = Mathf.Clamp(animSpeed, 0, 1);

        if ((bool)wave)
        {
            wave.weight = animSpeed;
            wave.speed = animSpeed;
        }
        if ((bool)idle)
        {
            idle.weight = 1 - animSpeed;
            idle.speed = 1;
        }

        oldPos = transform.position;
	}


}
