using UnityEngine;

/// <summary>
/// The buy button of the effects screen: it offers the effect last chosen.
/// </summary>
public class BuyEffect : MonoBehaviour
{
	public string effect = string.Empty;

	public void SetEffect(string name)
	{
		effect = name;
	}
}
