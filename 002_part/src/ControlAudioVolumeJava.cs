/*
 * Scales an attached audio source's volume by a category setting and mutes it while the game's
 * time scale is zero. Awake stores the source's starting volume and picks the music, SFX or voice
 * level from Settings. SetVolume, ChangeInitVolume and Resume later reapply the product of the
 * two. Each frame, Update mutes the source while time is stopped, restores it once time runs
 * again, and can also bend pitch with the time scale.
 */
using System;
using UnityEngine;

[Serializable]
public class ControlAudioVolumeJava : MonoBehaviour
{
    public AudioTypeJava audioType;
    public UpdateType updateType;
    private AudioSource[] audios;
    /// <summary>
    /// Holds one entry, the source's own volume read in Awake; every restore multiplies it by
    /// Volume, so 0.8 × 0.5 gives 0.4.
    /// </summary>
    private float[] init_volumes;
    public float Volume;
    public bool changePitch;
    public float originalPitch;
    public float minPitch;
    public float maxPitch;
    /// <summary>
    /// Set when Update mutes at zero time scale, so the volume is restored just once after time
    /// resumes.
    /// </summary>
    public bool was_paused;
    public ControlAudioVolumeJava()
    {
        this.updateType = UpdateType.None;
        this.originalPitch = 1f;
        this.minPitch = 1f;
        this.maxPitch = 1f;
    }

    public void Awake()
    {
        if (this.audio != null)
        {
            this.init_volumes = new float[] { this.audio.volume };
            // Music is the default level; the SFX and Voice types override it.
            this.Volume = Settings.MusicVolume;
            if (this.audioType == AudioTypeJava.SFX)
            {
                this.Volume = Settings.SFXVolume;
            }
            else if (this.audioType == AudioTypeJava.Voice)
            {
                this.Volume = Settings.VoiceVolume;
            }
            this.audio.volume = this.init_volumes[0] * this.Volume;
        }
    }

    public void Start()
    {
    }

    public virtual void SetVolume(float masterVolume)
    {
        this.Volume = masterVolume;
        this.SetVolume();
    }

    public virtual void SetVolume()
    {
        if (this.audio != null)
        {
            this.audio.volume = this.init_volumes[0] * this.Volume;
        }
    }

    /// <summary>
    /// Replaces the base level but keeps the source silent while time scale is zero, so Update's
    /// mute is not undone early.
    /// </summary>
    public virtual void ChangeInitVolume(float newVolume)
    {
        if (this.audio != null)
        {
            this.init_volumes[0] = newVolume;
            if (Time.timeScale == 0)
            {
                this.audio.volume = (float) 0;
            }
            else
            {
                this.audio.volume = this.init_volumes[0] * this.Volume;
            }
        }
    }

    public virtual void Pause()
    {
        if (this.audio != null)
        {
            this.audio.volume = (float) 0;
        }
    }

    public virtual void Resume()
    {
        if (this.audio != null)
        {
            this.audio.volume = this.init_volumes[0] * this.Volume;
        }
    }

    public virtual void Update()
    {
        if ((this.audio != null) && (Time.timeScale == 0))
        {
            this.audio.volume = (float) 0;
            this.was_paused = true;
        }
        else if ((this.audio != null) && this.was_paused)
        {
            this.was_paused = false;
            this.audio.volume = this.init_volumes[0] * this.Volume;
        }
        if (this.changePitch && (this.audio != null))
        {
            // With originalPitch 1, timeScale 0.5, min 0.8 and max 1, the pitch becomes 0.8; the
            // constructor's bounds of 1 pin pitch at 1.
            this.audio.pitch = Mathf.Clamp((float) (this.originalPitch * Time.timeScale), (float) this.minPitch, (float) this.maxPitch);
        }
    }
}
