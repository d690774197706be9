/*
 * Keeps a grid selection in step with InboxManager's push state. The first selection event after
 * enabling only schedules Setup for the next Update, which force-selects the child whose PushState
 * matches; later selections that differ from lastState are sent to InboxManager.
 */
using UnityEngine;

public class PushNotificationSettings : MonoBehaviour {
	public UIGridSelected gridCamera;
	public UITable offset;

	private bool initialzed = false;
	private bool update = false;
	/// <summary>
	/// Static, so it outlives instances and disables; starts at -1 until Setup or a selection sets
	/// it.
	/// </summary>
	static int lastState = -1;

	// Use this for initialization
	void Start () 
	{
	
	}

	void OnEnable(){
	}

	void OnDisable(){
		initialzed = false;
	}

	void Setup() {
		int state = InboxManager.instance.pushState;
		foreach(Transform child in offset.children) {
			PushState push = child.GetComponent<PushState>();
			if(push != null && (int)push.state == state) {
				lastState = state;
				initialzed = true;
				gridCamera.ForceSelected(push.gameObject);
				break;
			}
		}
	}

	void OnSelectItem (GameObject go)
	{
		if(!initialzed){
			update = true;
			return;
		}
		
		PushState push = go.GetComponent<PushState>();
		if(push != null && lastState != (int)push.state) {
			InboxManager.instance.SetPushNotificationState((int)push.state);
			lastState = (int)push.state;
		}
	}

	void Update(){
		if(update){
			update = false;
			Setup();
		}
	}
}
