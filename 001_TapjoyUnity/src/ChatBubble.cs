using UnityEngine;

/// <summary>
/// Has no behaviour of its own yet.
/// </summary>
public class ChatBubble : MonoBehaviour {

    void Start()
    {
    }
	
    // Update is called once per frame
    void Update()
    {

    }
}
