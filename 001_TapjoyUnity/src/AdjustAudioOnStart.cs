/*
 * Copies the saved music, effects and voice volumes into Settings on Awake, each defaulting to
 * 0.5.
 */
using UnityEngine;

public class AdjustAudioOnStart : MonoBehaviour {
	
	void Awake()
	{
		Settings.MusicVolume = PlayerPrefsWrapper.GetFloat("MusicVolume", 0.5f);
		Settings.SFXVolume = PlayerPrefsWrapper.GetFloat("SFXVolume", 0.5f);
		Settings.VoiceVolume = PlayerPrefsWrapper.GetFloat("VoiceVolume", 0.5f);
	}
}
