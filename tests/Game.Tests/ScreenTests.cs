/*
 * Drives the game's UI components through simulated taps and frames and checks what they leave
 * behind: screen stacking, dialog replies, quit confirmation, stored preferences, grid selection,
 * list paging and timed labels. Receiver turns each message it handles into a string in got, so a
 * test can compare the exact calls its target received and their order. Click imitates a user tap
 * by sending the press, release and click messages and then running one frame, so work that waits
 * for a frame is done by the next assertion. Tests that need the garage scene boot the host
 * themselves.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class Receiver : MonoBehaviour
{
	/// <summary>
	/// One entry per handled message, in arrival order; tests compare either the whole list or its
	/// last entry.
	/// </summary>
	public List<string> got = new List<string>();
	void OnPasswordSubmit(string text) { got.Add("submit " + text); }
	void OnPasswordCancel(string text) { got.Add("cancel"); }
	void OnPicked(string text) { got.Add("picked " + text); }
	void OnSelectItem() { got.Add("selected"); }
	/// <summary>
	/// SendMessage with a GameObject argument lands on this overload, and one sent without an
	/// argument lands on the parameterless one above; the grid test relies on both.
	/// </summary>
	void OnSelectItem(GameObject item) { got.Add("select " + item.name); }
	void OnUnSelectItem() { got.Add("unselect"); }
	void OnToggled(bool on) { got.Add("toggled " + on); }
	/// <summary>
	/// BetterList reports its new first index through this message.
	/// </summary>
	void UpdateItems(int index) { got.Add("items " + index); }
	void Paint() { got.Add("paint"); }
}

public class ScreenTests : GameTest
{
	/// <summary>
	/// Sends press down, press up and click in the order a tap produces them; DontRequireReceiver
	/// keeps objects with no handler from raising an error. The trailing frame lets destruction and
	/// other deferred work finish before the caller asserts.
	/// </summary>
	static void Click(GameObject go)
	{
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		EngineLoop.Frame();
	}

	/// <summary>
	/// Builds a bare screen named and labelled with name, so a GameObject.Find by that name shows
	/// whether the screen is open.
	/// </summary>
	static GameObject Screen(string name)
	{
		var go = new GameObject(name);
		go.AddComponent<UILabel>().text = name;
		return go;
	}

	[Fact]
	public void ScreenOpensAndBackRestoresThePreviousOne()
	{
		Host.Boot();
		EngineLoop.RegisterPrefab("screenA", () => Screen("screenA"));
		EngineLoop.RegisterPrefab("screenB", () => Screen("screenB"));
		var manager = Manager.Instance;

		// The privacy policy button pushes one command on the manager's stack, and its Back button
		// pops it, leaving the stack empty.
		Click(GameObject.Find("_Inst_GarageScene/PrivacyPolicyButton"));
		Assert.NotNull(GameObject.Find("PrivacyPolicy"));
		Assert.Equal(1, manager.GetStackCommandsCount());
		Click(GameObject.Find("PrivacyPolicy/Back"));
		Assert.Null(GameObject.Find("PrivacyPolicy"));
		Assert.Equal(0, manager.GetStackCommandsCount());

		CreatePrefabCommand.Do(new[] { "screenA" }, AddToPoolProperty.AddType.ReplaceLast, "MainMenuView");
		Assert.NotNull(GameObject.Find("screenA"));
		// ReplaceLast puts screenB in place of screenA in the MainMenuView pool; the frame lets
		// the replaced screenA finish being destroyed before it is checked.
		CreatePrefabCommand.Do(new[] { "screenB" }, AddToPoolProperty.AddType.ReplaceLast, "MainMenuView");
		EngineLoop.Frame();
		Assert.Null(GameObject.Find("screenA"));
		Assert.NotNull(GameObject.Find("screenB"));

		// Exit goes back one step: screenB closes, screenA is restored and the pool holds one
		// command again; a second Exit closes screenA and empties the stack.
		Click(GameObject.Find("_Inst_GarageScene/Exit"));
		Assert.Null(GameObject.Find("screenB"));
		Assert.NotNull(GameObject.Find("screenA"));
		Assert.Single(manager.GetPool("MainMenuView").commands);

		Click(GameObject.Find("_Inst_GarageScene/Exit"));
		Assert.Null(GameObject.Find("screenA"));
		Assert.Equal(0, manager.GetStackCommandsCount());
	}

	[Fact]
	public void DialogRepliesReachTheCaller()
	{
		Host.Boot();
		var caller = new GameObject("caller").AddComponent<Receiver>();

		// The dialog answers to caller: OK sends OnPasswordSubmit with the input's text, here
		// 1234, and Cancel sends OnPasswordCancel; either button closes the dialog.
		var dialog = GuiManager.ShowEnterPasswordMessage(caller.gameObject);
		dialog.GetComponentInChildren<UIInput>().text = "1234";
		Click(dialog.transform.Find("OK").gameObject);
		Assert.Equal(new[] { "submit 1234" }, caller.got);
		// The == comparison uses Unity's overloaded equality, which treats a destroyed object as
		// null; Assert.Null would see the live C# reference and fail.
		Assert.True(dialog == null);

		dialog = GuiManager.ShowEnterPasswordMessage(caller.gameObject);
		Click(dialog.transform.Find("Cancel").gameObject);
		Assert.Equal("cancel", caller.got[1]);
		Assert.True(dialog == null);

		var info = GuiManager.ShowWrongPasswordMessage();
		Assert.Equal("Wrong password", info.GetComponentInChildren<UILabel>().text);
		// Escape closes the info box, and the frame lets its destruction complete.
		GuiManager.OnEscape();
		EngineLoop.Frame();
		Assert.True(info == null);
	}

	[Fact]
	public void QuitAsksUntilTheBoxIsTicked()
	{
		Host.Boot();
		Manager.Instance.AskForQuit();
		// The quit dialog is found through its DontAskAgain component, whose parent is the
		// dialog's root.
		var dialog = Object.FindObjectOfType<DontAskAgain>().transform.parent.gameObject;
		Click(dialog.transform.Find("Cancel").gameObject);
		Assert.False(Application.quitRequested);
		Assert.True(dialog == null);

		Manager.Instance.AskForQuit();
		dialog = Object.FindObjectOfType<DontAskAgain>().transform.parent.gameObject;
		// Ticking the box before OK records exitpopup in the static DontAskAgainList, so the next
		// AskForQuit requests the quit without waiting for a click.
		Click(dialog.transform.Find("DontAskAgain").gameObject);
		Click(dialog.transform.Find("OK").gameObject);
		Assert.True(Application.quitRequested);
		Assert.True(DontAskAgain.DontAskAgainList["exitpopup"]);

		// The flag is reset first so the assertion below can only pass through this third
		// AskForQuit.
		Application.quitRequested = false;
		Manager.Instance.AskForQuit();
		Assert.True(Application.quitRequested);
		Assert.Single(Object.FindObjectsOfType<DontAskAgain>());
		// The list and the flag are static and outlive this test, so they are reset for the tests
		// that follow.
		DontAskAgain.DontAskAgainList.Clear();
		Application.quitRequested = false;
	}

	[Fact]
	public void ButtonsSendAndStoreWhatTheySay()
	{
		// The three button components share one object, so a single click exercises all of them.
		var target = new GameObject("target").AddComponent<Receiver>();
		var button = new GameObject("button");
		var message = button.AddComponent<UIButtonMessageParam>();
		message.target = target.gameObject;
		message.functionName = "OnPicked";
		message.parameter = "red";
		var pref = button.AddComponent<UIButtonSetPlayerPref>();
		pref.key = "colour";
		pref.val = "red";
		var fromLabel = button.AddComponent<UIButtonSetPlayerPrefFromLabel>();
		fromLabel.key = "shown";
		fromLabel.label = button.AddComponent<UILabel>();
		fromLabel.label.text = "Red car";
		EngineLoop.Frame();
		Click(button);
		// UIButtonMessageParam calls functionName on target with parameter, and the two pref
		// components store val and the label's current text under their keys.
		Assert.Equal(new[] { "picked red" }, target.got);
		Assert.Equal("red", PlayerPrefsWrapper.GetString("colour"));
		Assert.Equal("Red car", PlayerPrefsWrapper.GetString("shown"));

		// A disabled UIButtonSetPlayerPref stores nothing on click, so changing val to blue leaves
		// red stored.
		pref.enabled = false;
		pref.val = "blue";
		Click(button);
		Assert.Equal("red", PlayerPrefsWrapper.GetString("colour"));

		// LabelPlayerPref works both ways: one frame loads the stored value into the label, and a
		// later frame writes a changed label text back under the same key.
		PlayerPrefsWrapper.SetString("nick", "Sam");
		var labelled = new GameObject("nick");
		var label = labelled.AddComponent<UILabel>();
		labelled.AddComponent<LabelPlayerPref>().key = "nick";
		EngineLoop.Frame();
		Assert.Equal("Sam", label.text);
		label.text = "Max";
		EngineLoop.Frame();
		Assert.Equal("Max", PlayerPrefsWrapper.GetString("nick"));

		var box = new GameObject("box").AddComponent<UICheckboxDynamic>();
		box.checkKey = "sound";
		box.target = target.gameObject;
		box.functionName = "OnToggled";
		EngineLoop.Frame();
		// The click stores the new state as the lowercase string true under checkKey and calls
		// functionName on target with a bool, which Receiver formats as True.
		Click(box.gameObject);
		Assert.Equal("true", PlayerPrefsWrapper.GetString("sound"));
		Assert.Equal("toggled True", target.got[target.got.Count - 1]);
		// A box checked in the inspector comes back unchecked once "false" is stored.
		var saved = new GameObject("saved");
		// The object stays inactive while checkKey, isChecked and the target are set, so all of
		// them are in place when activation reads the stored value.
		saved.SetActive(false);
		var kept = saved.AddComponent<UICheckboxDynamic>();
		kept.checkKey = "sound";
		kept.isChecked = true;
		kept.target = target.gameObject;
		kept.functionName = "OnToggled";
		PlayerPrefsWrapper.SetString("sound", "false");
		saved.SetActive(true);
		Assert.False(kept.isChecked);
		Assert.Equal("toggled False", target.got[target.got.Count - 1]);

		// A selected radio button clicked again, with unselect allowed, is unselected once.
		var radio = new GameObject("radio");
		// Group and unselect flag are set while the object is inactive, before the listener
		// starts.
		radio.SetActive(false);
		var listener = radio.AddComponent<EventListener>();
		listener.radiobuttonGroup = 7;
		listener.enableRadioUnselect = true;
		radio.SetActive(true);
		int unselected = 0;
		// The handler is attached after activation, so only the clicks count: the first selects,
		// the second unselects.
		listener.OnUnselected += (self, data) => unselected++;
		Click(radio);
		Click(radio);
		Assert.False(listener.IsActive);
		Assert.Equal(1, unselected);

		var holder = new GameObject("holder");
		var wanted = holder.AddComponent<TimerLabel>();
		wanted.enabled = false;
		// enableComponent takes a type name and switches that component on, here the disabled
		// TimerLabel on the same object.
		holder.AddComponent<EnableComponent>().enableComponent("TimerLabel");
		Assert.True(wanted.enabled);
	}

	[Fact]
	public void GridSelectionAndListPaging()
	{
		var grid = new GameObject("grid").AddComponent<UIGridSelected>();
		var target = new GameObject("target").AddComponent<Receiver>();
		grid.targets = new[] { target.gameObject };
		var first = new GameObject("first");
		var fade = first.AddComponent<UIGridChangeAlphaOnSelect>();
		fade.selectedAlpha = 1f;
		fade.unselectedAlpha = 0.4f;
		var firstLabel = first.AddComponent<UILabel>();
		var second = new GameObject("second");
		second.AddComponent<Receiver>();
		// Selecting first and then second fades first to unselectedAlpha, 0.4, and sends
		// OnSelectItem with the chosen object to the target once per selection; the newly selected
		// object gets the parameterless OnSelectItem, which is why second carries a Receiver.
		grid.Selected = first;
		grid.Selected = second;
		Assert.Equal(0.4f, firstLabel.color.a);
		Assert.Equal(new[] { "select first", "select second" }, target.got);
		Assert.Equal(new[] { "selected" }, second.GetComponent<Receiver>().got);

		// The button forwards function to whatever the grid has selected, here second, so paint
		// follows selected in its log.
		var button = new GameObject("paint").AddComponent<UIButtonSendMessageToGridSelected>();
		button.grid = grid;
		button.function = "Paint";
		Click(button.gameObject);
		Assert.Equal("paint", second.GetComponent<Receiver>().got[1]);

		var list = new GameObject("list").AddComponent<BetterList>();
		// Five visible rows of 40 units over 12 items. A drag of 95 covers two whole rows, since
		// 95 = 2 × 40 + 15, so index is expected to be 2 with the remaining 15 as the y offset. A
		// drag of 400 would pass the end; index stops at 7, which is 12 − 5, the last start that
		// still fills five rows, the offset is held at or below zero, and UpdateItemsTarget
		// receives the new index.
		list.rowsCount = 5;
		list.cellSize = new Vector2(40, 40);
		list.UpdateItemsTarget = target.gameObject;
		list.DoFilling(12);
		list.Drag(new Vector2(0, 95));
		Assert.Equal(2, list.index);
		Assert.Equal(15f, list.transform.localPosition.y, 3);
		list.Drag(new Vector2(0, 400));
		Assert.Equal(7, list.index);
		Assert.True(list.transform.localPosition.y <= 0f);
		Assert.Equal("items 7", target.got[target.got.Count - 1]);
		// Refilling with fewer items than rows resets index to 0.
		list.DoFilling(3);
		Assert.Equal(0, list.index);
	}

	[Fact]
	public void TimedAndAnimatedLabels()
	{
		var typed = new GameObject("typed");
		var label = typed.AddComponent<UILabel>();
		var animated = typed.AddComponent<UILabelAnimated>();
		// At 10 characters per second, half a second types about five characters, and the range 4
		// to 6 allows for frame timing. StartsWith takes the full text first, so it checks that
		// the typed part is a prefix of Hello world; after another second all 11 characters show.
		animated.CPS = 10;
		animated.Text = "Hello world";
		EngineLoop.Run(0.5f);
		Assert.InRange(label.text.Length, 4, 6);
		Assert.StartsWith(label.text, "Hello world");
		EngineLoop.Run(1f);
		Assert.Equal("Hello world", label.text);

		var timer = new GameObject("timer").AddComponent<TimerLabel>();
		timer.label = timer.gameObject.AddComponent<UILabel>();
		// Set shows the text for onScreenTime: at 0.5 s the object is still active, and by 1.1 s
		// it is hidden and the label emptied.
		timer.onScreenTime = 1f;
		timer.Set("Drift!");
		EngineLoop.Run(0.5f);
		Assert.True(timer.gameObject.activeSelf);
		EngineLoop.Run(0.6f);
		Assert.False(timer.gameObject.activeSelf);
		Assert.Equal(string.Empty, timer.label.text);

		var images = new GameObject("images").AddComponent<CycleImages>();
		images.enabled = false;
		images.allImages = new[] { new GameObject("a"), new GameObject("b") };
		images.cycleButton = new GameObject("next").AddComponent<UIImageButton>();
		images.cycleButton.gameObject.AddComponent<UILabel>();
		// The first call shows image 0 and hides the others; reaching the last image changes the
		// button label to continue, and with loopImages on one more call wraps imageIndex back to
		// 0.
		images.NextImage();
		Assert.True(images.allImages[0].activeSelf);
		Assert.False(images.allImages[1].activeSelf);
		images.NextImage();
		Assert.True(images.allImages[1].activeSelf);
		Assert.Equal("continue", images.cycleButton.GetComponentInChildren<UILabel>().text);
		images.loopImages = true;
		images.NextImage();
		Assert.Equal(0, images.imageIndex);

		var shower = new GameObject("shower").AddComponent<ShowHideObjects>();
		shower.mainButtonCollider = new GameObject("main");
		shower.allObjects = new[] { new GameObject("panel") };
		shower.showDuration = 1f;
		// The first frame hides the objects in allObjects; OnMouseDown shows them and hides the
		// main button, and once showDuration of 1 s has passed, run here as 1.2 s, both flip back.
		EngineLoop.Frame();
		Assert.False(shower.allObjects[0].activeSelf);
		shower.OnMouseDown();
		Assert.True(shower.allObjects[0].activeSelf);
		Assert.False(shower.mainButtonCollider.activeSelf);
		EngineLoop.Run(1.2f);
		Assert.False(shower.allObjects[0].activeSelf);
		Assert.True(shower.mainButtonCollider.activeSelf);

		// Not looping, a press on the last image sends the event and loads the level.
		images.loopImages = false;
		images.eventName = "Paint";
		images.levelToLoad = "EmptyScene";
		var painted = images.gameObject.AddComponent<Receiver>();
		// From index 0 the first call reaches the last image, index 1; the second, made on the
		// last image without looping, keeps the index, sends eventName to the component's own
		// object, where Receiver logs paint, and loads levelToLoad.
		images.NextImage();
		images.NextImage();
		Assert.Equal(1, images.imageIndex);
		Assert.Equal(new[] { "paint" }, painted.got);
		Assert.Equal("EmptyScene", Application.loadedLevelName);
	}
}
