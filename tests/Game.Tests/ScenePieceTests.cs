/*
 * Tests how scene pieces behave once they run inside the engine loop: the player-name decal on
 * cars, sprite-sheet animation, flashing lights, the night lightmap switch, scene-specific car
 * materials and finger gestures. Each test builds its objects, drives time with EngineLoop.Run or
 * EngineLoop.Frame, and asserts on component state. The decal tests share FreeRoamCar, which boots
 * the host and loads the free-roam level. They also share Projector and DecalTexture, which read
 * the decal's shown mesh and material. The lightmap test resets the global LightmapSettings in a
 * finally block, so later tests do not start with the night maps.
 */
using Edelweiss.DecalSystem;
using UnityEngine;
using Xunit;

/// <summary>Area A14: the name decal, sprite sheets, flashes, lightmaps, scene material and taps.</summary>
public class ScenePieceTests : GameTest
{
	// Records the gesture messages that TBTap and TBLongPress send to their object.
	public class GestureReceiver : MonoBehaviour
	{
		/// <summary>
		/// Each field holds the component passed with the last message and stays null until one
		/// arrives, so tests can also assert that a message was not sent.
		/// </summary>
		public TBComponent tapped, pressed;
		void OnTap(TBComponent source) { tapped = source; }
		void OnLongPress(TBComponent source) { pressed = source; }
	}

	static GameObject FreeRoamCar()
	{
		// The game logic type is stored after boot and before the load command, and the level then
		// runs for one second of game time before InitializeFreeMode on MAIN is asked for its
		// player car.
		Host.Boot();
		PlayerPrefsWrapper.SetString("gameLogicType", "free");
		Assert.True(Host.Execute("load " + Levels.FreeRoamLevel));
		EngineLoop.Run(1f);
		return GameObject.Find("MAIN").GetComponent<InitializeFreeMode>().playerCar;
	}

	static DecalProjector Projector(DecalLabelDynamic label)
	{
		DecalsMesh shown = label.GetComponentInChildren<DS_Decals>().shownMesh;
		// Assert.Single fails the test unless the shown decal mesh has exactly one projector, so
		// the index-0 read that follows is guarded.
		Assert.Single(shown.projectors);
		return shown.projectors[0];
	}

	static Texture DecalTexture(DecalLabelDynamic label)
	{
		return label.GetComponentInChildren<DS_Decals>().CurrentMaterial.mainTexture;
	}

	// A14.1
	[Fact]
	public void TheSpawnedCarCarriesTheStoredPlayerName()
	{
		// The name is stored before the car is spawned, so the label and the UILabel on
		// DecalLabelRenderer can be checked straight after the level loads.
		PlayerPrefsWrapper.SetString("playerName", "Drifter");
		var label = FreeRoamCar().transform.Find("NameDecal").GetComponent<DecalLabelDynamic>();

		Assert.Equal("Drifter", label.Text);
		Assert.Equal("Drifter", GameObject.Find("DecalLabelRenderer/Label").GetComponent<UILabel>().text);
		// 7 characters of half a line's height at scale 40 make a 140 x 40 texture, times Scale 0.2.
		Assert.Equal(140, DecalTexture(label).width);
		// The projector's x and z follow the texture size times Scale: 140 × 0.2 = 28 and 40 × 0.2
		// = 8, while y stays 1.2.
		Assert.Equal(new Vector3(28f, 1.2f, 8f), Projector(label).scale);
	}

	// A14.2
	[Fact]
	public void SpriteSheetStepsThroughItsTiles()
	{
		var sign = new GameObject("sign");
		sign.AddComponent<MeshRenderer>();
		var anim = sign.AddComponent<AnimTextureUV>();
		anim.uvAnimationTileX = 4;
		anim.uvAnimationTileY = 2;
		Material material = sign.renderer.material;

		EngineLoop.Run(0.2f);
		// A 4 by 2 sheet gives 8 frames, each a quarter wide and half high, and frame 0 sits at
		// offset y 0.5.
		Assert.Equal(8, anim.totalFrames);
		Assert.Equal(0, anim.index);
		Assert.Equal(new Vector2(0f, 0.5f), material.mainTextureOffset);
		Assert.Equal(new Vector2(0.25f, 0.5f), material.mainTextureScale);

		while (anim.index != 5) EngineLoop.Frame();
		// Frame 5 is column 5 % 4 = 1 and row 5 / 4 = 1, giving offset (0.25, 0).
		Assert.Equal(new Vector2(0.25f, 0f), material.mainTextureOffset);
		while (anim.index != 0) EngineLoop.Frame();
		Assert.Equal(new Vector2(0f, 0.5f), material.mainTextureOffset);
		// Returning to frame 0 means a full cycle of 8 tiles has passed, so at least 0.1 s of game
		// time per tile on average.
		Assert.True(Time.time >= 0.8f);
	}

