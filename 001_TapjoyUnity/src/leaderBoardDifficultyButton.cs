using UnityEngine;

/// <summary>
/// A difficulty button of the cone board: a click shows that difficulty's scores, and the button of
/// the difficulty shown is marked.
/// </summary>
public class leaderBoardDifficultyButton : MonoBehaviour
{
	public string difficulty = "Easy";
	public LeaderBoardView view;
	public GameObject selectedMark;

	void OnClick()
	{
		view.Difficulty = difficulty;
	}

	public static void DoSelect()
	{
		foreach (leaderBoardDifficultyButton b in FindObjectsOfType<leaderBoardDifficultyButton>())
			if (b.view != null && b.selectedMark != null)
				b.selectedMark.SetActive(b.view.Difficulty == b.difficulty);
	}
}
