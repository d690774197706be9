/*
 * Turns UI input messages (press, release, click, drag, select-item, trigger enter) into C# events
 * that carry the component's Data object, and adds optional press feedback: a half-second alpha
 * fade, a "_pressed" suffix on the File of the object's UITextureDynamic textures, and a one-shot
 * sound. Listeners whose radiobuttonGroup is not -1 register in a static dictionary in init and
 * leave it in OnDestroy. Clicking one makes it the selectedRadio of every member, strips the
 * suffix from the others and raises their OnUnselected, then marks itself and raises OnSelect.
 * init runs from Awake, or from OnClick if Awake has not run yet.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventListener : MonoBehaviour {
    public delegate void OnClickedHandler(EventListener self, object data);
	public event OnClickedHandler OnInited;
	public event OnClickedHandler OnPressed;
	public event OnClickedHandler OnReleased;
	public event OnClickedHandler OnClicked;
    public event OnClickedHandler OnSelect;
    public event OnClickedHandler OnUnselected;
    public delegate void OnDragedHandler(EventListener self, object data, Vector2 delta);
    public event OnDragedHandler OnDraged;
    public object Data;
    public AudioClip OnClickSound;
    public event OnClickedHandler OnTriggerEntered;

    /// <summary>
    /// This listener's view of its group's current selection; OnClick writes it into every member,
    /// and IsActive compares it with this.
    /// </summary>
    [HideInInspector]
    public EventListener selectedRadio;

    /// <summary>
    /// Static, so it is shared by every listener and outlives scene loads; it maps each group
    /// number to its registered members.
    /// </summary>
    public static Dictionary<int, List<EventListener>> cachedGroups=new Dictionary<int,List<EventListener>>();
    bool initialized = false;

    public bool IsActive
    {
        get
        {
           // -1 means no group, so an ungrouped listener is never active.
           if(radiobuttonGroup==-1)
               return false;
           if (selectedRadio == this)
               return true;
            return false;
        }
        set
        {
            // Deselecting raises OnUnselected here, so callers need not raise it themselves.
            if (value == false)
            {
                if (selectedRadio == this)
                    selectedRadio = null;
                if (OnUnselected != null)
                    OnUnselected(this, Data);
                if (applyPressedImage)
                {
                    foreach (UITextureDynamic t in textures)
                    {
                        t.File = t.File.Replace("_pressed", string.Empty);
                    }
                }
            }
            else
            {
                // Setting true changes only this instance's selectedRadio; unlike OnClick, it
                // leaves the other members untouched.
                selectedRadio = this;
                if (OnSelect != null)
                    OnSelect(this, Data);
                if (applyPressedImage)
                {
                    foreach (UITextureDynamic t in textures)
                    {
                        if (!t.File.Contains("_pressed"))
                            t.File = t.File + "_pressed";
                    }
                }
            }
        }
    }



    void Awake()
    {
        init();
    }
    public void init()
    {
        textures = utiles.getAllComponents<UITextureDynamic>(this.gameObject);
        // Only grouped listeners register, creating the group's list on first use.
        if (radiobuttonGroup != -1)
        {
            if (!cachedGroups.ContainsKey(radiobuttonGroup))
                cachedGroups.Add(radiobuttonGroup, new List<EventListener>());

            cachedGroups[radiobuttonGroup].Add(this);
        }
        initialized = true;
    }
    void OnDestroy()
    {
        if (radiobuttonGroup != -1)
        {
            // Removing the entry stops the static list from holding this listener after it is
            // destroyed.
            if (cachedGroups.ContainsKey(radiobuttonGroup))
                if (cachedGroups[radiobuttonGroup].Contains(this))
                    cachedGroups[radiobuttonGroup].Remove(this);
        }

    }
    void Start()
    {
        if(fadeOnClick)
            this.OnPressed += (EventListener.OnClickedHandler)fadeClicked;

        // If nothing is found at the "button-15" Resources path, OnClickSound stays null and no
        // sound handler is added.
        if (OnClickSound == null && playSoundOnClick)
            OnClickSound = (AudioClip)Resources.Load("button-15", typeof(AudioClip));

        if (playSoundOnClick && OnClickSound != null)
        {

            UIButtonSound bs = gameObject.GetComponent<UIButtonSound>();
            // The sound handler is added only when the object has no UIButtonSound with its own
            // clip.
            if (bs == null || bs.audioClip == null)
                OnPressed += (EventListener.OnClickedHandler)playSoundClicked;
        }
    }
    public void OnInit()
    {
        if (OnInited != null)
            OnInited(this, Data);
    }
    /// <summary>
    /// Fade and sound hang off OnPressed, so the feedback starts on press, before any click.
    /// </summary>
    void OnPress(bool pressed)
    {
        if (pressed)
        {
            if (OnPressed != null)
                OnPressed(this, Data);
        }
        else
        {
            if (OnReleased != null)
                OnReleased(this, Data);
        }

    }
    public void OnClick()
    {
        if (!initialized)
            init();
        if (radiobuttonGroup != -1)
        {
            // With enableRadioUnselect, clicking the active member deselects it through the
            // IsActive setter; OnClicked is still raised below.
            if (IsActive && enableRadioUnselect)
            {
                IsActive = false;
            }
            else
            {
                // Iterates over a copy, so OnUnselected handlers that change the group list do not
                // break the foreach.
                List<EventListener> l = new List<EventListener>();
                if (cachedGroups[radiobuttonGroup] != null)
                {
                    l.AddRange(cachedGroups[radiobuttonGroup]);
                }

                foreach (EventListener e in l)
                {

                    if (e == this) continue;
                    // Unity's overloaded == also treats destroyed listeners as null.
                    if (e == null) continue;
                    // After this, IsActive is false for every other member, because their
                    // selectedRadio no longer equals themselves.
                    e.selectedRadio = this;


                    // This listener's applyPressedImage decides whether the other members'
                    // textures are reset.
                    if (applyPressedImage)
                    {
                        foreach (UITextureDynamic t in e.textures)
                        {
                            t.File = t.File.Replace("_pressed", string.Empty);
                        }
                    }
                    if (e.OnUnselected != null)
                        e.OnUnselected(e, e.Data);
                }
                selectedRadio = this;
                if (applyPressedImage)
                {
                    foreach (UITextureDynamic t in textures)
                    {
                        if (!t.File.Contains("_pressed"))
                            t.File = t.File + "_pressed";
                    }
                }
                if (OnSelect != null)
                    OnSelect(this, Data);
            }
        }
        // Raised for every listener, grouped or not, after any selection change.
        if (OnClicked != null)
            OnClicked(this, Data);
    }
    void OnDrag(Vector2 delta)
    {
        if (OnDraged != null)
            OnDraged(this, Data, delta);
    }
    /// <summary>
    /// Raises OnSelect without changing any selection state.
    /// </summary>
    void OnSelectItem()
    {

        if (OnSelect != null)
            OnSelect(this, Data);
    }
    void OnUnSelectItem()
    {
        if (OnUnselected != null)
            OnUnselected(this, Data);
    }
    void OnTriggerEnter(Collider other)
    {
        // Passes the entering Collider as the data argument instead of Data.
        if (OnTriggerEntered != null)
            OnTriggerEntered(this, other);
    }
    bool fade = false;
    float fadeTime=0;
    [HideInInspector]
    public UITextureDynamic[] textures;
    public bool fadeOnClick = true;
    public bool playSoundOnClick = true;
    public int radiobuttonGroup = -1;
    public bool applyPressedImage = true;
    void Update()
    {
        // Alpha falls as 1 - fadeTime. At 0.2 s it is 0.8, and at 0.5 s the fade stops and alpha
        // snaps back to 1.
        if (fade)
        {
            fadeTime += Time.deltaTime;
            if (fadeTime >= 0.5f)
            {
                fade = false;
                fadeTime = 0.5f;
                for (int i = 0; i < textures.Length; i++)
                {
                    UITextureDynamic t = textures[i];
                    Color mmm = t.TextureColor;
                    mmm.a = 1.0f;
                    t.TextureColor = mmm;
                    // Ungrouped buttons lose the pressed image when the fade ends; grouped ones
                    // keep it as the selection marker.
                    if (radiobuttonGroup == -1 && applyPressedImage)
                        t.File = t.File.Replace("_pressed", string.Empty);
                }
            }
            else
            {
                foreach (UITextureDynamic t in textures)
                {
                    Color mmm = t.TextureColor;
                    mmm.a = 1.0f - fadeTime;
                    t.TextureColor = mmm;
                }
            }

        }
    }
    void fadeClicked(EventListener sef, object data)
    {
        // Handlers can outlive the object, so a destroyed object is skipped.
        if (this.gameObject == null)
            return;
        // Only ungrouped buttons get the temporary suffix here; grouped ones get it from selection
        // in OnClick.
        if (radiobuttonGroup == -1)
        {
            if (textures.Length > 0)
            {
                for (int i = 0; i < textures.Length; i++)
                    if (!textures[i].File.Contains("_pressed") && applyPressedImage)
                        textures[i].File = textures[i].File + "_pressed";
            }
        }
        fade = true;
        fadeTime = 0;

    }
    void playSoundClicked(EventListener sef, object data)
    {
        if (this.gameObject == null)
            return;
        Manager.PlayOneShotSound(OnClickSound);
    }


    /// <summary>
    /// Each animation handler passes the current clip of the object's Animation component as data.
    /// </summary>
    void onAnimationStarted()
    {
        if (OnAnimationStarted != null)
            OnAnimationStarted(this, this.animation.clip);
    }
    void onAnimationEnded()
    {
        if (OnAnimationEnded != null)
            OnAnimationEnded(this, this.animation.clip);
    }

    void onAnimationMiddle()
    {
        if (OnAnimationMiddle != null)
            OnAnimationMiddle(this, this.animation.clip);
    }


    public event OnClickedHandler OnAnimationStarted;
    public event OnClickedHandler OnAnimationMiddle;
    public event OnClickedHandler OnAnimationEnded;

    public EventListener right;
    public EventListener left;
    /// <summary>
    /// When true, clicking the already active member of a group deselects it.
    /// </summary>
    public bool enableRadioUnselect = false;


}