	[Fact]
	public void CameraFlashTogglesItsFlareOnAndOff()
	{
		var lamp = new GameObject("lamp");
		lamp.AddComponent<Light>();
		var flare = lamp.AddComponent<LensFlare>();
		var flash = lamp.AddComponent<CameraFlashRandom>();
		flash.OffLength = flash.OnLength = 0f;

		EngineLoop.Frame();
		// With both lengths set to zero, the flare is off after one frame and stays off through
		// 9.5 s. It is on at 10.5 s and off again at 11.5 s, while the Light itself stays enabled
		// throughout.
		Assert.False(flare.enabled);
		EngineLoop.Run(9.5f);
		Assert.False(flare.enabled);
		EngineLoop.Run(1f);
		Assert.True(flare.enabled);
		EngineLoop.Run(1f);
		Assert.False(flare.enabled);
		Assert.True(lamp.light.enabled);
	}

	[Fact]
	public void NightLightmapReplacesTheDayOneAndSetsTheCubemap()
	{
		var day = new Texture2D(1, 1);
		// LightmapSettings is global engine state, so it is set here and cleared in the finally
		// block whether or not the asserts pass.
		LightmapSettings.lightmaps = new[] { new LightmapData { lightmapFar = day } };
		try
		{
			var car = new GameObject("car");
			car.AddComponent<MeshRenderer>().materials = new[] { new Material(Shader.Find("Reflective")) };
			var setter = car.AddComponent<CubemapSetter>();
			var night = new GameObject("night");
			night.SetActive(false);
			var change = night.AddComponent<ChangeLightmap>();
			change.newLightmap = "Lightmaps/Night";
			change.newProps = "Lightmaps/NightProbes";
			change.cubeMap = "Cubemaps/Night";

			// Activating the object runs ChangeLightmap, which loads the three resource paths. The
			// car's Reflective material must then share the same cubemap as
			// SceneParameters.Instance.
			night.SetActive(true);
			Assert.Equal("Night", LightmapSettings.lightmaps[0].lightmapFar.name);
			Assert.Equal("NightProbes", LightmapSettings.lightProbes.name);
			Assert.Equal("Night", SceneParameters.Instance.cubmap.name);
			Assert.Same(SceneParameters.Instance.cubmap, car.renderer.materials[0].GetTexture("_Cube"));
		}
		finally
		{
			LightmapSettings.lightmaps = new LightmapData[0];
			LightmapSettings.lightProbes = null;
		}
	}

	[Fact]
	public void SceneMaterialReplacesTheFirstMaterial()
	{
		var furai = new Material(Shader.Find("Furai"));
		new GameObject("SceneParameters").AddComponent<SceneParameters>().parameters =
			new[] { new SceneParameters.Param { name = "FuraiMaterial", asset = furai } };
		var body = new Material(Shader.Find("Body"));
		var glass = new Material(Shader.Find("Glass"));
		var car = new GameObject("car");
		var mesh = car.AddComponent<MeshRenderer>();
		mesh.materials = new[] { body, glass };
		car.AddComponent<LoadSceneSpecificMaterial>();

		EngineLoop.Frame();
		// Only material slot 0 is replaced by the FuraiMaterial asset from SceneParameters, and
		// the glass in slot 1 is kept.
		Assert.Same(furai, mesh.materials[0]);
		Assert.Same(glass, mesh.materials[1]);
	}

