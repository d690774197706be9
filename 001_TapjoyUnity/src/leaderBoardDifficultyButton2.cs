using UnityEngine;

/// <summary>
/// A tab of the leaderboard: the page its rows are under (offset) and the board it shows (lType).
/// A click selects its page in the view's grid, which makes the view show that board's rank; the
/// tab of the board shown is marked.
/// </summary>
public class leaderBoardDifficultyButton2 : MonoBehaviour
{
	public GameObject offset;
	public LeaderBoardView2.LeaderboardType lType;
	public LeaderBoardView2 view;
	public GameObject selectedMark;

	void OnClick()
	{
		view.grid.Selected = offset;
	}

	public static void DoSelect()
	{
		foreach (leaderBoardDifficultyButton2 b in FindObjectsOfType<leaderBoardDifficultyButton2>())
			if (b.view != null && b.selectedMark != null)
				b.selectedMark.SetActive(b.view.LType == b.lType);
	}
}
