/*
 * Keeps a static stack of open screens and dialogs in two parallel lists: guis, and the dependsOn
 * name each entry was pushed with. A third list, progresses, tracks the progress dialogs among
 * them. Each Show helper goes through ShowMessage or PushGui, which instantiates a Resources
 * prefab, names it after its path and appends it. Pop, ClearGui, DestroyLastProgress and the back
 * key all go through Remove, which also takes every entry whose dependsOn matches the removed
 * object's name. The stack operations call Clean first, so entries destroyed elsewhere drop out
 * before any index is used.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stack of GUI screens and dialogs. A screen comes from its prefab in Resources and is named
/// after it; a screen pushed with dependsOn goes when the screen it depends on goes. Dialogs are
/// the "Messages/..." prefabs: their buttons send their replies to the caller's GameObject.
/// </summary>
public class GuiManager : MonoBehaviour
{
	/// <summary>
	/// guis and parents stay index-aligned: parents[i] is the dependsOn name guis[i] was pushed
	/// with, so every add or RemoveAt must touch both lists together.
	/// </summary>
	static List<GameObject> guis = new List<GameObject>();
	static List<string> parents = new List<string>();
	/// <summary>
	/// The progress dialogs, a subset of guis kept in push order; DestroyLastProgress takes the
	/// newest.
	/// </summary>
	static List<GameObject> progresses = new List<GameObject>();

	public static GameObject SetGui(string name, string dependsOn)
	{
		// Everything open goes first, dependents included, so the new screen is the only entry on
		// the stack.
		ClearGui();
		return PushGui(name, dependsOn);
	}

	public static GameObject PushGui(string name, string dependsOn)
	{
		GameObject prefab = Resources.Load(name, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("can not find gui : " + name + " in resources folder");
			return null;
		}
		GameObject go = (GameObject)Instantiate(prefab);
		// dependsOn is matched against this name, so a screen pushed with dependsOn "X" goes when
		// the screen loaded from the path "X" is removed; dialogs are named "Messages/...".
		go.name = name;
		return PushGui(go, dependsOn);
	}

	public static GameObject PushGui(GameObject go, string dependsOn = "")
	{
		Clean();
		// Pushing an object already on the stack changes nothing, and a null object is handed back
		// without being added.
		if (go != null && !guis.Contains(go))
		{
			guis.Add(go);
			parents.Add(dependsOn);
		}
		return go;
	}

	public static void Pop()
	{
		Clean();
		if (guis.Count > 0)
			Remove(guis.Count - 1);
	}

	/// <summary>
	/// Removes the entry and then, from the top down, every remaining entry depending on it,
	/// recursing so dependents of dependents go too. With [A, B on A, C on B], Remove(0) leaves [B,
	/// C]; B matches at index 0, and removing B in turn takes C.
	/// </summary>
	static void Remove(int index)
	{
		GameObject go = guis[index];
		guis.RemoveAt(index);
		parents.RemoveAt(index);
		// The i < guis.Count test is needed because a recursive removal can also take entries
		// below i, leaving i past the end of the shrunken list.
		for (int i = guis.Count - 1; i >= 0; --i)
			if (i < guis.Count && parents[i] == go.name)
				Remove(i);
		// A progress dialog closed by Pop or ClearGui leaves progresses here as well, so
		// DestroyLastProgress never picks an entry already gone from guis.
		progresses.Remove(go);
		// Gone at the end of the frame: the button that closed it still sends its reply.
		Destroy(go);
	}

	public static void ClearGui()
	{
		Clean();
		while (guis.Count > 0)
			Remove(guis.Count - 1);
	}

	// Screens destroyed with their level leave the stack.
	static void Clean()
	{
		// Walks backwards so RemoveAt does not skip the entry after a removed one; Unity's == null
		// is true for destroyed objects.
		for (int i = guis.Count - 1; i >= 0; --i)
			if (guis[i] == null)
			{
				guis.RemoveAt(i);
				parents.RemoveAt(i);
			}
		progresses.RemoveAll(p => p == null);
	}

	/// <summary>
	/// The back key: a level's in-race GUIManager takes it (pause, then the main menu); elsewhere it
	/// goes back.
	/// </summary>
	void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Escape))
			return;
		if (GUIManager.instance != null)
			GUIManager.instance.SendMessage("OnEscape");
		else
			OnEscape();
	}

	/// <summary>
	/// Back: closes the top screen, else undoes the last menu command.
	/// </summary>
	public static void OnEscape()
	{
		Clean();
		if (guis.Count > 0)
		{
			Pop();
			return;
		}
		// With nothing open, back falls to the PopLastCommand on Manager's object, which is added
		// there on first use.
		if (Manager.Instance == null)
			return;
		PopLastCommand back = Manager.Instance.GetComponent<PopLastCommand>();
		if (back == null)
			back = Manager.Instance.gameObject.AddComponent<PopLastCommand>();
		back.Do();
	}

	public static void DestroyLastProgress()
	{
		Clean();
		// The newest progress dialog is removed wherever it sits in the stack, not only when it is
		// on top, and its dependents go with it.
		if (progresses.Count > 0)
			Remove(guis.IndexOf(progresses[progresses.Count - 1]));
	}

	/// <summary>
	/// Opens the dialog "Messages/name"; its buttons reply to the caller, and its label shows its
	/// text with the arguments filled in.
	/// </summary>
	static GameObject ShowMessage(string name, GameObject caller, params string[] args)
	{
		GameObject go = PushGui("Messages/" + name, string.Empty);
		if (go == null)
			return null;
		UILabel label = utiles.findChildByName<UILabel>(go, "Label");
		// The label text is used as a format string only when arguments are given. For example,
		// ShowUserIsBlockedMessage(caller, "player1") turns a label of "{0} is blocked" into
		// "player1 is blocked". With no arguments, braces stay as written.
		if (label != null && args.Length > 0)
			label.text = string.Format(label.text, args);
		// Only buttons and inputs whose prefab left no target are pointed at the caller, so a
		// preset target keeps its own; with a null caller they stay without one.
		foreach (UIButtonMessageParam button in go.GetComponentsInChildren<UIButtonMessageParam>(true))
			if (button.target == null)
				button.target = caller;
		foreach (UIInput input in go.GetComponentsInChildren<UIInput>(true))
			if (input.eventReceiver == null)
				input.eventReceiver = caller;
		foreach (MessageInput input in go.GetComponentsInChildren<MessageInput>(true))
			if (input.target == null)
				input.target = caller;
		return go;
	}

	static GameObject ShowProgress(string name, GameObject caller)
	{
		GameObject go = ShowMessage(name, caller);
		// Recording it here is what lets DestroyLastProgress find and close it later.
		if (go != null)
			progresses.Add(go);
		return go;
	}

	public static GameObject ShowPleaseWait(GameObject caller)
	{
		return ShowProgress("PleaseWait", caller);
	}

	public static GameObject ShowQuitMessage(GameObject caller)
	{
		return ShowMessage("Quit", caller);
	}

	public static GameObject ShowEnterPasswordMessage(GameObject caller)
	{
		return ShowMessage("EnterPassword", caller);
	}

	public static GameObject ShowWrongPasswordMessage()
	{
		return ShowMessage("WrongPassword", null);
	}

	// Sets the text the dialog's input starts with.
	static GameObject WithInputText(GameObject go, string text)
	{
		if (go != null)
			go.GetComponentInChildren<UIInput>().text = text;
		return go;
	}

	// Notices: OK closes them.
	public static GameObject ShowDriftClubIsNotAvailableInOffline()
	{
		return ShowMessage("DriftClubIsNotAvailableInOffline", null);
	}

	public static GameObject ShowDriftOnlineIsNotAvailableForOffline(string error)
	{
		return ShowMessage("DriftOnlineIsNotAvailableForOffline", null, error);
	}

	public static GameObject ShowFriendsAreNotAvailableInOffline()
	{
		return ShowMessage("FriendsAreNotAvailableInOffline", null);
	}

	public static GameObject ShowProblemInConnectingServer()
	{
		return ShowMessage("ProblemInConnectingServer", null);
	}

	public static GameObject ShowServerNotRespondingTryLater(GameObject caller)
	{
		return ShowMessage("ServerNotRespondingTryLater", caller);
	}

	public static GameObject ShowGameIsOldVersion()
	{
		return ShowMessage("GameIsOldVersion", null);
	}

	public static GameObject ShowUpdateToJoin()
	{
		return ShowMessage("UpdateToJoin", null);
	}

	public static GameObject ShowRoomIsFull()
	{
		return ShowMessage("RoomIsFull", null);
	}

	public static GameObject CannotFindRoom()
	{
		return ShowMessage("CannotFindRoom", null);
	}

	public static GameObject ShowLessThanTwoMinutesLeft()
	{
		return ShowMessage("LessThanTwoMinutesLeft", null);
	}

	public static GameObject ShowYouDontHaveSoccerArena()
	{
		return ShowMessage("YouDontHaveSoccerArena", null);
	}

	public static GameObject ShowWrongPasswordLength()
	{
		return ShowMessage("WrongPasswordLength", null);
	}

	public static GameObject ShowTimeLimitExceeded()
	{
		return ShowMessage("TimeLimitExceeded", null);
	}

	public static GameObject ShowNoStateToShow(GameObject caller)
	{
		return ShowMessage("NoStateToShow", caller);
	}

	public static GameObject ShowUserIsBlockedMessage(GameObject caller, string name)
	{
		return ShowMessage("UserIsBlocked", caller, name);
	}

	public static GameObject ShowBanMessage(GameObject caller, string message, string timeLeft, int banType)
	{
		// banType goes in as text, as the third format argument after the message and the time
		// left.
		return ShowMessage("Ban", caller, message, timeLeft, banType.ToString());
	}

	public static GameObject ShowCreateClubError(string error)
	{
		return ShowMessage("CreateClubError", null, error);
	}

	public static GameObject ShowJoinClubError(string error)
	{
		return ShowMessage("JoinClubError", null, error);
	}

	public static GameObject ShowToggleLockClubError(string error)
	{
		return ShowMessage("ToggleLockClubError", null, error);
	}

	public static GameObject ShowClubKickError(string message)
	{
		return ShowMessage("ClubKickError", null, message);
	}

	public static GameObject ShowGetClubInfoMessage(string message)
	{
		return ShowMessage("GetClubInfo", null, message);
	}

	public static GameObject ShowReportPlayerMessage(string message)
	{
		return ShowMessage("ReportPlayer", null, message);
	}

	// Shown once a second while players are missing; each goes after a second by itself.
	public static GameObject ShowWaitingOtherPlayers()
	{
		return ShowMessage("WaitingOtherPlayers", null);
	}

	// Progress dialogs: they stay until DestroyLastProgress.
	public static GameObject ShowLoadingTopPlayers(GameObject caller)
	{
		return ShowProgress("LoadingTopPlayers", caller);
	}

	public static GameObject ShowJoiningClub(GameObject caller)
	{
		return ShowProgress("JoiningClub", caller);
	}

	public static GameObject ShowLeavingClub(GameObject caller)
	{
		return ShowProgress("LeavingClub", caller);
	}

	public static GameObject ShowChangingClubState(GameObject caller)
	{
		return ShowProgress("ChangingClubState", caller);
	}

	public static GameObject ShowKickingPlayer(GameObject caller)
	{
		return ShowProgress("KickingPlayer", caller);
	}

	public static GameObject ShowCreatingEvent(GameObject caller)
	{
		return ShowProgress("CreatingEvent", caller);
	}

	public static GameObject ShowUpgradingEvent(GameObject caller)
	{
		return ShowProgress("UpgradingEvent", caller);
	}

	public static GameObject ShowReportingPlayer(GameObject caller)
	{
		return ShowProgress("ReportingPlayer", caller);
	}

	// Questions: their buttons reply to the caller.
	public static GameObject ShowReportMessage(GameObject caller)
	{
		return ShowMessage("Report", caller);
	}

	public static GameObject ShowMuteMessage(GameObject caller, string name)
	{
		return ShowMessage("Mute", caller, name);
	}

	public static GameObject ShowInviteMessage(GameObject caller, string name)
	{
		return ShowMessage("Invite", caller, name);
	}

	public static GameObject ShowJoinMessage(GameObject caller, string name)
	{
		return ShowMessage("Join", caller, name);
	}

	public static GameObject ShowDeleteChatMessage(GameObject caller, string name)
	{
		return ShowMessage("DeleteChat", caller, name);
	}

	public static GameObject ShowKickPlayerFromClubConfirmation(GameObject caller, string name)
	{
		return ShowMessage("KickPlayerFromClub", caller, name);
	}

	public static GameObject ShowCreateClubMessage(GameObject caller, string info)
	{
		return ShowMessage("CreateClub", caller, info);
	}

	public static GameObject ShowFailedToGetRewards(GameObject caller)
	{
		return ShowMessage("FailedToGetRewards", caller);
	}

	// The claim screen for the rewards won.
	public static RewardClaimGui ShowRewardClaim(List<RewardsChecker.MergedReward> rewards)
	{
		GameObject go = PushGui("RewardClaim", string.Empty);
		if (go == null)
			return null;
		RewardClaimGui gui = go.GetComponentInChildren<RewardClaimGui>();
		// These are the rewards that RewardClaimGui.Initialize lists and its claim sends by id;
		// Initialize is not called here, so the label is filled only once it runs.
		gui.rewards = rewards;
		return gui;
	}

	public static GameObject ShowEnterTextToProceed(GameObject caller)
	{
		return ShowMessage("EnterTextToProceed", caller);
	}

	public static GameObject ShowReportPlayerText(GameObject caller)
	{
		return ShowMessage("ReportPlayerText", caller);
	}

	public static GameObject ShowUploadImageMessage(GameObject caller, Texture2D image)
	{
		GameObject go = ShowMessage("UploadImage", caller);
		if (go != null)
			utiles.findChildByName<UITexture>(go, "Image").mainTexture = image;
		return go;
	}

	// The message typed goes to the caller's OnOK.
	public static GameObject ShowPrivateMessage(GameObject caller, string text, string name)
	{
		// The name fills the label's format, and the text given becomes the input's starting text.
		return WithInputText(ShowMessage("PrivateMessage", caller, name), text);
	}

	public static GameObject ShowEditPlayerName(GameObject caller, string name)
	{
		return WithInputText(ShowMessage("EditPlayerName", caller), name);
	}
}
