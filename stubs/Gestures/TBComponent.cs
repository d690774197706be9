// Gesture toolbox stand-in (TBComponent): base of the game's TBTap and TBLongPress; holds the finger of the last gesture and sends its message to this object.
using UnityEngine;

public class TBComponent : MonoBehaviour
{
	public delegate void EventHandler<T>(T source) where T : TBComponent;

	// The message sent to this object's scripts when the gesture is raised, with the component as argument.
	public class Message
	{
		public string methodName;
		public Message(string methodName) { this.methodName = methodName; }
	}

	public int FingerIndex;
	public Vector2 FingerPos;

	protected void Send(Message message)
	{
		if (message != null && !string.IsNullOrEmpty(message.methodName))
			gameObject.SendMessage(message.methodName, this, SendMessageOptions.DontRequireReceiver);
	}
}
