/*
 * Plays a looping clip loaded from Resources on the car's speaker, and a click either cycles to
 * the next track or stops playback. The selected index is saved under key through
 * PlayerPrefsWrapper. When the local player owns the parent NetworkRigidbody, the current state is
 * sent to other clients by RPC every five seconds. Remote copies lose their collider so they can't
 * be clicked. PlaySong restarts both the loader and the broadcast loop.
 */
using System.Collections;
using System.Collections.Generic;


using UnityEngine;

public class SlamJam : MonoBehaviour 
{
	public	string[]	audios = new string[] { "dubstep" };
	
	public	string		key = "SelectedSlam";
	
	public	AudioSource	audiosrc;
	
	public	GameObject	speaker;
	
	public	int			defaultTrack = 0;
	
	private	bool		shouldRepeat=false;
	private	int			selected = -1;
	private	bool		isMute = true;
	public 	float		thisPitch=1f;
	private	NetworkRigidbody	rigid;
	

	void Awake()
	{
		Debug.Log("Awake");
	}
	
	void Start () 
	{
		rigid	= GetComponentInParent<NetworkRigidbody>();
		
		// "NOMUSIC" is the marker every method passes to mean silence; LoadAudio mutes on it.
		string whichMusic = "NOMUSIC";
		
		if (PhotonNetwork.connected)
		{
			if (rigid && rigid.photonView && rigid.photonView.isMine)
			{
				isMute = true;
				selected	= PlayerPrefsWrapper.GetInt(key, defaultTrack);
				if (selected >= 0 && selected < audios.Length && !isMute)
				{
					whichMusic = audios[selected];
				}
				
				StartCoroutine(SendStateLoop());
			}
			else
			{
				collider.enabled	= false;
			}
		}
		else
		{
			isMute = true;
			selected	= PlayerPrefsWrapper.GetInt(key, defaultTrack);
			if (selected >= 0 && selected < audios.Length && !isMute)
			{
				whichMusic = audios[selected];
			}
		}
		
		PlaySong(whichMusic);
	}
	
	IEnumerator 	SendStateLoop()
	{
		string whichMusic = "NOMUSIC";
		// The track name is captured once when the loop starts, so each PlaySong restart refreshes
		// it.
		if (selected >= 0 && selected < audios.Length)
		{
			whichMusic = audios[selected];
		}
		
		while (true)
		{
			// Waiting first means the first RPC goes out five seconds after the loop starts.
			yield return new WaitForSeconds(5f);
			
			if (isMute)
			{
				rigid.photonView.RPC("stopSlamJam", PhotonTargets.Others);
			}
			else
			{
				rigid.photonView.RPC("playSlamJam", PhotonTargets.Others, whichMusic);
			}
		}
	}
	
	void OnMouseDown()
	{
		if (isMute)
		{
			ChangeSong();
			
			if (PhotonNetwork.connected)
			{
				if (rigid && rigid.photonView && rigid.photonView.isMine && RadioChanger.instance != null)
				{
					RadioChanger.instance.Mute();
				}	
			}
			else
			{
				if (RadioChanger.instance != null)
				{
					RadioChanger.instance.Mute();
				}
			}
		}
		else
		{
			StopSong();
		}
	}
	
	void Update()
	{

		// Scales pitch with Time.timeScale so the music slows with the game: timeScale 0.5 with
		// thisPitch 1 gives pitch 0.5.
		audiosrc.pitch = thisPitch * Time.timeScale;
	
	}
	
	public void PlaySong(string songname)
	{
		// StopAllCoroutines also ends a running SendStateLoop, which is why the owner restarts it
		// below.
		StopAllCoroutines();
		StartCoroutine(LoadAudio(songname));

		if (rigid && rigid.photonView && rigid.photonView.isMine)
		{
			StartCoroutine(SendStateLoop());
		}
	}
	
	public void StopSong()
	{
		string whichMusic = "NOMUSIC";
		isMute = true;
		
		if (PhotonNetwork.connected)
		{
			if (rigid && rigid.photonView && rigid.photonView.isMine)
			{
				rigid.photonView.RPC("stopSlamJam", PhotonTargets.Others);
			}
		}
		
		PlaySong(whichMusic);
	}
	
	public void ChangeSong()
	{
		string whichMusic = "NOMUSIC";
		isMute = false;
		
		if (PhotonNetwork.connected)
		{
			if (rigid && rigid.photonView && rigid.photonView.isMine)
			{
				selected	= PlayerPrefsWrapper.GetInt(key, defaultTrack);
				
				// Wraps around: with three tracks, index 2 goes back to 0, and with the default
				// single track the index stays 0.
				if (selected < audios.Length - 1)
				{
					selected++;
				}
				else
				{
					selected = 0;
				}
				
				PlayerPrefsWrapper.SetInt(key, selected);
				if (selected >= 0 && selected < audios.Length && !isMute)
				{
					whichMusic = audios[selected];
				}
				
				rigid.photonView.RPC("playSlamJam", PhotonTargets.Others, whichMusic);
			}
		}
		else
		{
			selected	= PlayerPrefsWrapper.GetInt(key, defaultTrack);
			
			if (selected < audios.Length - 1)
			{
				selected++;
			}
			else
			{
				selected = 0;
			}
			
			PlayerPrefsWrapper.SetInt(key, selected);
			if (selected >= 0 && selected < audios.Length && !isMute)
			{
				whichMusic = audios[selected];
			}
		}
		
		PlaySong(whichMusic);
	}
	
	//Method for playing the music
	IEnumerator LoadAudio(string audioFile)
	{
		// isMute is set from the song name here, so any value a caller set earlier is overwritten.
		if (audioFile != "NOMUSIC")
		{
			isMute = false;
		}
		else
		{
			isMute = true;
		}
		
		audiosrc.Stop();
		if (audioFile != "NOMUSIC")
		{
			AudioClip clip = (AudioClip)Resources.Load(audioFile, typeof(AudioClip));
			audiosrc.clip = clip;
			audiosrc.loop = true;
			audiosrc.Play();
			shouldRepeat = true;
		}
		else
		{
			shouldRepeat = false;
		}
		
		speaker.SetActive(!isMute);
		
		yield return null;
	}
}
