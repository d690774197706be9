/*
 * Plays a playlist of clips loaded from Resources, storing the track index under key and the mute
 * flag under key+"_Mute" through PlayerPrefsWrapper. Awake, OnClick and the end-of-clip check in
 * Update each stop any running load and start LoadAudio. LoadAudio stops the AudioSource, sets the
 * music or mute icon and loads the clip asynchronously. When a clip ends, Update moves on to the
 * next track and wraps back to 0.
 */
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;

public class RadioChanger : MonoBehaviour 
{
	static RadioChanger _instance = null;
	
	public static RadioChanger instance 
	{
	  get 
	  {
	    if(_instance == null) 
	    {
	      // Caches the first RadioChanger found in the scene; the result stays null if there is
	      // none.
	      _instance = FindObjectOfType(typeof(RadioChanger)) as RadioChanger;
	    }
		return _instance;
	 }
	}
	
	public int  defaultTrack;
	public string[] audios;
	
	private UITextureDynamic texture;
	private UISprite sprite;
	private ControlAudioVolumeJava controlAudioVolume;
	
	public string MusicOn = "music";
	public string MusicOff = "music_off";
	private bool shouldRepeat = false;
	private bool isMute = false;
		
	public string key = "SelectedRadio";
	private int selected = -1;
	public float thisPitch=1.0f;
	
	private void OnLevelWasLoaded(int level)
	{
		if(!NetworkChecker.IsGarage(Application.loadedLevelName))
		{
			MusicOn = "MusicIcon";
			MusicOff = "MuteIcon";
		}
		else
		{
			MusicOn = "music";
			MusicOff = "music_off";
		}
	}
	
	void Awake () 
	{
		sprite = GetComponentInChildren<UISprite>();
		texture = GetComponentInChildren<UITextureDynamic>();
		controlAudioVolume = GetComponent<ControlAudioVolumeJava>();
		selected = PlayerPrefsWrapper.GetInt(key,defaultTrack);
		
		// "NOMUSIC" sends LoadAudio into its mute branch, both when muted and when the saved index
		// is out of range.
		string audio = "NOMUSIC";
		isMute  =  PlayerPrefsWrapper.GetInt(key+"_Mute",0) == 1;

		if(selected >= 0 && selected < audios.Length && !isMute)
			audio =  audios[selected];
		
		StopAllCoroutines();
		StartCoroutine(LoadAudio(audio));
	}
	
	IEnumerator LoadAudio(string audioFile)
	{	
		// Refreshes the icon names for the current scene before they are used below.
		OnLevelWasLoaded(0);
		
		audio.Stop();

		if(audioFile != "NOMUSIC")
		{
			if(sprite)
				sprite.spriteName = MusicOn;
			
			if(texture)
				texture.File = MusicOn;
			
			ResourceRequest req = Resources.LoadAsync(audioFile, typeof(AudioClip));
			
			yield return req;
			
			AudioClip clip = (AudioClip)req.asset;
			audio.clip = clip;
			
			audio.Play();
			
			// Set only after Play, so the stopped source during loading is not mistaken for the
			// end of a clip.
			shouldRepeat = true;
			
			yield return null;
		}
		else 
		{
			if(sprite)
				sprite.spriteName = MusicOff;
			
			if(texture)
				texture.File = MusicOff;
			
			shouldRepeat = false;
		}
	}
	
	public void Mute()
	{
		if(isMute)
			return;
		
		OnClick();
	}
	
	void OnClick()
	{
		string audio = "NOMUSIC";
		
		// Unmuting moves on to the next track instead of resuming the saved one. With three
		// audios, a saved index of 2 becomes 0.
		if(isMute) 
		{
			selected = PlayerPrefsWrapper.GetInt(key,defaultTrack);
			
			if(selected < audios.Length - 1)
				selected ++;
			else 
				selected = 0;

			PlayerPrefsWrapper.SetInt(key, selected);
			
			PlayerPrefsWrapper.SetInt(key+"_Mute", 0);
		
			if(selected >= 0 && selected < audios.Length)
				audio =  audios[selected]; 
		}
		else 
		{
			PlayerPrefsWrapper.SetInt(key+"_Mute", 1);
		}
		
		isMute = !isMute;
		
		StopAllCoroutines();
		StartCoroutine(LoadAudio(audio));
	}
	
	void Update()
	{		
		if(shouldRepeat && !audio.isPlaying)
		{
			shouldRepeat = false;
			if(selected < audios.Length - 1)
				selected ++;
			else 
				selected = 0;
			
			PlayerPrefsWrapper.SetInt(key, selected);
			
			string audio = "NOMUSIC";
			if(selected >= 0 && selected < audios.Length)
				audio =  audios[selected]; 
			
			StopAllCoroutines();
			StartCoroutine(LoadAudio(audio));
		}
		
		// Pitch follows Time.timeScale, so the music slows during slow motion and stalls at 0.
		audio.pitch = thisPitch * Time.timeScale;
	}
	
	public void LoadSong(string songName)
	{
	}
}
