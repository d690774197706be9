/*
 * Save finds a DontAskAgain among the parent's children and, if one exists, calls its Save.
 */
using UnityEngine;

public class SaveDontAskAgainValue : MonoBehaviour {

	void Start ()
    {
	
	}
	
    public void Save()
    {
        DontAskAgain dontAskAgainComp = transform.parent.GetComponentInChildren<DontAskAgain>();

        if (dontAskAgainComp)
        {
            dontAskAgainComp.Save();
        }
    }
}
