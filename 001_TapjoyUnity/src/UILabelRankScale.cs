using UnityEngine;

/// <summary>
/// Shrinks a rank label that has more digits than fit: a rank of maxDigits digits or fewer keeps
/// the label's own scale, a longer one is scaled by maxDigits / digits (6 digits with maxDigits 3
/// give half the size).
/// </summary>
public class UILabelRankScale : MonoBehaviour
{
	public int maxDigits = 3;

	Vector3 baseScale;
	bool scaleKept;

	public void Refresh(int digits)
	{
		if (!scaleKept)
		{
			baseScale = transform.localScale;
			scaleKept = true;
		}
		float factor = digits > maxDigits ? (float)maxDigits / digits : 1f;
		transform.localScale = baseScale * factor;
	}
}
