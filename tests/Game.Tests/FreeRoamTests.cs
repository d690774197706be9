/*
 * Drives the free-roam level through the host and checks what the free-mode, time-trial and shared
 * HUD logic on the MAIN object produce. Each test seeds saved preferences first and then loads the
 * level. It then moves the engine clock on with EngineLoop and sends MAIN the same messages the
 * game's own objects would. Results are read back from components, UI objects and GameData.
 */
using UnityEngine;
using Xunit;

public class FreeRoamTests : GameTest
{
	/// <summary>
	/// Stores the free game logic before the load so the level starts in free mode, then runs one
	/// second so MAIN exists; tests that need the driving controls or the HUD run twelve more
	/// seconds first.
	/// </summary>
	static GameObject LoadFreeRoam()
	{
		Host.Boot();
		PlayerPrefsWrapper.SetString("gameLogicType", "free");
		Assert.True(Host.Execute("load " + Levels.FreeRoamLevel));
		EngineLoop.Run(1f);
		return GameObject.Find("MAIN");
	}

	[Fact]
	public void FreeRoamSpawnsTheSavedCarAndKeysDriveIt()
	{
		PlayerPrefsWrapper.SetInt("NOS", 2);
		// The best score is keyed by level name plus "_Score", so 1200 is expected back as the
		// label "Highest Score: 1200".
		PlayerPrefsWrapper.SetFloat(Levels.FreeRoamLevel + "_Score", 1200f);
		var main = LoadFreeRoam();
		var free = main.GetComponent<InitializeFreeMode>();
		Assert.True(free.enabled);
		Assert.Equal("LandCruiser", free.current_body_model);
		Assert.Same(free.playerCar.GetComponent<CarControl>(), main.GetComponent<CarMain>().getSelectedCar());
		// With a NOS stock of 2, the saved car is expected to carry a NOS kit under its nostank
		// child.
		Assert.NotNull(free.playerCar.transform.Find("nostank/NOS_kit(Clone)"));
		Assert.Equal("Highest Score: 1200", free.highScoreLabel.text);
		// The path game's HUD stays hidden out of path mode.
		Assert.Null(GameObject.Find("UI Root/Continue"));

		var car = free.playerCar.GetComponent<CarControl>();
		EngineLoop.Run(12f);
		Assert.True(main.GetComponent<RelayGUIInput>().enableControls);
		Input.Press(KeyCode.UpArrow);
		Input.Press(KeyCode.LeftArrow);
		EngineLoop.Run(1f);
		// One second of holding Up and Left must push throttle above 0.5 and steering below -0.5,
		// left being negative.
		Assert.True(car.motorInput > 0.5f);
		Assert.True(car.steerInput < -0.5f);
		Input.Release(KeyCode.UpArrow);
		Input.Release(KeyCode.LeftArrow);
	}

	[Fact]
	public void StyleNoticesShowTheirIconAndXpOnce()
	{
		var main = LoadFreeRoam();
		EngineLoop.Run(12f);
		var free = main.GetComponent<InitializeFreeMode>();
		var xp = GameObject.Find("UI Root/XpAnimation");
		// Read before the messages so the check after two EagleSits can prove the counter rose by
		// one, not two.
		int falcons = GameData.Current.FalconSitsCount;

		main.SendMessage("EagleSits");
		Assert.True(free.styleGui.gameObject.activeSelf);
		Assert.Equal("eaglesits", free.styleGui.texture.File);
		var shownXp = GameObject.Find("UI Root/XpAnimation");
		Assert.Equal("50XP", shownXp.GetComponentInChildren<UILabel>().text);
		main.SendMessage("EagleSits");
		Assert.Equal(falcons + 1, GameData.Current.FalconSitsCount);

		// After 2.2 seconds both the XP animation and the style notice are expected to have hidden
		// themselves.
		EngineLoop.Run(2.2f);
		Assert.False(shownXp.activeSelf);
		Assert.False(free.styleGui.gameObject.activeSelf);

		// A donut reuses the same style notice, with a multiplier label starting with "x" and the
		// car360 icon.
		main.SendMessage("didDonut");
		Assert.StartsWith("x", free.styleGui.label.text);
		Assert.Equal("car360", free.styleGui.texture.File);
	}

