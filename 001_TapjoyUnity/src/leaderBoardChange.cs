using UnityEngine;

/// <summary>
/// A button of the leaderboard that chooses whose scores are shown (one build of the game); the one
/// chosen is marked.
/// </summary>
public class leaderBoardChange : MonoBehaviour
{
	public GameObject selectedMark;

	public void doSelect(bool selected)
	{
		if (selectedMark != null)
			selectedMark.SetActive(selected);
	}
}
