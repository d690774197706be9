/*
 * Popup that shows a label and an optional texture for onScreenTime seconds and sends MAIN
 * "LaserOnPlayer" on each Set. Update counts down only while the object is active, then hides it
 * and clears both values, so the next Set with the same text is applied again.
 */
using UnityEngine;

public class TimedObject : MonoBehaviour
{
    public UILabel label;
    public UITextureDynamic texture;
    private  LookAtTarget[] laserLookAtTarget;
    public float onScreenTime = 2f;
    private float elapsedTime = 0f;

    
    GameObject MAIN;
    // Use this for initialization
    void Start()
    {
        label = GetComponentInChildren<UILabel>();
        texture = GetComponentInChildren<UITextureDynamic>();
        
        MAIN = GameObject.Find("MAIN");
        
        
        
    }

	public void Set(string lVal, string tVal)
	{
		SetLabel(lVal);
		SetTexture(tVal);
		// Every Set restarts the full timer, even when text and texture are unchanged.
		elapsedTime = onScreenTime;

		gameObject.SetActive(true);

		if(MAIN)
		{
			MAIN.SendMessage("LaserOnPlayer");
		}
	}

	public void SetLabel (string value)
	{
        if (label.text == value)
            return;
        
        label.text = value;
        label.gameObject.SetActive(true);
      
    }

    public void SetTexture(string value)
    {
        // Null or empty keeps the previous texture.
        if (string.IsNullOrEmpty(value) || texture.File == value)
            return;
        
        texture.File = value;
        texture.gameObject.SetActive(true);
        
    }

    void Update()
    {
        
        
        elapsedTime -= Time.deltaTime;
        
        if (elapsedTime <= 0f)
        {
            gameObject.SetActive(false);

            label.text = string.Empty;
            texture.File = string.Empty;

        }
        
    }
    
} 
