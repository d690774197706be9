/*
 * Shows a text label for onScreenTime seconds, then hides it and clears the text.
 */
using UnityEngine;

public class TimerLabel : MonoBehaviour 
{
    public UILabel label;
    public float onScreenTime = 2f;
    private float elapsedTime = 0f;

    // Use this for initialization
    void Start()
    {
        if (label == null)
            label = GetComponent<UILabel>();
    }

    public void Set(string value)
    {
        // Repeating the shown text does not restart the timer; after expiry the cleared text lets
        // the same value show again.
        if (label.text == value)
            return;

        label.text = value;
        elapsedTime = onScreenTime;

        gameObject.SetActive(true);
    }

    void Update()
    {
        elapsedTime -= Time.deltaTime;

        if (elapsedTime <= 0f)
        {
            gameObject.SetActive(false);

            label.text = string.Empty;
        }
    }
}
