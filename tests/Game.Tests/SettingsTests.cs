/*
 * Drives the garage settings screen through host commands and checks what each setting leaves in
 * the stored prefs and in the running game: volumes, key bindings and presets, the radio, the push
 * notification choice and control schemes. OpenSettings boots the host and opens the screen the
 * way a user does, and most tests start from it. Source builds an audio source whose volume is
 * scaled by the stored volume for its type. RecordingServer points the game's server URL at a
 * local listener for the length of one test and records each post, so a test can check which
 * requests were sent.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>Area A3: settings, key remapping, radio, push notifications and control schemes.</summary>
public class SettingsTests : GameTest
{
	// Opens the garage's settings screen as a user does.
	static GameObject OpenSettings()
	{
		Host.Boot();
		Assert.True(Host.Execute("click SettingsButton"));
		// 0.2 s of frames lets the screen open before it is looked up by name.
		EngineLoop.Run(0.2f);
		var screen = GameObject.Find("UI Root (2D)(settings)");
		Assert.NotNull(screen);
		return screen;
	}

	static GameObject Find(GameObject screen, string path)
	{
		// transform.Find returns null for a missing path, so a wrong path fails the test here with
		// a NullReferenceException.
		return screen.transform.Find(path).gameObject;
	}

	static AudioSource Source(float volume, AudioTypeJava type)
	{
		var go = new GameObject("source " + type);
		// The object is inactive while volume and type are set, so the volume component sees both
		// when it starts; the returned volume is already scaled.
		go.SetActive(false);
		go.AddComponent<AudioSource>().volume = volume;
		go.AddComponent<ControlAudioVolumeJava>().audioType = type;
		go.SetActive(true);
		return go.audio;
	}

	[Fact]
	public void SettingsLoadStoredValuesAndSaveWhatTheUserSets()
	{
		PlayerPrefsWrapper.SetFloat("MusicVolume", 0.3f);
		PlayerPrefsWrapper.SetFloat("SFXVolume", 0.8f);
		PlayerPrefsWrapper.SetString("BloomBokeh", "true");
		var screen = OpenSettings();
		var settings = screen.GetComponent<MobileSettings>();

		// Values stored before the screen opens show in its controls; OnWeather is not set here,
		// so weather starts unchecked.
		Assert.Equal(0.3f, settings.musicVolume.sliderValue);
		Assert.Equal(0.8f, settings.sfxVolume.sliderValue);
		Assert.True(settings.bloom.isChecked);
		Assert.False(settings.weather.isChecked);

		// Moving the slider saves the value and updates Settings.MusicVolume at once.
		Assert.True(Host.Execute("slide MusicVolume 0.9"));
		Assert.Equal(0.9f, PlayerPrefsWrapper.GetFloat("MusicVolume"));
		Assert.Equal(0.9f, Settings.MusicVolume);

		// The key is deleted so the 1 read below can only come from the Weather click.
		PlayerPrefs.DeleteKey("MobileSettingApply");
		Assert.True(Host.Execute("click Weather"));
		Assert.True(MobileSettings.isWeather);
		Assert.Equal("true", PlayerPrefsWrapper.GetString("OnWeather"));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("MobileSettingApply"));

		// After Back the screen is gone, and reopening it reads both checkboxes back from the
		// prefs.
		Assert.True(Host.Execute("click Back"));
		Assert.Null(GameObject.Find("UI Root (2D)(settings)"));
		screen = OpenSettings();
		Assert.True(screen.GetComponent<MobileSettings>().weather.isChecked);
		Assert.True(screen.GetComponent<MobileSettings>().bloom.isChecked);
	}

	[Fact]
	public void EachClipIsScaledByItsTypesSavedVolume()
	{
		PlayerPrefsWrapper.SetFloat("MusicVolume", 0.4f);
		PlayerPrefsWrapper.SetFloat("SFXVolume", 0.25f);
		PlayerPrefsWrapper.SetFloat("VoiceVolume", 1f);
		Host.Boot();

		// Each source's volume is its own volume times the saved volume of its type: the radio
		// ends at the music volume, 0.4, an SFX source at 0.8 gives 0.8 × 0.25 = 0.2, and a voice
		// source at 0.5 stays 0.5 with voice at 1.
		Assert.Equal(0.4f, GameObject.Find("_Inst_GarageScene/Radio").audio.volume, 4);
		Assert.Equal(0.2f, Source(0.8f, AudioTypeJava.SFX).volume, 4);
		Assert.Equal(0.5f, Source(0.5f, AudioTypeJava.Voice).volume, 4);
	}

	[Fact]
	public void KeyboardCapturesTheNextKeyAndPresetsLoadTheirKeys()
	{
		var screen = OpenSettings();
		var info = Find(screen, "Controls/Keyboard/Info");
		// Info shows only while a key capture waits.
		Assert.False(info.activeSelf);

		// Clicking an action starts a capture; the next key ends it, stores the key's name under
		// XINPUT_KEY_ plus the action, rebinds it in XInput and shows it on that action's Key
		// label.
		Assert.True(Host.Execute("click Keyboard/Forward"));
		Assert.True(info.activeSelf);
		Assert.True(Host.Execute("key W"));
		Assert.False(info.activeSelf);
		Assert.Equal("W", PlayerPrefs.GetString("XINPUT_KEY_Forward"));
		Assert.Equal(KeyCode.W, XInput.instance.GetKeyFor("Forward"));
		Assert.Equal("W", Find(screen, "Controls/Keyboard/Forward/Key").GetComponent<UILabel>().text);

		// A preset rebinds the actions it lists, here Forward to Keypad8 and Left to Keypad4,
		// updates their labels and stores its own name under XINPUT_PRESET.
		Assert.True(Host.Execute("click Keyboard/PresetB"));
		Assert.Equal(KeyCode.Keypad8, XInput.instance.GetKeyFor("Forward"));
		Assert.Equal("Keypad4", Find(screen, "Controls/Keyboard/Left/Key").GetComponent<UILabel>().text);
		// An action the preset leaves out keeps its default key.
		Assert.Equal("B", PlayerPrefs.GetString("XINPUT_KEY_Brake"));
		Assert.Equal("PresetB", PlayerPrefs.GetString("XINPUT_PRESET"));
	}

	[Fact]
	public void RadioMutesUnmutesToTheNextTrackAndKeepsTheChoice()
	{
		// SelectedRadio is a zero-based track index, so 1 plays Track2.
		PlayerPrefsWrapper.SetInt("SelectedRadio", 1);
		Host.Boot();
		EngineLoop.Frame();
		var radio = GameObject.Find("_Inst_GarageScene/Radio");
		var icon = radio.GetComponentInChildren<UISprite>();
		Assert.True(radio.audio.isPlaying);
		Assert.Equal("Track2", radio.audio.clip.name);
		Assert.Equal("music", icon.spriteName);

		// Each click toggles mute: muting stops playback, shows music_off and stores
		// SelectedRadio_Mute as 1, and unmuting moves on to the next track and stores its index.
		Assert.True(Host.Execute("click Radio"));
		Assert.False(radio.audio.isPlaying);
		Assert.Equal("music_off", icon.spriteName);
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("SelectedRadio_Mute"));

		Assert.True(Host.Execute("click Radio"));
		EngineLoop.Frame();
		Assert.Equal("Track3", radio.audio.clip.name);
		Assert.Equal(2, PlayerPrefsWrapper.GetInt("SelectedRadio"));

		// Past the last track it wraps to the first.
		Assert.True(Host.Execute("click Radio"));
		Assert.True(Host.Execute("click Radio"));
		EngineLoop.Frame();
		Assert.Equal("Track1", radio.audio.clip.name);
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("SelectedRadio"));

		// The choice holds in the next scene, muted too.
		Assert.True(Host.Execute("click Radio"));
		Assert.True(Host.Execute("load Garage"));
		EngineLoop.Frame();
		radio = GameObject.Find("_Inst_GarageScene/Radio");
		Assert.False(radio.audio.isPlaying);
		Assert.Equal("music_off", radio.GetComponentInChildren<UISprite>().spriteName);
	}

	[Fact]
	public void PushChoiceShowsTheStoredStateAndSendsOnlyAChange()
	{
		using (var server = new RecordingServer())
		{
			var screen = OpenSettings();
			// The stored state is set to Off directly, so clicking Off afterwards changes nothing.
			InboxManager.instance.pushState = (int)PushNotificationState.Off;
			var grid = Find(screen, "PushNotifications/Grid").GetComponent<UIGridSelected>();

			// The first selection only syncs the grid with the stored state.
			Assert.True(Host.Execute("click Table/On"));
			EngineLoop.Frame();
			Assert.Same(Find(screen, "PushNotifications/Table/Off"), grid.Selected);
			// Off matches the stored state, so no post is made.
			Assert.True(Host.Execute("click Table/Off"));
			Assert.Empty(server.Posts("push_state.jsp"));

			// A real change is saved in InboxManager and posted once to push_state.jsp.
			Assert.True(Host.Execute("click Table/On"));
			EngineLoop.Frame();
			Assert.Equal((int)PushNotificationState.On, InboxManager.instance.pushState);
			// Each body is cut to start at state=, so a body ending in &state=0 compares as
			// state=0.
			Assert.Equal(new[] { "state=0" }, server.Posts("push_state.jsp").ConvertAll(b => b.Substring(b.IndexOf("state="))));
		}
	}

	[Fact]
	public void ControlSchemeButtonsLeaveOneSchemeActive()
	{
		var screen = OpenSettings();
		// After each click exactly the chosen scheme's panel is active and the other three are
		// hidden.
		string[] schemes = { "Keyboard", "Joypad", "Joystick", "Accelerometer" };
		foreach (string chosen in new[] { "Joystick", "Accelerometer", "Keyboard" })
		{
			Assert.True(Host.Execute("click " + chosen + "Button"));
			foreach (string scheme in schemes)
				Assert.Equal(scheme == chosen, Find(screen, "Controls/" + scheme).activeSelf);
		}
	}

	[Fact]
	public void KeyboardRules_NoCaptureUnasked_OneKeyPerCapture_SavedKeysReload()
	{
		var screen = OpenSettings();
		// A key with no capture waiting binds nothing; IsKeyUsed gives an empty string for an
		// unbound key and the action's name for a bound one.
		Assert.True(Host.Execute("key X"));
		Assert.Equal(string.Empty, XInput.instance.IsKeyUsed(KeyCode.X));

		Assert.True(Host.Execute("click Keyboard/Horn"));
		// Only the first key ends the capture: J binds Horn, and K arrives with no capture
		// waiting.
		Assert.True(Host.Execute("key J"));
		Assert.True(Host.Execute("key K"));
		Assert.Equal("Horn", XInput.instance.IsKeyUsed(KeyCode.J));
		Assert.Equal(string.Empty, XInput.instance.IsKeyUsed(KeyCode.K));

		// Leaving the screen ends a capture that is waiting.
		Assert.True(Host.Execute("click Keyboard/Light"));
		// Back closes the screen while the Light capture waits, so the later M binds nothing and
		// Light keeps L.
		Assert.True(Host.Execute("click Back"));
		Assert.True(Host.Execute("key M"));
		Assert.Equal(KeyCode.L, XInput.instance.GetKeyFor("Light"));

		// A new run reads the saved key back over the default.
		PlayerPrefs.Save();
		// Save writes the prefs before EngineLoop.Reset; Forward, not rebound in this test, comes
		// back as UpArrow.
		EngineLoop.Reset();
		Host.Boot();
		Assert.Equal(KeyCode.J, XInput.instance.GetKeyFor("Horn"));
		Assert.Equal(KeyCode.UpArrow, XInput.instance.GetKeyFor("Forward"));
	}

	[Fact]
	public void AudioRules_PauseSilencesAndResumeRestoresTheScaledVolume_EndedTrackMovesOn()
	{
		// SelectedRadio 2 starts on Track3, the track whose end is tested below.
		PlayerPrefsWrapper.SetInt("SelectedRadio", 2);
		Host.Boot();
		EngineLoop.Frame();
		var sfx = Source(0.8f, AudioTypeJava.SFX);
		// A volume component with no AudioSource must not throw; the console is captured during
		// both frames and searched for Exception.
		new GameObject("no source").AddComponent<ControlAudioVolumeJava>();
		// With time stopped the SFX source is silenced; once time runs again it returns to its
		// scaled volume, 0.4, not its raw 0.8.
		Time.timeScale = 0f;
		string log = ServicesTests.Output(EngineLoop.Frame);
		Assert.Equal(0f, sfx.volume);
		Time.timeScale = 1f;
		log += ServicesTests.Output(EngineLoop.Frame);
		Assert.Equal(0.4f, sfx.volume, 4);
		Assert.DoesNotContain("Exception", log);

		// A track that ends is followed by the next one, wrapping to the first.
		var radio = GameObject.Find("_Inst_GarageScene/Radio");
		Assert.Equal("Track3", radio.audio.clip.name);
		// Stopping playback makes the radio treat the track as ended; within 0.1 s it plays Track1
		// and stores index 0.
		radio.audio.Stop();
		EngineLoop.Run(0.1f);
		Assert.Equal("Track1", radio.audio.clip.name);
		Assert.True(radio.audio.isPlaying);
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("SelectedRadio"));
	}

	/// <summary>The game's web server in its plainest form: records each post and answers not found.</summary>
	sealed class RecordingServer : System.IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		/// <summary>
		/// Page path and body of each request, guarded by a lock because OnRequest runs on the
		/// listener's callback thread while Posts runs on the test's.
		/// </summary>
		readonly List<KeyValuePair<string, string>> posts = new List<KeyValuePair<string, string>>();
		/// <summary>
		/// Captured at construction and put back in Dispose.
		/// </summary>
		readonly string oldUrl = ConfigFile.SERVER_URL;

		public RecordingServer()
		{
			// Binding a TcpListener to port 0 lets the OS pick a free port; the port is read and
			// the probe released so HttpListener can take it.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			// The game's server URL points at this listener, so the game's posts arrive here.
			ConfigFile.SERVER_URL = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(ConfigFile.SERVER_URL);
			listener.Start();
			// Accepting is asynchronous; OnRequest waits for the next request after handling each
			// one.
			listener.BeginGetContext(OnRequest, null);
		}

		void OnRequest(System.IAsyncResult result)
		{
			HttpListenerContext context;
			// EndGetContext throws once the listener is closed, which ends the accept loop.
			try { context = listener.EndGetContext(result); } catch { return; }
			using (var reader = new System.IO.StreamReader(context.Request.InputStream))
			{
				string body = reader.ReadToEnd();
				// The key is the URL path without its leading slash, so /push_state.jsp becomes
				// push_state.jsp, the form Posts is queried with.
				lock (posts) posts.Add(new KeyValuePair<string, string>(context.Request.Url.AbsolutePath.TrimStart('/'), body));
			}
			// A recorded request is answered 404.
			context.Response.StatusCode = 404;
			context.Response.Close();
			// Waits for the next request; the catch covers a listener closed in between.
			try { listener.BeginGetContext(OnRequest, null); } catch { }
		}

		public List<string> Posts(string page)
		{
			// Returns a new list of the bodies posted to page, in arrival order, built under the
			// lock.
			lock (posts) return posts.FindAll(p => p.Key == page).ConvertAll(p => p.Value);
		}

		public void Dispose()
		{
			// Restores the URL and closes the listener, which ends any pending accept.
			ConfigFile.SERVER_URL = oldUrl;
			listener.Close();
		}
	}
}
