using UnityEngine;

/// <summary>
/// The car's own gauge: AttachSpeedo writes into it the speed in km/h and the engine's rpm in
/// hundreds, which its dials show (the speed dial in text on its label).
/// </summary>
public class speedMeterGUI : MonoBehaviour
{
	public int speedValue;
	public int rpmValue;
	public UILabel speedLabel;

	void Update()
	{
		if (speedLabel != null)
			speedLabel.text = speedValue.ToString();
	}
}
