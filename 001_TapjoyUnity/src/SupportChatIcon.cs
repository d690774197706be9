/*
 * One bubble in a support chat list. setSupportMessage picks the left-to-right or right-to-left
 * widget set depending on whether the text is Arabic. It then fills in the text and its age, marks
 * the message outgoing when AdminName is empty, and stretches the background image to the number
 * of text lines. Awake records the scales and collapses the bubble's height to zero until a
 * message arrives. Update keeps the age text current, and keeps the bubble collapsed while no
 * message is set.
 */
using System;
using UnityEngine;

public class SupportChatIcon : MonoBehaviour
{
    /// <summary>
    /// One layout direction's widgets. SetActive toggles all four together, so every field must be
    /// assigned.
    /// </summary>
    [Serializable]
    public class LangeGuiItems
    {
        public GameObject messageOut;
        public GameObject messageIn;
        public UILabel messageText;
        public UILabelDynamic messageTime;
        public void SetActive(bool active)
        {
            this.messageOut.SetActive(active);
            this.messageIn.SetActive(active);
            this.messageText.gameObject.SetActive(active);
            this.messageTime.gameObject.SetActive(active);
        }
    }
    public SupportChatIcon.LangeGuiItems LeftToRight = new SupportChatIcon.LangeGuiItems();
    public SupportChatIcon.LangeGuiItems RightToLeft = new SupportChatIcon.LangeGuiItems();
    private SupportChatIcon.LangeGuiItems currect;
    public GameObject backImage;
    private Vector3 targetScale;
    private Vector3 imageScale;
    private Vector3 targetPosition;
    private SupportChatView.SupportMessage currentSupportmessage;
    public float backborder = 0.01f;
    public float linesCount = 1f;
    private bool inited;
    /// <summary>
    /// The getter falls back to LeftToRight on first use. The setter ignores a value that is
    /// already current; otherwise it shows the chosen set and hides the other.
    /// </summary>
    private SupportChatIcon.LangeGuiItems Currect
    {
        get
        {
            if (this.currect == null)
            {
                this.Currect = this.LeftToRight;
            }
            return this.currect;
        }
        set
        {
            if (this.currect == value)
            {
                return;
            }
            this.LeftToRight.SetActive(this.LeftToRight == value);
            this.RightToLeft.SetActive(this.RightToLeft == value);
            this.currect = value;
        }
    }
    private void Awake()
    {
        // This guard lets setSupportMessage run the setup early, before Unity's own Awake, without
        // it running twice.
        if (this.inited)
        {
            return;
        }
        this.inited = true;
        this.targetScale = base.transform.localScale;
        this.imageScale = this.backImage.transform.localScale;
        this.targetPosition = base.transform.localPosition;
        // The height is set to 0 so the bubble stays invisible until a message restores
        // targetScale.
        base.transform.localScale = new Vector3(base.transform.localScale.x, 0f, base.transform.localScale.z);
        this.Currect = this.LeftToRight;
    }
    private void Start()
    {
    }
    /// <summary>
    /// Gives the age of a timestamp relative to NetworkLobby.ServerTimeSeconds, in the largest unit
    /// that fits, using 30-day months and 360-day years. The division is on integers before the
    /// float cast, so the result is truncated: 5400 s gives 5400/3600 = 1, which becomes "1 h".
    /// Ages under one second, including future timestamps, return "0 seconds".
    /// </summary>
    private string time_elapsed_string(long seconds)
    {
        long num = NetworkLobby.ServerTimeSeconds - seconds;
        if (num < 1L)
        {
            return "0 seconds";
        }
        long[] array = new long[]
        {
            31104000L,
            2592000L,
            86400L,
            3600L,
            60L,
            1L
        };
        string[] array2 = new string[]
        {
            "Y",
            "M",
            "D",
            "h",
            "m",
            "s"
        };
        for (int i = 0; i < array.Length; i++)
        {
            long num2 = array[i];
            float num3 = (float)(num / num2);
            if (num3 >= 1f)
            {
                int num4 = Mathf.RoundToInt(num3);
                return string.Concat(new object[]
                {
                    num4,
                    " ",
                    array2[i]
                });
            }
        }
        return " not sure ";
    }
    /// <summary>
    /// Measures a single "W" to get one line's height, then divides the real text's height by it to
    /// get linesCount; text three lines tall gives 3. The background height becomes (imageScale.y -
    /// backborder) * linesCount + backborder, so with y 0.1, backborder 0.01 and 3 lines it is
    /// 0.28. Carriage returns become newlines before measuring. A null message skips all of this,
    /// and the Update call below then collapses the bubble.
    /// </summary>
    public void setSupportMessage(SupportChatView.SupportMessage Supportmessage, int index, bool newMessage = false)
    {
        if (!this.inited)
        {
            this.Awake();
        }
        this.currentSupportmessage = Supportmessage;
        if (Supportmessage != null)
        {
            if (utiles.IsArabic(Supportmessage.Message))
            {
                this.Currect = this.RightToLeft;
                this.Currect.messageText.mFixArabic = true;
            }
            else
            {
                this.Currect = this.LeftToRight;
            }
            this.Currect.messageText.text = "W";
            float y = this.Currect.messageText.relativeSize.y;
            this.Currect.messageText.text = Supportmessage.Message.Replace("\r", "\n");
            this.linesCount = this.Currect.messageText.relativeSize.y / y;
            this.Currect.messageTime.TextKey = this.time_elapsed_string(Supportmessage.TimeInSeconds);
            // Messages with no AdminName show the outgoing frame; messages with one show the
            // incoming frame instead.
            this.Currect.messageOut.SetActive(string.IsNullOrEmpty(Supportmessage.AdminName));
            this.Currect.messageIn.SetActive(!this.Currect.messageOut.activeSelf);
            if (newMessage)
            {
                base.transform.localScale = new Vector3(base.transform.localScale.x, 0f, base.transform.localScale.z);
            }
            base.transform.localScale = this.targetScale;
            Vector3 localScale = this.imageScale;
            localScale.y = (this.imageScale.y - this.backborder) * this.linesCount + this.backborder;
            this.backImage.transform.localScale = localScale;
            // Tells NGUI the widget changed so its new scale is drawn.
            this.backImage.GetComponent<UIWidget>().MarkAsChanged();
        }
        // Runs Update once, so the age text or the collapsed state applies immediately rather than
        // next frame.
        this.Update();
    }
    private void OnSelectItem()
    {
    }
    private void OnUnSelectItem()
    {
    }
    private void Update()
    {
        if (this.currentSupportmessage == null)
        {
            base.transform.localScale = new Vector3(base.transform.localScale.x, 0f, base.transform.localScale.z);
            return;
        }
        // Recomputes the age every frame so the label keeps counting up.
        this.Currect.messageTime.TextKey = this.time_elapsed_string(this.currentSupportmessage.TimeInSeconds);
    }
}
