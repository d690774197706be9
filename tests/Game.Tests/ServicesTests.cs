/*
 * Checks the start-up wiring of outside services and the bundle loader: ad setup and the ad
 * countdown, replay recorder messages, crash reporting, and loading, caching and unloading asset
 * bundles from the streaming assets folder. Config values are captured when each test instance is
 * built and put back in Dispose, which also resets the platform, empties the bundle cache and
 * deletes the files written through BundleFile. Output captures what an action writes to the
 * console so tests can look for log lines; SettingsTests uses it too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TapjoyUnity.Internal;
using UnityEngine;
using UnityEngine.CrashLog;
using Xunit;

public class ServicesTests : GameTest
{
	/// <summary>
	/// Field initializers run for each test instance, so these hold the values in place before the
	/// test changes them.
	/// </summary>
	readonly string userId = ConfigFile.UserId, appId = ConfigFile.AdColonyAppId, zoneId = ConfigFile.AdColonyZoneId;
	readonly List<string> bundleFiles = new List<string>();

	public override void Dispose()
	{
		ConfigFile.UserId = userId;
		ConfigFile.AdColonyAppId = appId;
		ConfigFile.AdColonyZoneId = zoneId;
		// The platform returns to LinuxPlayer, the value the bundle-cache test builds its file
		// name from.
		Application.platform = RuntimePlatform.LinuxPlayer;
		AssetBundleManager.bundles.Clear();
		foreach (string file in bundleFiles) File.Delete(file);
		base.Dispose();
	}

	/// <summary>
	/// Swaps Console.Out for a StringWriter while action runs and restores it in finally, so the
	/// console comes back even when action throws; the exception then propagates and nothing is
	/// returned.
	/// </summary>
	internal static string Output(Action action)
	{
		var output = new StringWriter();
		var console = Console.Out;
		Console.SetOut(output);
		try { action(); }
		finally { Console.SetOut(console); }
		return output.ToString();
	}

	/// <summary>
	/// Writes content to name_platform.assetbundle in the streaming assets folder, so cars and
	/// linuxplayer give cars_linuxplayer.assetbundle, and records the path for Dispose to delete.
	/// </summary>
	string BundleFile(string name, string platform, byte[] content)
	{
		Directory.CreateDirectory(Application.streamingAssetsPath);
		string path = Path.Combine(Application.streamingAssetsPath, name + "_" + platform + ".assetbundle");
		File.WriteAllBytes(path, content);
		bundleFiles.Add(path);
		return path;
	}

	[Fact]
	public void AdsAreSetUpAtBootAndTheCountdownAsksForThePlaylist()
	{
		// Colons in the user id come back as underscores in the custom id: g:42:7 becomes g_42_7.
		ConfigFile.UserId = "g:42:7";
		ConfigFile.AdColonyAppId = "app-test";
		ConfigFile.AdColonyZoneId = "zone-test";
		int installs = ApiBindingAndroid.installCount;
		Host.Boot();
		Assert.Equal(installs + 1, ApiBindingAndroid.installCount);
		Assert.Equal("g_42_7", AdColony.customId);
		Assert.Equal("app-test", AdColony.appId);
		Assert.Equal(new[] { "zone-test" }, AdColony.zoneIds);

		Assert.True(Host.Execute("send AdsPlaylist StartTimer LandCruiser"));
		var ads = GameObject.Find("_Inst_GarageScene/AdsPlaylist").GetComponent<AdsPlaylist>();
		var shown = new List<string> { ads.textLabel.text };
		int progressAtHalf = 0;
		// The loop runs up to 240 frames and stops early once the countdown object is destroyed,
		// which Unity's == null detects. Each change of label text is appended, so shown holds
		// each displayed number once, and the progress read at frame 74 is expected near half.
		string log = Output(() =>
		{
			for (int frame = 1; frame < 240 && ads != null; frame++)
			{
				EngineLoop.Frame();
				if (frame == 74) progressAtHalf = ads.progressBar.progress;
				if (ads != null && shown[shown.Count - 1] != ads.textLabel.text) shown.Add(ads.textLabel.text);
			}
		});
		Assert.Equal(new[] { "5", "4", "3", "2", "1" }, shown);
		Assert.InRange(progressAtHalf, 49, 51);
		Assert.Null(GameObject.Find("_Inst_GarageScene/AdsPlaylist"));
		// With no playlist to show, the countdown closes itself and logs that it did.
		Assert.Contains("Ad playlist: not available, closed", log);
	}

	[Fact]
	public void RecorderMessagesReachTheReplayRecorder()
	{
		Host.Boot();
		// Each send calls the named method on the _Services object; the test reads the results
		// from the replay manager: recording on and off, the saved and loaded file names, and
		// playback from frame 0.
		Assert.True(Host.Execute("send _Services startRecording"));
		Assert.True(EZReplayManager.recording);
		Assert.True(Host.Execute("send _Services saveRecording drift1.rec"));
		Assert.Equal("drift1.rec", EZReplayManager.savedFile);
		Assert.True(Host.Execute("send _Services stopRecording"));
		Assert.False(EZReplayManager.recording);
		Assert.Equal(EZReplayManager.Mode.IDLE, EZReplayManager.mode);
		Assert.True(Host.Execute("send _Services loadRecording drift0.rec"));
		Assert.Equal("drift0.rec", EZReplayManager.loadedFile);
		Assert.True(Host.Execute("send _Services playRecording"));
		Assert.True(EZReplayManager.playing);
		Assert.Equal(0, EZReplayManager.playFromFrame);
	}

	[Fact]
	public void CrashReportingIsSetUpOnceAndSurvivesALevelLoad()
	{
		// initCount is static, so the count before boot is the baseline; after two level loads it
		// has grown by exactly one and CrashLog is the same instance.
		int inits = CrashReporting.initCount;
		Host.Boot();
		var crashLog = GameObject.Find("CrashLog");
		Assert.NotNull(crashLog.GetComponent<CrashLog>());
		Assert.Equal("YOUR_CRASH_REPORTING_APP_ID", CrashReporting.appId);

		PlayerPrefsWrapper.SetString("gameLogicType", "free");
		Assert.True(Host.Execute("load " + Levels.FreeRoamLevel));
		Assert.True(Host.Execute("load Garage"));
		Assert.Same(crashLog, GameObject.Find("CrashLog"));
		Assert.Equal(inits + 1, CrashReporting.initCount);
	}

	[Fact]
	public void AssetBundleLoadsFromStreamingAssetsIsCachedByNameAndUnloads()
	{
		Host.Boot();
		string path = BundleFile("cars", "linuxplayer", new byte[] { 1, 2, 3 });
		// Get returns a request for the current platform's bundle as a file URL, and a second Get
		// by the same name returns the same request.
		WWW request = AssetBundleManager.Get("cars");
		Assert.Equal("file://" + path, request.url);
		Assert.Same(request, AssetBundleManager.Get("cars"));
		EngineLoop.Frame();
		Assert.Null(request.error);
		Assert.Equal(new byte[] { 1, 2, 3 }, request.bytes);
		AssetBundle bundle = request.assetBundle;
		Assert.NotNull(bundle);

		// Unload destroys the bundle, so == null holds, and drops the name from the cache; the
		// next Get builds a new request.
		AssetBundleManager.Unload("cars");
		Assert.True(bundle == null);
		Assert.False(AssetBundleManager.bundles.ContainsKey("cars"));
		Assert.NotSame(request, AssetBundleManager.Get("cars"));
	}

	// Rules the jobs rest on.

	[Fact]
	public void AdColonyStaysUnconfiguredWithoutItsIds()
	{
		// An app id alone is not enough: with an empty zone id setup is skipped and a message is
		// logged. appId is cleared first so a value from an earlier boot cannot make the assertion
		// pass.
		ConfigFile.AdColonyAppId = "app-only";
		ConfigFile.AdColonyZoneId = string.Empty;
		AdColony.appId = null;
		string log = Output(Host.Boot);
		Assert.Null(AdColony.appId);
		Assert.Contains("Adcolony appid or zone id empty", log);
	}

	[Fact]
	public void CountdownShowsItsCarInTheGarageCarView()
	{
		Host.Boot();
		var scene = GameObject.Find("_Inst_GarageScene");
		var view = Prefabs.Child(scene, "carView");
		var grid = Prefabs.Child(view, "camera").AddComponent<UIGridSelected>();
		var other = Prefabs.Child(view, "Patrol").AddComponent<CarInformations>();
		other.carID = "c1";
		var car = Prefabs.Child(view, "LandCruiser").AddComponent<CarInformations>();
		car.carID = "c2";

		var ads = scene.GetComponentInChildren<AdsPlaylist>();
		// StartTimer with c2 links the countdown's car button to the camera's grid, selects the
		// car whose carID matches and records it as CarInformations.garageCar; the Patrol car with
		// c1 must be passed over.
		ads.StartTimer("c2");
		Assert.Same(grid, ads.carButton.grid);
		Assert.Same(car.gameObject, grid.Selected);
		Assert.Same(car.gameObject, CarInformations.garageCar);

		// Closing the countdown by hand removes it without the not-available log line, even after
		// 6 s of frames.
		ads.Close();
		string log = Output(() => EngineLoop.Run(6f));
		Assert.Null(GameObject.Find("_Inst_GarageScene/AdsPlaylist"));
		Assert.DoesNotContain("Ad playlist", log);
	}

	[Fact]
	public void BundlePathFollowsThePlatformAndAMissingBundleFails()
	{
		Host.Boot();
		Application.platform = RuntimePlatform.WindowsEditor;
		string android = BundleFile("tracks", "android", new byte[] { 9 });
		Assert.Equal("file://" + android, AssetBundleManager.GetPath("tracks"));
		Application.platform = RuntimePlatform.WindowsWebPlayer;
		Assert.Equal(Path.Combine(Application.streamingAssetsPath, "tracks_windowswebplayer.assetbundle"), AssetBundleManager.GetPath("tracks"));

		Application.platform = RuntimePlatform.Android;
		// A name with no file still yields a request; after a frame its error starts with Couldn't
		// open file and it has no bundle, and Unload still drops its cache entry.
		WWW missing = AssetBundleManager.Get("nothing");
		EngineLoop.Frame();
		Assert.StartsWith("Couldn't open file", missing.error);
		Assert.Null(missing.assetBundle);
		AssetBundleManager.Unload("nothing");
		Assert.False(AssetBundleManager.bundles.ContainsKey("nothing"));
	}
}
