using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class Receiver : MonoBehaviour
{
	public List<string> got = new List<string>();
	void OnPasswordSubmit(string text) { got.Add("submit " + text); }
	void OnPasswordCancel(string text) { got.Add("cancel"); }
	void OnPicked(string text) { got.Add("picked " + text); }
	void OnSelectItem(GameObject item) { got.Add("select " + item.name); }
	void OnUnSelectItem() { got.Add("unselect"); }
	void OnToggled(bool on) { got.Add("toggled " + on); }
	void UpdateItems(int index) { got.Add("items " + index); }
	void Paint() { got.Add("paint"); }
}

public class ScreenTests : GameTest
{
	static void Click(GameObject go)
	{
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		EngineLoop.Frame();
	}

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

		Click(GameObject.Find("_Inst_GarageScene/PrivacyPolicyButton"));
		Assert.NotNull(GameObject.Find("PrivacyPolicy"));
		Assert.Equal(1, manager.GetStackCommandsCount());
		Click(GameObject.Find("PrivacyPolicy/Back"));
		Assert.Null(GameObject.Find("PrivacyPolicy"));
		Assert.Equal(0, manager.GetStackCommandsCount());

		CreatePrefabCommand.Do(new[] { "screenA" }, AddToPoolProperty.AddType.ReplaceLast, "MainMenuView");
		Assert.NotNull(GameObject.Find("screenA"));
		CreatePrefabCommand.Do(new[] { "screenB" }, AddToPoolProperty.AddType.ReplaceLast, "MainMenuView");
		EngineLoop.Frame();
		Assert.Null(GameObject.Find("screenA"));
		Assert.NotNull(GameObject.Find("screenB"));

		Click(GameObject.Find("_Inst_GarageScene/Exit"));
		Assert.Null(GameObject.Find("screenB"));
		Assert.NotNull(GameObject.Find("screenA"));
		Assert.Single(manager.GetPool("MainMenuView").commands);

		Click(GameObject.Find("_Inst_GarageScene/Exit"));
		Assert.Null(GameObject.Find("screenA"));
		Assert.Equal(0, manager.GetStackCommandsCount());
	}
}
