using UnityEngine;

/// <summary>
/// The smoke boost: for the given seconds the rear tyres pour out smoke in the colours chosen for
/// it (saved as SmokeColor0_r .. SmokeColor4_a). An emitter sits at each rear wheel and emits only
/// while the smoke lasts and that wheel is on the ground.
/// </summary>
public class CarSmoke : MonoBehaviour
{
	private const int colorCount = 5;
	private float smokeLeft;
	private Color[] colors;
	private CarControl carControl;
	private ParticleSystem left, right;

	/// <summary>The saved smoke colours: white by default, fading out along the smoke's life.</summary>
	public static Color[] LoadColors()
	{
		Color[] result = new Color[colorCount];
		for (int i = 0; i < colorCount; i++)
		{
			string key = "SmokeColor" + i + "_";
			result[i] = new Color(
				PlayerPrefsWrapper.GetFloat(key + "r", 1f),
				PlayerPrefsWrapper.GetFloat(key + "g", 1f),
				PlayerPrefsWrapper.GetFloat(key + "b", 1f),
				PlayerPrefsWrapper.GetFloat(key + "a", 1f - (float)i / colorCount));
		}
		return result;
	}

	public void ApplySmoke(float seconds)
	{
		smokeLeft = seconds;
		colors = LoadColors();
	}

	void Start()
	{
		carControl = GetComponent<CarControl>();
		if (carControl == null)
			return;
		left = CreateEmitter(carControl.WheelRL);
		right = CreateEmitter(carControl.WheelRR);
	}

	ParticleSystem CreateEmitter(CarWheel wheel)
	{
		if (wheel == null)
			return null;
		GameObject go = new GameObject("SmokeEmitter");
		go.transform.parent = wheel.transform;
		go.transform.localPosition = Vector3.zero;
		ParticleSystem emitter = go.AddComponent<ParticleSystem>();
		emitter.Stop();
		return emitter;
	}

	void Update()
	{
		if (carControl == null)
			return;
		if (smokeLeft > 0f)
			smokeLeft -= Time.deltaTime;
		Switch(left, carControl.wheelRlOnGround);
		Switch(right, carControl.wheelRrOnGround);
	}

	void Switch(ParticleSystem emitter, bool onGround)
	{
		if (emitter == null)
			return;
		bool on = smokeLeft > 0f && onGround;
		if (on && !emitter.isPlaying)
		{
			emitter.startColor = colors[0];
			emitter.Play();
		}
		else if (!on && emitter.isPlaying)
			emitter.Stop();
	}
}
