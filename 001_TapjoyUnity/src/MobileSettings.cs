/*
 * A mobile settings panel. On enable it loads the music and SFX volumes from prefs, defaulting to
 * 0.5, and sets the sliders. The checkboxes are set a moment later from the static graphics
 * properties, which store each flag in prefs as the string "true" or "false". Checkbox events
 * write the flags and set MobileSettingApply to 1. Slider events save the volume and apply it.
 */
using UnityEngine;

public class MobileSettings : MonoBehaviour {
	public UICheckboxDynamic motionBlur;
	public UICheckboxDynamic bloom;
	public UICheckboxDynamic weather;
	public UICheckboxDynamic reflections;
	public UISlider musicVolume;
	public UISlider sfxVolume;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	void OnEnable ()
	{
		Settings.MusicVolume = PlayerPrefsWrapper.GetFloat("MusicVolume", 0.5f);
		musicVolume.sliderValue = Settings.MusicVolume;
		Settings.SFXVolume = PlayerPrefsWrapper.GetFloat("SFXVolume", 0.5f);
		sfxVolume.sliderValue = Settings.SFXVolume;
		
		// The checkboxes are filled from prefs 0.1 s after enable, not during this call.
		Invoke("GetSettings", 0.1f);
	}

    void SelectDefault()
    {
        // Quality 50 or less turns every effect off. 51 to 100 turns on bloom and weather only;
        // for example, 80 gives bloom and weather on, motion blur and reflections off. Above 100
        // turns every effect on.
        if (QualityManager.DeviceQuality <= 50)
        {
            isMotionBlur = false;
            isBloom = false;
            isWeather = false;
            isReflections = false;
        }
        else if (QualityManager.DeviceQuality > 50 && QualityManager.DeviceQuality <= 100)
        {
            isMotionBlur = false;
            isBloom = true;
            isWeather = true;
            isReflections = false;
        }
        else if (QualityManager.DeviceQuality > 100)
        {
            isMotionBlur = true;
            isBloom = true;
            isWeather = true;
            isReflections = true;
        }
        GetSettings();
    }

    void GetSettings()
    {
        motionBlur.SetValue(isMotionBlur);
        bloom.SetValue(isBloom);
        weather.SetValue(isWeather);
        reflections.SetValue(isReflections);
		
    }
	
	
	//GRAPHICS
	public static bool isMotionBlur
	{
		get { 
			// Only the exact string "true" reads as enabled; any other stored value counts as
			// false.
			return PlayerPrefsWrapper.GetString("MotionBlur") == "true"; 
		}
		set { 
			// bool.ToString gives "True" or "False", so it is lowered to match the getter's
			// comparison.
			PlayerPrefsWrapper.SetString("MotionBlur", value.ToString().ToLower()); 
		}
	}
	
	public static bool isBloom
	{
		get { 
			return PlayerPrefsWrapper.GetString("BloomBokeh") == "true"; 
		}
		set { 
			PlayerPrefsWrapper.SetString("BloomBokeh", value.ToString().ToLower()); 
		}
	}
	
	public static bool isWeather
	{
		get { 
			return PlayerPrefsWrapper.GetString("OnWeather") == "true"; 
		}
		set { 
			PlayerPrefsWrapper.SetString("OnWeather", value.ToString().ToLower()); 
		}
	}
	
	public static bool isReflections
	{
		get { 
			return PlayerPrefsWrapper.GetString("Reflections") == "true"; 
		}
		set { 
			PlayerPrefsWrapper.SetString("Reflections", value.ToString().ToLower()); 
		}
	}
	
	//Events
	void OnMotionBlur(bool val)
	{
        isMotionBlur = val;
		// Marks that the user changed a mobile setting.
		PlayerPrefsWrapper.SetInt("MobileSettingApply", 1);
	}
	
	void OnBloom(bool val)
	{
        isBloom = val;
		PlayerPrefsWrapper.SetInt("MobileSettingApply", 1);
	}
	
	void OnWeather(bool val)
	{
        isWeather = val;
		PlayerPrefsWrapper.SetInt("MobileSettingApply", 1);
	}
	
	void OnReflections(bool val)
	{
        isReflections = val;
		PlayerPrefsWrapper.SetInt("MobileSettingApply", 1);
	}

	// The volume sliders' receivers: the volume is kept, saved and applied to the sounds of its type.
	void OnMusicVolume(float val)
	{
		Settings.MusicVolume = val;
		PlayerPrefsWrapper.SetFloat("MusicVolume", val);
		ApplyVolume(AudioTypeJava.Music, val);
	}

	void OnSFXVolume(float val)
	{
		Settings.SFXVolume = val;
		PlayerPrefsWrapper.SetFloat("SFXVolume", val);
		ApplyVolume(AudioTypeJava.SFX, val);
	}

	static void ApplyVolume(AudioTypeJava type, float val)
	{
		// Scans every ControlAudioVolumeJava in the scene on each slider change.
		foreach (ControlAudioVolumeJava control in FindObjectsOfType(typeof(ControlAudioVolumeJava)))
			if (control.audioType == type)
				control.SetVolume(val);
	}
}