	[Fact]
	public void SessionUseIsCountedOnceAndOnlyWithinStock()
	{
		PlayerPrefsWrapper.SetInt("NOS", 5);
		PlayerPrefsWrapper.SetInt("ConsumedNos", 3);
		PlayerPrefsWrapper.SetInt("SMOKE", 2);
		var main = LoadFreeRoam();
		var input = main.GetComponent<RelayGUIInput>();
		input.consumedNos = 2;
		input.consumedSmoke = 4;
		main.SendMessage("RegisterStats");
		// Worked numbers: 3 stored plus 2 this session gives 5, which is within the NOS stock of
		// 5, so it is added. Smoke asks for 4 against a stock of 2, so nothing is added and
		// ConsumedSmoke stays 0.
		Assert.Equal(5, PlayerPrefsWrapper.GetInt("ConsumedNos"));
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("ConsumedSmoke"));
		// A second RegisterStats leaves 5, so a session is counted only once.
		main.SendMessage("RegisterStats");
		Assert.Equal(5, PlayerPrefsWrapper.GetInt("ConsumedNos"));
	}

	[Fact]
	public void PauseFreezesTimeAndHidesTheHud()
	{
		var main = LoadFreeRoam();
		EngineLoop.Run(12f);
		var hud = GameObject.Find("UI Root/Anchor - Bottom Right - CarControls");
		Assert.True(Host.Execute("click UI Root/Pause Button"));
		Assert.Equal(0f, Time.timeScale);
		Assert.True(main.GetComponent<CarMain>().gamePaused);
		Assert.False(hud.activeSelf);
		Assert.True(GUIManager.instance.pauseGame);

		Assert.True(Host.Execute("click UI Root/Pause Button"));
		Assert.Equal(1f, Time.timeScale);
		Assert.True(hud.activeSelf);
		Assert.False(GUIManager.instance.pauseGame);
	}

	[Fact]
	public void TimedObjectShowsItsNoticeAndTellsMain()
	{
		var main = LoadFreeRoam();
		EngineLoop.Run(12f);
		var free = main.GetComponent<InitializeFreeMode>();
		var laser = new GameObject("laser").AddComponent<LookAtTarget>();
		free.laserLookAtTarget = new[] { laser };

		// Set shows the notice and also points each laser in laserLookAtTarget at the player car.
		free.styleGui.Set("x3", "hithat");
		Assert.Equal("x3", free.styleGui.label.text);
		Assert.Equal("hithat", free.styleGui.texture.File);
		Assert.Same(free.playerCar.transform, laser.target);

		// The notice clears its label and hides after about two seconds, but the lasers keep their
		// target for about two seconds more.
		EngineLoop.Run(2.1f);
		Assert.False(free.styleGui.gameObject.activeSelf);
		Assert.Equal(string.Empty, free.styleGui.label.text);
		EngineLoop.Run(2f);
		Assert.Null(laser.target);
	}

	[Fact]
	public void TimeTrialSpawnsTheCarAndCollectsCones()
	{
		Host.Boot();
		// No gameLogicType is stored in this fresh data folder, and the level is expected to start
		// in time-trial mode with gameTime set to 30.
		PlayerPrefsWrapper.SetInt("gameTime", 30);
		Assert.True(Host.Execute("load " + Levels.FreeRoamLevel));
		EngineLoop.Run(12f);
		var trial = GameObject.Find("MAIN").GetComponent<InitializeTimeTrialMode>();
		Assert.True(trial.enabled);
		Assert.NotNull(trial.playerCar);
		Assert.NotNull(trial.nextCone);
		// The three difficulty counters are summed so the check holds whichever difficulty the
		// cone belongs to.
		int cones = GameData.Current.ConeEasyCount + GameData.Current.ConeMediumCount + GameData.Current.ConeHardCount;
		trial.playerCar.transform.position = trial.nextCone.transform.position;
		// One frame with the car on the cone is enough for the pickup to register.
		EngineLoop.Frame();
		Assert.Equal(cones + 1, GameData.Current.ConeEasyCount + GameData.Current.ConeMediumCount + GameData.Current.ConeHardCount);
	}
}
