using UnityEngine;

/// <summary>
/// A meter drawn as pieces (its UISprite children, in order): progress is the percentage shown,
/// so with 10 pieces a progress of 50 shows the first 5. When colors is set, the pieces
/// take its colours spread along the bar, first colour first.
/// </summary>
public class progressBarGUI : MonoBehaviour
{
	public int progress = 100;
	public Color[] colors;

	UISprite[] pieces;

	void LateUpdate()
	{
		if (pieces == null)
			pieces = GetComponentsInChildren<UISprite>(true);
		int count = pieces.Length;
		int shown = Mathf.RoundToInt(Mathf.Clamp(progress, 0, 100) * 0.01f * count);
		for (int i = 0; i < count; i++)
		{
			UISprite piece = pieces[i];
			if (piece == null)
				continue;
			piece.enabled = i < shown;
			if (colors != null && colors.Length > 0)
				piece.color = colors[i * colors.Length / count];
		}
	}
}