	// A14.3
	[Fact]
	public void TapAndLongPressRaiseTheirEventsAndMessages()
	{
		var button = new GameObject("button");
		var tap = button.AddComponent<TBTap>();
		var press = button.AddComponent<TBLongPress>();
		var receiver = button.AddComponent<GestureReceiver>();
		TBTap tapEvent = null;
		TBLongPress pressEvent = null;
		tap.OnTap += source => tapEvent = source;
		press.OnLongPress += source => pressEvent = source;

		FingerGestures.Tap(button, 1, new Vector2(30f, 40f));
		Assert.Same(tap, tapEvent);
		Assert.Same(tap, receiver.tapped);
		Assert.Equal(1, tap.FingerIndex);
		Assert.Equal(new Vector2(30f, 40f), tap.FingerPos);
		// A tap must not raise the long-press event.
		Assert.Null(pressEvent);

		FingerGestures.LongPress(button, 0, new Vector2(5f, 6f));
		Assert.Same(press, pressEvent);
		Assert.Same(press, receiver.pressed);
		Assert.Equal(new Vector2(5f, 6f), press.FingerPos);
	}

	[Fact]
	public void ObjectMovesToTheFingerKeepingItsDistanceFromTheCamera()
	{
		var camera = new GameObject("Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0f, 0f, -10f);
		var ball = new GameObject("ball");
		ball.transform.position = new Vector3(1f, 1f, 5f);
		ball.AddComponent<MoveToFinger>();

		FingerGestures.FingerDown(0, new Vector2(3f, 4f));
		FingerGestures.FingerUp(0);
		// The camera is at z −10, yet the ball takes the finger's x and y and keeps its own z of
		// 5.
		Assert.Equal(new Vector3(3f, 4f, 5f), ball.transform.position);
	}

	// The rules the jobs rest on.

	[Fact]
	public void OtherCarsShowPlayerAndNetworkCarsTheirObjectName()
	{
		PlayerPrefsWrapper.SetString("playerName", "Drifter");
		FreeRoamCar();
		var other = (GameObject)Object.Instantiate(Resources.Load("LandCruiser"));
		EngineLoop.Frame();
		// A LandCruiser that is not the player's car shows "Player" rather than the stored name
		// "Drifter".
		Assert.Equal("Player", other.GetComponentInChildren<DecalLabelDynamic>().Text);

		// A watcher of a multiplayer game: remote cars are named after their players (receiveName).
		GameObject.Find("MAIN").GetComponent<InitializeFreeMode>().enabled = false;
		// The watcher flag is set before the multiplayer time-trial mode is enabled. Only the car
		// spawned after that, with a PhotonView, is expected to take its object name.
		PhotonNetwork.player.customProperties["watcher"] = true;
		GameObject.Find("MAIN").GetComponent<InitializeMultiplayerTimeTrialMode>().enabled = true;
		var remote = (GameObject)Object.Instantiate(Resources.Load("LandCruiser"));
		remote.name = "Alice";
		remote.AddComponent<PhotonView>();
		EngineLoop.Frame();
		Assert.Equal("Alice", remote.GetComponentInChildren<DecalLabelDynamic>().Text);
	}

	[Fact]
	public void DecalRendersAgainOnlyWhenItsTextOrScaleChanges()
	{
		PlayerPrefsWrapper.SetString("playerName", "Drifter");
		var label = FreeRoamCar().transform.Find("NameDecal").GetComponent<DecalLabelDynamic>();
		Texture first = DecalTexture(label);
		EngineLoop.Run(0.5f);
		// Half a second later the texture is still the same object, so the decal has not been
		// rendered again.
		Assert.Same(first, DecalTexture(label));

		label.Text = "Ace";
		EngineLoop.Frame();
		Assert.NotSame(first, DecalTexture(label));
		// "Ace" has 3 characters, which gives a 60-wide texture. That times 0.2 is 12, while z
		// stays 8.
		Assert.Equal(new Vector3(12f, 1.2f, 8f), Projector(label).scale);

		label.Scale = 0.1f;
		EngineLoop.Frame();
		// With Scale 0.1, 60 × 0.1 = 6 and 40 × 0.1 = 4.
		Assert.Equal(new Vector3(6f, 1.2f, 4f), Projector(label).scale);

		// Without a position the change waits.
		Transform position = label.Position;
		label.Position = null;
		label.Text = "Later";
		EngineLoop.Frame();
		Assert.Equal(new Vector3(6f, 1.2f, 4f), Projector(label).scale);
		label.Position = position;
		EngineLoop.Frame();
		// Once the position returns, the pending "Later" is applied: 5 × 20 = 100, times 0.1 is
		// 10.
		Assert.Equal(new Vector3(10f, 1.2f, 4f), Projector(label).scale);
	}

	[Fact]
	public void SpriteSheetPausesWhileUnseen()
	{
		var sign = new GameObject("sign");
		sign.AddComponent<MeshRenderer>();
		var anim = sign.AddComponent<AnimTextureUV>();
		EngineLoop.Run(0.2f);
		int index = anim.index;

		sign.SendMessage("OnBecameInvisible");
		EngineLoop.Run(1f);
		Assert.Equal(index, anim.index);
		sign.SendMessage("OnBecameVisible");
		EngineLoop.Frame();
		// While invisible the index stays frozen for a full second, and one frame after becoming
		// visible again it moves on by exactly one.
		Assert.Equal(index + 1, anim.index);
	}

	[Fact]
	public void FlashWithoutFlareTogglesTheLight()
	{
		var lamp = new GameObject("lamp");
		var light = lamp.AddComponent<Light>();
		var flash = lamp.AddComponent<CameraFlashRandom>();
		flash.OffLength = flash.OnLength = 0f;
		EngineLoop.Frame();
		// With no LensFlare present, the Light is the thing switched: off after the first frame
		// and on by 10.5 s.
		Assert.False(light.enabled);
		EngineLoop.Run(10.5f);
		Assert.True(light.enabled);
	}

	[Fact]
	public void NightGrassIsSwitchedEvenWithoutLightmaps()
	{
		var pitch = new GameObject("euro2016");
		var night = Prefabs.Child(Prefabs.Child(pitch, "field"), "grass_night");
		night.SetActive(false);
		var dayGrass = Prefabs.Child(pitch, "grass_day");
		var switcher = new GameObject("night");
		switcher.SetActive(false);
		// Only a cubemap path is set, with no lightmap or probe paths.
		switcher.AddComponent<ChangeLightmap>().cubeMap = "Cubemaps/Night";

		switcher.SetActive(true);
		Assert.True(night.activeSelf);
		Assert.False(dayGrass.activeSelf);
		// The night grass under field is activated and the day grass hidden, yet the cubemap is
		// expected to stay null.
		Assert.Null(SceneParameters.Instance.cubmap);
	}

	[Fact]
	public void SceneWithoutItsMaterialKeepsTheCarsOwn()
	{
		var body = new Material(Shader.Find("Body"));
		var car = new GameObject("car");
		car.AddComponent<MeshRenderer>().materials = new[] { body };
		car.AddComponent<LoadSceneSpecificMaterial>();
		EngineLoop.Frame();
		Assert.Same(body, car.renderer.materials[0]);
	}

	[Fact]
	public void GesturesFollowTheirSettings()
	{
		// The message name is an inspector setting.
		var button = new GameObject("button");
		var tap = button.AddComponent<TBTap>();
		tap.message = new TBComponent.Message("OnLongPress");
		var receiver = button.AddComponent<GestureReceiver>();
		FingerGestures.Tap(button, 0, Vector2.zero);
		// Because the message name is set to OnLongPress, the receiver's OnLongPress method gets
		// the TBTap and OnTap never runs.
		Assert.Same(tap, receiver.pressed);
		Assert.Null(receiver.tapped);

		// A disabled MoveToFinger no longer follows.
		var camera = new GameObject("Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		var ball = new GameObject("ball");
		var move = ball.AddComponent<MoveToFinger>();
		move.enabled = false;
		FingerGestures.FingerDown(0, new Vector2(3f, 4f));
		FingerGestures.FingerUp(0);
		// The ball never moves from the origin, because the MoveToFinger component is disabled
		// before the finger goes down.
		Assert.Equal(Vector3.zero, ball.transform.position);
	}
}
