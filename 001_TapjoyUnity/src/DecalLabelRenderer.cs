using UnityEngine;

/// <summary>
/// 
///  this class handles the init of a camera, that renders the label text
///	to a RenderTexture. This way, a decal can be easily created out of it.
/// </summary>
public class DecalLabelRenderer : MonoBehaviour
{
    public delegate void LabelTextureReady(RenderTexture texture);
    public UILabel Label;

    /// <summary>
    /// self is set in Update, not Start, so Instance() returns null until this renderer's first
    /// Update, and DecalLabelDynamic waits until then.
    /// </summary>
    private DecalLabelRenderer() { self = null; }
    private static DecalLabelRenderer self = null;
    public static DecalLabelRenderer Instance()
    {
        return self;
    }

    void Start () 
    {
        self = null;

        if(Label != null)
        {
        }
    }
    void OnDestroy()
    {
        self = null;
    }

    void Update()
    {
        self = this;
    }

    public void RenderText(string text, LabelTextureReady callback)
    {
        if(Label == null)
        {
            return;
        }

        Label.text = text;
        Label.MakePixelPerfect();
        // Panels are updated here so the label's size reflects the new text before it is measured.
        UIPanel.lateUpdates();

        // The target size is the label size in pixels; relativeSize 5×1 at localScale 40 gives
        // 200×40.
        int width = (int)Mathf.Round(Label.relativeSize.x * Label.transform.localScale.x);
        int height = (int)Mathf.Round(Label.relativeSize.y * Label.transform.localScale.y);

        Debug.Log("width:" + width + ",height:" + height);
        RenderTexture rt = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);

        camera.enabled = true;
        camera.targetTexture = rt;
        camera.pixelRect = new Rect(0,0, width, height);
        camera.Render();

        // rt is destroyed right after this call, so the callback must read it before returning.
        callback.Invoke(rt);
        Destroy(rt);
        camera.enabled = false;
    }
}
