/*
 * Typewriter effect for a UILabel. Update advances timeSinceStart, and Set shows the first
 * timeSinceStart × CPS characters of Text, then the whole text. When timeToRestart is above zero,
 * the reveal starts over once the full text has stayed up that long. OnEnable reloads the text
 * from the LocalizeContainer, aims lookAt at the CameraRotate camera and schedules startText after
 * timeToStart. startText enables the label and starts the animation. OnDisable cancels the
 * schedule and hides the label, and Refresh applies Set to every instance in the scene.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class UILabelAnimated : MonoBehaviour
{
    public LookAtTarget lookAt;
    public int CPS = 1;
    public float timeSinceStart;
    public float timeToRestart;
    public float timeToStart;
    private UILabel label;
    private bool startAnimation;
    private string text = string.Empty;
    /// <summary>
    /// A different text restarts the reveal from zero; assigning the same text leaves the animation
    /// where it is.
    /// </summary>
    public string Text
    {
        get
        {
            return this.text;
        }
        set
        {
            if (this.text == value)
            {
                return;
            }
            this.text = value;
            this.timeSinceStart = 0f;
        }
    }
    private void Awake()
    {
        // With a start delay, the label stays hidden until startText enables it.
        if (this.timeToStart > 0f)
        {
            if (this.label == null)
            {
                this.label = base.GetComponent<UILabel>();
            }
            if (this.label != null)
            {
                this.label.enabled = false;
            }
        }
        this.timeSinceStart = 0f;
        if (this.label == null)
        {
            this.Set();
        }
    }
    /// <summary>
    /// Adds a UILabel if the object has none, then trims the text to the character count from
    /// mathUtiles.ToInt(time × CPS). For a restart: with 20 characters, CPS 10 and timeToRestart 2,
    /// the full text is shown from 2 s, and the reveal restarts once timeSinceStart passes 4 s.
    /// </summary>
    private void Set()
    {
        this.label = base.gameObject.GetComponent<UILabel>();
        if (this.label == null)
        {
            this.timeSinceStart = 0f;
            this.label = base.gameObject.AddComponent<UILabel>();
        }
        if (this.label != null)
        {
            int num = mathUtiles.ToInt(this.timeSinceStart * (float)this.CPS);
            if (num < this.text.Length)
            {
                // Remove(num) keeps only the first num characters of the text.
                this.label.text = this.text.Remove(num);
            }
            else
            {
                if (this.timeToRestart > 0f)
                {
                    float num2 = (float)this.text.Length;
                    num2 /= (float)this.CPS;
                    if (num2 + this.timeToRestart < this.timeSinceStart)
                    {
                        this.timeSinceStart = 0f;
                    }
                }
                this.label.text = this.text;
            }
        }
    }
    private void OnEnable()
    {
        if (this.lookAt != null && CameraRotate.instance != null)
        {
            if (CameraRotate.instance.cameraObject == null)
            {
                // Fills in the camera reference from CameraRotate's child Camera when it is not
                // set.
                CameraRotate.instance.cameraObject = CameraRotate.instance.GetComponentInChildren<Camera>().gameObject;
            }
            this.lookAt.target = CameraRotate.instance.cameraObject.transform;
        }
        this.SwitchLanguage(Translations.CurrentLanguage);
        // startText runs after timeToStart seconds unless OnDisable cancels it first.
        base.Invoke("startText", this.timeToStart);
    }
    private void startText()
    {
        this.timeSinceStart = 0f;
        if (this.label == null)
        {
            this.Set();
        }
        if (this.label)
        {
            this.label.enabled = true;
        }
        this.startAnimation = true;
    }
    /// <summary>
    /// The code argument is not read; Translations.CurrentLanguage is used. After the container
    /// updates the label, the label's text becomes the full text to reveal. It is assigned to the
    /// field directly, so timeSinceStart is not reset.
    /// </summary>
    public void SwitchLanguage(LanguageCode code)
    {
        LocalizeContainer component = base.GetComponent<LocalizeContainer>();
        if (component != null)
        {
            if (this.label == null)
            {
                this.label = base.GetComponent<UILabel>();
            }
            component.SwitchLanguage(Translations.CurrentLanguage);
            this.text = this.label.text;
        }
    }
    private void OnDisable()
    {
        base.CancelInvoke("startText");
        if (this.label == null)
        {
            this.Set();
        }
        if (this.label)
        {
            this.label.enabled = false;
        }
        // Clearing the reference makes the next Set look the label up again.
        this.label = null;
    }
    private void OnDestroy()
    {
        this.label = null;
    }
    public void Update()
    {
        // Nothing animates until startText has run at least once.
        if (!this.startAnimation)
        {
            return;
        }
        this.timeSinceStart += Time.deltaTime;
        this.Set();
    }
    public static void Refresh()
    {
        // Covers every UILabelAnimated the scene search returns, applying Set once to each.
        UILabelAnimated[] array = UnityEngine.Object.FindObjectsOfType(typeof(UILabelAnimated)) as UILabelAnimated[];
        for (int i = 0; i < array.Length; i++)
        {
            UILabelAnimated uILabelAnimated = array[i];
            uILabelAnimated.Set();
        }
    }
}
