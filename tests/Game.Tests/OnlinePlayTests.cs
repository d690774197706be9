/*
 * Exercises online and free-roam play by driving the game through Host commands and EngineLoop
 * frames, with PhotonCloud standing in for other players' clients. Every test boots its own game,
 * enters a level, either online through Online or offline through FreeRoam, and waits out the
 * 12-second intro before touching the car. Copies of networked objects are made with CopyFor or
 * PhotonCloud.Copy, and then the owner's object is moved or clicked so the copy's response can be
 * checked. Collisions and triggers are not left to physics: the tests send OnCollisionEnter and
 * OnTriggerEnter directly, passing the car collider that CarCollider finds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class OnlinePlayTests : GameTest
{
	// Joins an online game of that type on the track through the host and waits out the intro.
	static InitializeMultiplayerTimeTrialMode Online(string track, string type)
	{
		// The command is the track and the type joined by spaces; with a null type, as the watcher
		// test passes, C# concatenation leaves the track followed by a single space.
		Assert.True(Host.Execute("online " + track + " " + type));
		// Twelve seconds carries the level past its intro, so the car and the mode's fields are in
		// place before any test reads them.
		EngineLoop.Run(12f);
		// This is the static instance, so after a second Online call in the same test it is
		// whatever the latest level load set.
		return InitializeMultiplayerTimeTrialMode.instance;
	}

	// The car as the client of another player of the room holds it.
	static NetworkRigidbody CopyFor(GameObject car, string player)
	{
		// The player is added to PhotonNetwork.room, so an online room must already be joined
		// before CopyFor is called.
		PhotonPlayer other = PhotonCloud.AddPlayer(PhotonNetwork.room, player);
		// The copy is made as that other player's client would hold it, which is why the tests
		// expect photonView.isMine to be false on it.
		NetworkRigidbody copy = PhotonCloud.Copy(car, other).GetComponent<NetworkRigidbody>();
		// One frame lets the copy take its first streamed state before the caller reads it.
		EngineLoop.Frame();
		return copy;
	}

	// The free-roam level offline, after its intro; the player's car.
	static GameObject FreeRoam()
	{
		Host.Boot();
		// The logic type is saved before the load so that the level reads it while loading.
		PlayerPrefsWrapper.SetString("gameLogicType", "free");
		// Here "load" is used rather than "online", so no room is joined and the portal and room
		// tests run offline.
		Assert.True(Host.Execute("load " + Levels.FreeRoamLevel));
		EngineLoop.Run(12f);
		return RelayGUIInput.instance.CarObject;
	}

	static Collider CarCollider(GameObject car)
	{
		// The collider name keeps the prefab's own spelling. The mystery-room test shows that only
		// this collider counts, not other colliders on the car.
		return car.transform.Find("Colliders/CarColider").GetComponent<Collider>();
	}

	[Fact]
	public void TheCarStreamsItsStateToTheOtherClientsCopy()
	{
		Host.Boot();
		var mode = Online(Levels.FreeRoamLevel, "Free");
		var car = mode.PlayerCar;
		var copy = CopyFor(car, "Bob");
		Assert.True(mode.rigidPlayer.IsMine);
		Assert.False(copy.photonView.isMine);

		var control = car.GetComponent<CarControl>();
		Assert.False(copy.transform.Find("Siren").gameObject.activeSelf);
		// The L key and the Siren button are checked through the copy's lightsOn and sirenOn flags
		// and through its Siren child becoming active.
		Assert.True(Host.Execute("key L"));
		Assert.True(Host.Execute("click Anchor - Bottom Right - CarControls/Siren"));
		// Up and left are held for two seconds. The asserts then require a positive motor input, a
		// steer input below -0.5, and the same exact floats on the copy.
		Input.Press(KeyCode.UpArrow);
		Input.Press(KeyCode.LeftArrow);
		EngineLoop.Run(2f);
		Input.Release(KeyCode.UpArrow);
		Input.Release(KeyCode.LeftArrow);
		Assert.True(control.motorInput > 0f && control.steerInput < -0.5f);
		Assert.Equal(control.motorInput, copy.carControl.motorInput);
		Assert.Equal(control.steerInput, copy.carControl.steerInput);
		Assert.True(copy.carControl.lightsOn);
		Assert.True(copy.carControl.sirenOn);
		Assert.True(copy.transform.Find("Siren").gameObject.activeSelf);

		// Far off, the copy is pulled in step by step; within 5 m its speed is corrected instead.
		car.transform.position += new Vector3(0f, 0f, 30f);
		// After the 30 m jump, the gap is measured twice, 0.1 s apart. A gap that shrinks but
		// stays above 0.5 m shows the copy is pulled in steps rather than snapped.
		EngineLoop.Run(0.15f);
		float gap = Vector3.Distance(copy.transform.position, car.transform.position);
		EngineLoop.Run(0.1f);
		float closer = Vector3.Distance(copy.transform.position, car.transform.position);
		Assert.True(closer < gap && closer > 0.5f);
		EngineLoop.Run(2f);
		// Two more seconds bring the copy within the 5 m band, where its speed is corrected
		// instead of its position.
		Assert.InRange(Vector3.Distance(copy.transform.position, car.transform.position), 0.5f, 5f);
	}

	[Fact]
	public void ACopyNearItsCarIsSteeredByItsSpeedAndAFarOneIsMoved()
	{
		Host.Boot();
		var mode = Online(Levels.FreeRoamLevel, "Free");
		var car = mode.PlayerCar;
		var copy = CopyFor(car, "Bob");
		EngineLoop.Run(1f);
		Vector3 at = copy.transform.position;

		// A 2 m offset is inside the 5 m band. The copy's position stays exactly at its earlier
		// value, and only its x velocity grows.
		car.transform.position += new Vector3(2f, 0f, 0f);
		EngineLoop.Run(0.15f);
		Assert.Equal(at, copy.transform.position);
		Assert.True(copy.rigidbody.velocity.x > 0.5f);

		// A 20 m offset is outside the band, so the copy is moved by at least 1 m within 0.15 s.
		car.transform.position += new Vector3(0f, 0f, -20f);
		EngineLoop.Run(0.15f);
		Assert.True(copy.transform.position.z < at.z - 1f);
	}

	[Fact]
	public void APlayerWhoComesLaterLearnsTheCarsNameCountryAndPlate()
	{
		Host.Boot();
		// The name, country and plate are saved before Online, so they are what the car publishes
		// when it enters the room.
		PlayerPrefsWrapper.SetString("playerName", "Ann");
		PlayerPrefsWrapper.SetString("car_CountryCode", "qa");
		PlayerPrefsWrapper.SetString("player_code_plate", "K");
		PlayerPrefsWrapper.SetString("player_number_plate", "777");
		PhotonNetwork.playerName = "Ann";
		var mode = Online(Levels.FreeRoamLevel, "Free");
		// The client that holds the copy has saved a country of its own.
		PlayerPrefsWrapper.SetString("car_CountryCode", "sa");
		var copy = CopyFor(mode.PlayerCar, "Bob");

		Assert.Equal("Ann", copy.name);
		Assert.Equal("Ann", copy.playerId);
		Assert.Same(PhotonNetwork.player, copy.owner);
		Assert.Equal("qa", copy.country);
		Assert.Equal("flag_qa", copy.transform.Find("flag").renderer.material.mainTexture.name);
		var plate = copy.transform.Find("PlatePoint").GetChild(0);
		Assert.Equal("K", plate.Find("Code").GetComponent<UILabel>().text);
		Assert.Equal("777", plate.Find("Number").GetComponent<UILabel>().text);

		// Known to the room, the copy is kept; a car whose owner is gone is removed.
		EngineLoop.Run(4f);
		Assert.True(copy != null);
		// The stranger's car belongs to a player added only for this check. The later == null
		// holds once Unity has destroyed the object, because of Unity's overloaded equality.
		var stranger = PhotonCloud.Instantiate(PhotonCloud.AddPlayer(PhotonNetwork.room, "Cat"), "LandCruiser", Vector3.one, Quaternion.identity);
		EngineLoop.Run(4f);
		Assert.True(stranger == null);
	}

	[Fact]
	public void PauseWindowAndSpeakerReachTheOtherClientsCopy()
	{
		Host.Boot();
		var mode = Online(Levels.FreeRoamLevel, "Free");
		var car = mode.PlayerCar;
		var copy = CopyFor(car, "Bob");
		EngineLoop.Run(1f);

		// While paused, the car's 30 m move does not hold, since its position is back at its start
		// after a second, and the copy does not move either.
		Assert.True(Host.Execute("click UI Root/Pause Button"));
		Vector3 mine = car.transform.position, theirs = copy.transform.position;
		car.transform.position += new Vector3(0f, 0f, 30f);
		EngineLoop.Run(1f);
		Assert.Equal(mine, car.transform.position);
		Assert.Equal(theirs, copy.transform.position);
		// After the second click unpauses, the same move reaches the copy.
		Assert.True(Host.Execute("click UI Root/Pause Button"));
		car.transform.position += new Vector3(0f, 0f, 30f);
		EngineLoop.Run(1f);
		Assert.NotEqual(theirs, copy.transform.position);

		var window = copy.transform.Find("Windscreen").GetComponent<Animation>();
		// The owner's windscreen plays Windscreen_Close on the copy at speed 1. A second click
		// reverses it to speed -1 rather than starting another clip.
		car.transform.Find("Windscreen").SendMessage("OnMouseDown");
		Assert.True(window.IsPlaying("Windscreen_Close"));
		Assert.Equal(1f, window["Windscreen_Close"].speed);
		car.transform.Find("Windscreen").SendMessage("OnMouseDown");
		Assert.Equal(-1f, window["Windscreen_Close"].speed);
		// Only the owner opens the window: the copy's is out of reach.
		Assert.False(copy.transform.Find("Windscreen").collider.enabled);

		SlamJam speaker = car.GetComponentInChildren<SlamJam>(), copySpeaker = copy.GetComponentInChildren<SlamJam>();
		Assert.False(copySpeaker.speaker.activeSelf);
		// The Speaker toggle is sent once to turn it on and once to turn it off. The copy follows
		// both times and plays the clip named "dubstep".
		Assert.True(Host.Execute("send Speaker OnMouseDown"));
		Assert.True(speaker.speaker.activeSelf && speaker.audiosrc.isPlaying);
		Assert.True(copySpeaker.speaker.activeSelf && copySpeaker.audiosrc.isPlaying);
		Assert.Equal("dubstep", copySpeaker.audiosrc.clip.name);
		Assert.True(Host.Execute("send Speaker OnMouseDown"));
		Assert.False(speaker.speaker.activeSelf);
		Assert.False(copySpeaker.speaker.activeSelf);
	}

	[Fact]
	public void ASupplyDroppedOnlineIsCollectedOnceByTheCarThatHitsIt()
	{
		Host.Boot();
		var mode = Online(Levels.FreeRoamLevel, "Free");
		// The counters are read before the drop, so the asserts check changes relative to them
		// rather than absolute values.
		int used = GameData.Current.SupplyUsedCount, collected = GameData.Current.ItemsCollected;
		Assert.True(Host.Execute("click Supply"));
		Assert.Equal(used + 1, GameData.Current.SupplyUsedCount);
		var supply = Object.FindObjectOfType<SupplySupportItem>();
		Assert.Equal(new Vector3(0f, 0f, 20f), supply.transform.position);

		// Another player's car runs into its own client's copy: it is moved away there, nothing is counted here.
		var bob = PhotonCloud.AddPlayer(PhotonNetwork.room, "Bob");
		// The copy is the supply as Bob's client holds it. Bob's own car hitting it moves that
		// copy to the far point and leaves this client's ItemsCollected count unchanged.
		var copy = PhotonCloud.Copy(supply.gameObject, bob);
		var bobsCar = PhotonCloud.Instantiate(bob, "LandCruiser", Vector3.one, Quaternion.identity);
		copy.SendMessage("OnCollisionEnter", new Collision { collider = CarCollider(bobsCar) });
		Assert.Equal(new Vector3(9999, 99999, 99999), copy.transform.position);
		Assert.Equal(collected, GameData.Current.ItemsCollected);

		// Only this car hitting this client's supply counts the item and shows Add10Nos.
		supply.SendMessage("OnCollisionEnter", new Collision { collider = CarCollider(mode.PlayerCar) });
		Assert.Equal(collected + 1, GameData.Current.ItemsCollected);
		Assert.True(GameObject.Find("Add10Nos").activeSelf);
		// Destroyed objects go at the end of the frame in Unity, so one frame runs before checking
		// that no supply is left.
		EngineLoop.Frame();
		Assert.Empty(Object.FindObjectsOfType<SupplySupportItem>());
	}

	[Fact]
	public void NosSpentOnlineIsSavedOnLeaving()
	{
		// Starting from 2 NOS and using one, leaving through the Main Menu button is expected to
		// save 1 as ConsumedNos, with no frames run in between.
		PlayerPrefsWrapper.SetInt("NOS", 2);
		Host.Boot();
		Online(Levels.FreeRoamLevel, "Free");
		Assert.True(Host.Execute("click Nos"));
		Assert.True(Host.Execute("click UI Root/Main Menu Button"));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("ConsumedNos"));
	}

	[Fact]
	public void ABallInAGoalScoresForTheOtherTeamAndComesBackToTheCentre()
	{
		// The soccer arena is bought first.
		GoogleIAB.SetPaidForTest(InAppProducts.SoccerArenaInApp);
		Host.Boot();
		// Entering the soccer level first raises the arena notice. Buying the arena and waiting
		// half a second comes before the real Online call with the Soccer type.
		Assert.True(Host.Execute("online " + Levels.SoccerLevel));
		Assert.True(Host.Execute("click Messages/YouDontHaveSoccerArena/Buy"));
		Assert.True(Host.Execute("wait 0.5"));
		var mode = Online(Levels.SoccerLevel, "Soccer");
		var football = FootballGameController.Instance;
		Assert.Equal(FootballTeam.Red, mode.rigidPlayer.footballTeam);
		Assert.True(Host.Execute("click Ball"));
		var ball = NetworkBall.MyBall;
		Assert.Equal(football.CenterSpawn.position, ball.transform.position);

		// The car touches the ball before the ball is placed in the blue goal. The goal then
		// scores 1 for red, and the score labels and GoalCount follow.
		ball.SendMessage("OnCollisionEnter", new Collision { collider = CarCollider(mode.PlayerCar) });
		ball.transform.position = football.blueGoal.transform.position;
		football.blueGoal.SendMessage("OnTriggerEnter", ball.collider);
		Assert.Equal(1, football.redTeamScore);
		Assert.Equal(0, football.blueTeamScore);
		Assert.Equal("1", GameObject.Find("RedScore").GetComponent<UILabel>().text);
		Assert.Equal("0", GameObject.Find("BlueScore").GetComponent<UILabel>().text);
		Assert.Equal(1, GameData.Current.GoalCount);
		Assert.False(ball.renderer.enabled);
		Assert.True(football.blueGoal.goalEffect.activeSelf);

		// Within 4.5 s the ball is back at the centre, visible and unconstrained, and the goal
		// effect is off.
		EngineLoop.Run(4.5f);
		Assert.Equal(football.CenterSpawn.position, ball.transform.position);
		Assert.True(ball.renderer.enabled);
		Assert.Equal(RigidbodyConstraints.None, ball.rigidbody.constraints);
		Assert.False(football.blueGoal.goalEffect.activeSelf);
		// The player's car is back on its half, between the centre and its own goal.
		Assert.Equal(Vector3.Lerp(football.CenterSpawn.position, football.redGoal.transform.position, 0.5f), mode.PlayerCar.transform.position);
	}

	[Fact]
	public void TheWatcherFollowsTheConeThenEachCarInTurn()
	{
		// Bob's race, which this player left, is watched; Bob leaves and this player leads the race.
		Host.Boot();
		// A null type enters the race without a named type. Bob joins, and this player leaves to
		// the main menu before coming back to watch.
		Online(Levels.FreeRoamLevel, null);
		Assert.True(Host.Execute("player Bob"));
		Assert.True(Host.Execute("click UI Root/Main Menu Button"));
		Assert.True(Host.Execute("wait 2"));
		// Watching gives no car of its own, and the WatcherGui appears only after the later joins.
		var mode = Online(Levels.FreeRoamLevel, "watch");
		Assert.Null(mode.PlayerCar);
		Assert.Null(Object.FindObjectOfType<WatcherGui>());
		// When Bob leaves, this watcher becomes master. Bob and then Cat join, and that join order
		// is the order Next steps through after the cone.
		Assert.True(Host.Execute("leave Bob"));
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.True(Host.Execute("player Bob"));
		Assert.True(Host.Execute("player Cat"));
		var gui = Object.FindObjectOfType<WatcherGui>();
		Assert.Same(mode.nextCone, gui.Target);
		Assert.Equal(string.Empty, gui.TargetLabel.text);
		var helmet = Prefabs.Child(GameObject.Find("Bob"), "HelmetLookat").transform;
		// The helmet is raised 1.5 m so the guide's facing toward it can be checked against a
		// known point.
		helmet.localPosition = new Vector3(0f, 1.5f, 0f);

		Assert.True(Host.Execute("click WatcherGui(Clone)/Next"));
		Assert.Equal("Bob", gui.TargetLabel.text);
		// The camera rig is turned towards the car watched, its guide faces the driver's helmet.
		EngineLoop.Run(0.2f);
		var rig = RelayGUIInput.instance.mainCamera.transform.parent.parent;
		// The cross product of the rig's forward direction and the direction to the target is the
		// axis of turning toward the target. A dot product above 0.5 with the angular velocity
		// shows the rig turns that way.
		Vector3 towards = Vector3.Cross(rig.forward, (gui.Target.transform.position - rig.position).normalized);
		Assert.True(Vector3.Dot(rig.rigidbody.angularVelocity, towards) > 0.5f);
		var guide = GameObject.Find("SelfieStickObject").transform;
		Assert.True(Vector3.Distance(guide.forward, (helmet.position - guide.position).normalized) < 0.01f);
		Assert.True(gui.LikeButton.activeSelf);
		// Bob's game publishes his id and bundle; the like is recorded for him.
		string bob = (string)gui.TargetCar.owner.customProperties["ID"];
		Assert.NotEmpty(bob);
		Assert.True(Host.Execute("click WatcherGui(Clone)/Like"));
		Assert.Equal(1, gui.TargetCar.likes);
		Assert.False(gui.LikeButton.activeSelf);
		// The session is a private field of GameData, so it is read by reflection to find the
		// single recorded LikeUsedV0 action.
		var session = (SessionV0)typeof(GameData).GetField("session", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameData.Current);
		LikeUsedV0 like = session.actions.OfType<LikeUsedV0>().Single();
		Assert.Equal(bob + " " + GameConfig.bundleIdentifier, like.id + " " + like.bundle);

		// The like button comes back for Cat but is hidden again when Next wraps round to the
		// cone.
		Assert.True(Host.Execute("click WatcherGui(Clone)/Next"));
		Assert.Equal("Cat", gui.TargetLabel.text);
		Assert.True(gui.LikeButton.activeSelf);
		Assert.True(Host.Execute("click WatcherGui(Clone)/Next"));
		Assert.Same(mode.nextCone, gui.Target);
		Assert.False(gui.LikeButton.activeSelf);
	}

	[Fact]
	public void APortalOpensAheadOfTheCarAndTakesItToTheExit()
	{
		var car = FreeRoam();
		Assert.Equal("Ready", RelayGUIInput.instance.portalLabel.text);
		Vector3 start = car.transform.position;

		Assert.True(Host.Execute("click Portal"));
		var enter = Object.FindObjectOfType<PortalEnter>();
		var exit = Object.FindObjectOfType<PortalExit>();
		// The entry opens 2 m up and 40 m ahead of the car's start. The exit is 6 m up and 70 m
		// further ahead of the entry.
		Assert.True(Vector3.Distance(start + Vector3.up * 2f + car.transform.forward * 40f, enter.transform.position) < 0.01f);
		Assert.True(Vector3.Distance(enter.transform.position + Vector3.up * 6f + car.transform.forward * 70f, exit.transform.position) < 0.01f);
		EngineLoop.Run(1.1f);
		// After 1.1 s the portal label, which read Ready, is empty.
		Assert.Equal(string.Empty, RelayGUIInput.instance.portalLabel.text);

		car.rigidbody.velocity = car.transform.forward * 20f;
		enter.SendMessage("OnTriggerEnter", CarCollider(car));
		Assert.Equal(exit.transform.position, car.transform.position);
		// The car keeps its 20 m/s speed but leaves along the exit's forward direction.
		Assert.True(Vector3.Distance(exit.transform.forward * 20f, car.rigidbody.velocity) < 0.01f);
		EngineLoop.Frame();
		Assert.Null(Object.FindObjectOfType<PortalEnter>());
		Assert.Null(Object.FindObjectOfType<PortalExit>());
	}

	[Fact]
	public void APortalOnAWallFacesIntoItAndLetsOnlyItsCarDrivingInThrough()
	{
		var car = FreeRoam();
		Vector3 start = car.transform.position;
		var wall = new GameObject("wall").AddComponent<BoxCollider>();
		wall.gameObject.layer = LayerMask.NameToLayer("wall");
		// This queued raycast hit stands for a wall 10 m ahead, facing back toward the car.
		Physics.hits.Add(new RaycastHit { point = start + new Vector3(0f, 2f, 10f), normal = Vector3.back, distance = 10f, collider = wall });

		Assert.True(Host.Execute("click Portal"));
		var enter = Object.FindObjectOfType<PortalEnter>();
		var exit = Object.FindObjectOfType<PortalExit>();
		// The entry sits 0.5 m in front of the hit point, here at 9.5 m, and faces opposite the
		// wall's normal, that is into the wall.
		Assert.True(Vector3.Distance(start + new Vector3(0f, 2f, 9.5f), enter.transform.position) < 0.01f);
		Assert.True(Vector3.Distance(Vector3.forward, enter.transform.forward) < 0.01f);
		// The exit is not put on the wall: it stands on the ground 70 m on.
		Assert.True(Vector3.Distance(enter.transform.position + new Vector3(0f, 6f, 70f), exit.transform.position) < 0.01f);

		var other = (GameObject)Object.Instantiate(Resources.Load<GameObject>("LandCruiser"));
		// Another car's collider and this car moving away from the wall both leave the car where
		// it was. Only this car driving forward goes through.
		enter.SendMessage("OnTriggerEnter", CarCollider(other));
		car.rigidbody.velocity = Vector3.back * 10f;
		enter.SendMessage("OnTriggerEnter", CarCollider(car));
		Assert.Equal(start, car.transform.position);
		car.rigidbody.velocity = Vector3.forward * 10f;
		enter.SendMessage("OnTriggerEnter", CarCollider(car));
		Assert.Equal(exit.transform.position, car.transform.position);
	}

	[Fact]
	public void AMirrorPortalSendsTheCarOutOfTheLinkedOnesSpawnPointsInTurn()
	{
		var car = FreeRoam();
		PortalMirror a = Mirror("A"), b = Mirror("B");
		a.destinationPortal = b;
		b.destinationPortal = a;
		EngineLoop.Frame();
		// After one frame, each mirror shows its partner's camera texture and turns toward the
		// main camera's parent.
		Assert.Same(b.camera.targetTexture, a.meshRenderer.materials[0].mainTexture);
		Assert.Same(RelayGUIInput.instance.mainCamera.transform.parent, a.GetComponent<LookAtTheTarget>().target);

		car.rigidbody.velocity = new Vector3(0f, 0f, 40f);
		a.SendMessage("OnTriggerEnter", CarCollider(car));
		Assert.Equal(b.spawnPoints[0].position, car.transform.position);
		// The exit speed is half the entry speed: 40 m/s becomes 20 m/s.
		Assert.Equal(new Vector3(0f, 0f, 20f), car.rigidbody.velocity);
		// Repeated entries through A alternate between B's spawn points 0, 1, 0. B's own first
		// entry uses A's spawn point 0.
		a.SendMessage("OnTriggerEnter", CarCollider(car));
		Assert.Equal(b.spawnPoints[1].position, car.transform.position);
		a.SendMessage("OnTriggerEnter", CarCollider(car));
		Assert.Equal(b.spawnPoints[0].position, car.transform.position);
		b.SendMessage("OnTriggerEnter", CarCollider(car));
		Assert.Equal(a.spawnPoints[0].position, car.transform.position);
	}

	// A mirror portal as a level holds it: its camera, its mesh and two spawn points.
	static PortalMirror Mirror(string name)
	{
		GameObject go = new GameObject(name);
		// The object is built inactive, so Unity runs the components' Awake and OnEnable only at
		// SetActive(true), after the fields have been filled in.
		go.SetActive(false);
		go.AddComponent<Camera>();
		go.AddComponent<LookAtTheTarget>();
		PortalMirror mirror = go.AddComponent<PortalMirror>();
		mirror.meshRenderer = go.AddComponent<MeshRenderer>();
		mirror.spawnPoints = new Transform[2];
		for (int i = 0; i < 2; i++)
		{
			mirror.spawnPoints[i] = Prefabs.Child(go, "Spawn" + i).transform;
			// Spawn points are placed at x -100 for A and +100 for B, with z at 0 and 10 m, so
			// each exit can be told apart by position.
			mirror.spawnPoints[i].position = new Vector3(name == "A" ? -100f : 100f, 0f, i * 10f);
		}
		go.SetActive(true);
		return mirror;
	}

	[Fact]
	public void TheMysteryRoomHoldsACarWhileAnyOfItsTriggersDoes()
	{
		var car = FreeRoam();
		var room = Object.FindObjectOfType<MysteryRoom>();
		var door = GameObject.Find("MysteryRoom/Door");
		// A second trigger, Hall, is added to the room alongside its Door.
		var hall = Prefabs.Child(room.gameObject, "Hall").AddComponent<RoomTrigger>();

		Assert.True(Host.Execute("send MysteryRoom/Door OnTriggerEnter CarColider"));
		Assert.Equal(new[] { car }, room.carsInside);
		hall.SendMessage("OnTriggerEnter", CarCollider(car));
		// Leaving by the Door while the Hall still holds the car keeps it inside. Only the Hall's
		// exit empties the room.
		door.SendMessage("OnTriggerExit", CarCollider(car));
		Assert.Equal(new[] { car }, room.carsInside);
		hall.SendMessage("OnTriggerExit", CarCollider(car));
		Assert.Empty(room.carsInside);
		// Only the car's collider counts.
		door.SendMessage("OnTriggerEnter", car.transform.Find("Windscreen").collider);
		Assert.Empty(room.carsInside);
	}
}
