using UnityEngine;

/// <summary>
/// Single-player mode picker item; index selects its entry in ModeListData.
/// </summary>
public class ModeButton : MonoBehaviour
{
	public int index;

	UIGridSelected uiGridSelected;

	void Start()
	{
		PageInfo pageInfo = gameObject.GetComponent<PageInfo>();
		if (pageInfo == null)
			pageInfo = gameObject.AddComponent<PageInfo>();
		ModeData mode = ModeListData.GetDataAt(index);
		if (mode == null)
		{
			gameObject.SetActive(false);
			return;
		}
		pageInfo.Title = mode.readableName;
		uiGridSelected = GetComponent<UIDragCamera>().draggableCamera.GetComponent<UIGridSelected>();
	}

	/// <summary>
	/// The first click selects; a click on the selected item stores the mode and the logic the
	/// level runs, and opens the track screen.
	/// </summary>
	void OnClick()
	{
		if (uiGridSelected.Selected != gameObject)
		{
			uiGridSelected.Selected = gameObject;
			return;
		}
		ModeData mode = ModeListData.GetDataAt(index);
		PlayerPrefsWrapper.SetString("gameMode", mode.name);
		PlayerPrefsWrapper.SetString("gameLogicType", mode.logicType);
		PlayerPrefsWrapper.Save();
		GuiManager.PushGui("select_track_gui", "single_player_gui");
	}
}
