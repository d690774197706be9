/*
 * Tests of the game's core paths. Most drive the booted game through the host's text commands and
 * the engine loop's simulated time: booting into the garage and sending it clicks and timed holds,
 * key holds reaching a car's throttle, clicks limited to what is drawn, and group data surviving a
 * scripted quit and restart. Small helper components added to scene objects record the messages
 * and frame times these commands cause, so assertions read what the game actually received. The
 * remaining tests exercise action records, the device quality table and a Bezier curve directly,
 * without the host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CoreTests : GameTest
{
	/// <summary>
	/// Records, in arrival order, the press and click messages sent to the object it sits on, and
	/// how long the latest press lasted in engine time.
	/// </summary>
	class ClickReceiver : MonoBehaviour
	{
		public List<string> got = new List<string>();
		public float pressedFor;
		float downAt;
		/// <summary>
		/// A press down stamps the time and the matching release stores the gap, so a hold of 1
		/// second leaves about 1.0 in pressedFor.
		/// </summary>
		void OnPress(bool down) { got.Add("press " + down); if (down) downAt = Time.time; else pressedFor = Time.time - downAt; }
		void OnClick() { got.Add("click"); }
	}

	[Fact]
	public void StartLoadsTheGarageAndInputReachesIt()
	{
		Host.Boot();
		EngineLoop.Run(0.5f);

		// Half a second of engine time is enough for the start scene to move on to the scene
		// NetworkChecker names, which must be a garage.
		Assert.Equal(NetworkChecker.sceneToLoad, Application.loadedLevelName);
		Assert.True(NetworkChecker.IsGarage(Application.loadedLevelName));
		var scene = GameObject.Find("_Inst_GarageScene");
		Assert.NotNull(scene);
		var receiver = scene.AddComponent<ClickReceiver>();
		// A click delivers press down, press up, then click, in that order.
		Assert.True(Host.Execute("click _Inst_GarageScene"));
		Assert.Equal(new[] { "press True", "press False", "click" }, receiver.got);
		// A hold sends the press pair with the given seconds between them but no click, so the
		// list grows by only two entries.
		Assert.True(Host.Execute("hold _Inst_GarageScene 1"));
		Assert.Equal(new[] { "press True", "press False", "click", "press True", "press False" }, receiver.got);
		Assert.InRange(receiver.pressedFor, 0.99f, 1.01f);

		Assert.True(Host.Execute("load Garage"));
		Assert.NotNull(NetworkChecker.Instance);
		// Quit is the one command here for which Execute yields false.
		Assert.False(Host.Execute("quit"));
	}

	/// <summary>
	/// Logs the engine time of the first and the latest frame in which the watched car's motor
	/// input is positive; first stays -1 until such a frame.
	/// </summary>
	class ThrottleProbe : MonoBehaviour
	{
		public CarControl car;
		public float first = -1f, last;
		void Update() { if (car.motorInput <= 0f) return; if (first < 0f) first = Time.time; last = Time.time; }
	}

	[Fact]
	public void HoldKeepsAKeyDownForItsSeconds()
	{
		Host.Boot();
		PlayerPrefsWrapper.SetString("gameLogicType", "free");
		Assert.True(Host.Execute("load " + Levels.FreeRoamLevel));
		EngineLoop.Run(13f);
		var probe = new GameObject("probe").AddComponent<ThrottleProbe>();
		probe.car = UnityEngine.Object.FindObjectOfType<InitializeFreeMode>().playerCar.GetComponent<CarControl>();
		Assert.True(Host.Execute("hold UpArrow 2"));
		// The throttle frames span from first to last, so a 2-second hold of the up arrow should
		// put about 2 seconds between them.
		Assert.InRange(probe.last - probe.first, 1.9f, 2.1f);
	}

	// Like NGUI's camera, the host clicks only what is drawn: a collapsed row is not.
	[Fact]
	public void ClickReachesOnlyWhatIsDrawn()
	{
		Host.Boot();
		Assert.True(Host.Execute("click DriftClubButton"));
		EngineLoop.Run(1f);
		// With no clubs made on the server the join row stays collapsed, so the click must report
		// nothing to click rather than throw.
		string output = ServicesTests.Output(() => Host.Execute("click DriftClub/JoinClub/List/Row1/Join"));
		Assert.Contains("nothing to click", output);
		Assert.DoesNotContain("Exception", output);
	}

	// Quitting destroys the scene, whose OnDestroy saves the groups, and then saves the prefs.
	[Fact]
	public void AGroupMadeIsListedAgainAfterQuitAndANewStart()
	{
		InboxUIHandler.isVisible = false;
		// Standard input feeds Host.Main a whole session: wait for the garage, open the inbox,
		// create a group named Drifters, close the inbox and quit through the exit dialog.
		Console.SetIn(new StringReader("wait 11\nclick InboxButton\nwait 0.2\nclick GlobalChat/NewGroup\ntype CreateGroup/Input Drifters\n"
			+ "click CreateGroup/Create\nclick Inbox/Camera/Close\nclick Exit\nclick Messages/Quit/OK\n"));
		Assert.Equal(0, Host.Main());
		// Main returns 0 after the quit, and the group's key must appear in the prefs file written
		// into dataDir.
		Assert.Contains("1000_Drifters", File.ReadAllText(Path.Combine(dataDir, "PlayerPrefs.txt")));

		// The engine loop and the inbox visibility flag are reset, so the second boot starts like
		// a fresh run and can know the group only from what the file kept.
		EngineLoop.Reset();
		InboxUIHandler.isVisible = false;
		Host.Boot();
		EngineLoop.Run(11f);
		Assert.True(Host.Execute("click InboxButton"));
		EngineLoop.Run(0.2f);
		Assert.Equal("Drifters", GameObject.Find("GlobalChat/Groups/1000_Drifters/label").GetComponent<UILabel>().text);
	}

	/// <summary>
	/// Supplies one instance of each record type to the round-trip theory, all with the same Time.
	/// Types without extra fields are built by reflection; the others get edge values such as a
	/// 204-character id, non-Latin text, a null car and empty record arrays.
	/// </summary>
	public static IEnumerable<object[]> Records()
	{
		double t = new DateTime(2020, 5, 1).ToOADate();
		var positions = new[] { new Vector3(1, 2, 3), new Vector3(-4, 5.5f, 6) };
		var velocities = new[] { new Vector3(0.5f, 0, -1), new Vector3(7, 8, 9) };
		yield return new object[] { new ActionV0 { Time = t } };
		foreach (var type in new[] { typeof(HatsOffV0), typeof(HatsOffV1), typeof(NosUsedV0), typeof(EffectUsedV0), typeof(SmokeUsedV0),
			typeof(SupplyUsedV0), typeof(SnowManBurstedV2), typeof(TigerHitsV0), typeof(TigerHitsV1), typeof(VideoAdWatchedV0),
			typeof(VideoRecordedV0), typeof(VideoRecordedV1), typeof(RaceStartV0), typeof(RaceFinishV0), typeof(Race2StartV0),
			typeof(Race3StartV0), typeof(DuneStartV0), typeof(DuneFinishV0), typeof(Dune2StartV0) })
		{
			var record = (ActionV0)Activator.CreateInstance(type);
			record.Time = t;
			yield return new object[] { record };
		}
		yield return new object[] { new LikeUsedV0 { Time = t, id = "car_" + new string('x', 200), bundle = "com.game.تجربة" } };
		yield return new object[] { new VideoAdWatchedV1 { Time = t, car = "Patrol", nosReward = true } };
		yield return new object[] { new VideoAdWatchedV1 { Time = t, car = null } };
		yield return new object[] { new RaceFinishV1 { Time = t, recordCount = 2, recordPos = positions, recordVel = velocities } };
		yield return new object[] { new Race2FinishV1 { Time = t, recordCount = 2, recordPos = positions, recordVel = velocities } };
		yield return new object[] { new Race3FinishV0 { Time = t, recordCount = 2, recordPos = positions, recordVel = velocities } };
		yield return new object[] { new DuneFinishV1 { Time = t, recordCount = 2, recordPos = positions, recordVel = velocities } };
		yield return new object[] { new Dune2FinishV0 { Time = t, recordCount = 0, recordPos = new Vector3[0], recordVel = new Vector3[0] } };
	}

	[Theory]
	[MemberData(nameof(Records))]
	public void RecordWritesItsSizeReadsBackAndDumps(ActionV0 record)
	{
		var stream = new MemoryStream();
		record.Write(new BinaryWriter(stream));
		// The number of bytes written must equal the record's own size figure.
		Assert.Equal(record.GetBytesSize(), (int)stream.Length);

		stream.Position = 0;
		var copy = (ActionV0)Activator.CreateInstance(record.GetType());
		// Reading into a fresh instance must consume exactly the written bytes, no more and no
		// fewer.
		copy.Read(new BinaryReader(stream));
		Assert.Equal(stream.Length, stream.Position);
		foreach (var field in record.GetType().GetFields())
		{
			object expected = field.GetValue(record), actual = field.GetValue(copy);
			// Array fields are compared element by element, and a car written as null is expected
			// to read back as an empty string.
			if (expected is Array)
				Assert.Equal(((Array)expected).Cast<object>(), ((Array)actual).Cast<object>());
			else
				Assert.Equal(field.Name == "car" ? expected ?? string.Empty : expected, actual);
		}

		// Console output is captured around Dump and restored in finally, so a throwing Dump still
		// leaves the console as it was; the dump must show the record's time as a date.
		var output = new StringWriter();
		var console = Console.Out;
		Console.SetOut(output);
		try { copy.Dump(); }
		finally { Console.SetOut(console); }
		Assert.Contains(DateTime.FromOADate(record.Time).ToString(), output.ToString());
	}

	[Fact]
	public void QualityLookupNeedsTheExactDevice()
	{
		var db = new QualityManagerDB();
		// Only the full device string, with its memory suffix, is in the table; the same processor
		// name alone finds nothing and gives -1.
		Assert.Equal(100, db.GetDeviceQuality("Intel(R) Core(TM) i7-3960X CPU @ 3.30GHz (16301 MB)"));
		Assert.Equal(-1, db.GetDeviceQuality("Intel(R) Core(TM) i7-3960X CPU @ 3.30GHz"));
	}

	[Fact]
	public void BezierPointBlendsTowardEachFollowingPoint()
	{
		// Points blend in order: with (4,0,0), (0,8,0) and (0,0,16) at t 0.5, the first step gives
		// (2,4,0) and the next gives (1,2,8). With no points the result is zero, and with one
		// point it is that point.
		var curve = new BezierCurve();
		Vector3 v;
		curve.GetInterpolatedPoint(0.5f, out v);
		Assert.Equal(Vector3.zero, v);
		curve.AddPoint(new Vector3(4, 0, 0));
		curve.GetInterpolatedPoint(0.5f, out v);
		Assert.Equal(new Vector3(4, 0, 0), v);
		curve.AddPoint(new Vector3(0, 8, 0));
		curve.AddPoint(new Vector3(0, 0, 16));
		curve.GetInterpolatedPoint(0.5f, out v);
		Assert.Equal(new Vector3(1, 2, 8), v);
		// Index 5 is past the three points, so this update changes nothing, as the next check
		// confirms.
		curve.UpdatePoint(5, Vector3.one);
		Assert.Equal(new Vector3(0, 0, 16), curve.GetPoint(2));
		Assert.InRange(curve.PathLength, 17.2f, 17.25f);
		// Moving a point changes the length read next.
		curve.UpdatePoint(2, Vector3.zero);
		Assert.InRange(curve.PathLength, 6.1f, 6.2f);
	}
}
