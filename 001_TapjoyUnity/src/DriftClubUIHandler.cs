/*
 * Runs the drift-club screen. On start it shows an ad and refreshes. A refresh shows a wait
 * indicator and polls the club manager once a second until it stops cooking. It then opens the
 * join tab when no club is joined and the my-club tab otherwise, or shows an offline notice and
 * clears the GUI when there is no connection. EnableTab keeps the four panels mutually exclusive,
 * and the two Goto coroutines switch tabs after a short delay.
 */
using UnityEngine;
using System.Collections;

public class DriftClubUIHandler : MonoBehaviour {

    public CreateClub createClub;

    public JoinClub joinClub;

    public MyClub myClub;

    public CreateEvent createEvent;

    /// <summary>
    /// Lazily resolved on first access with FindObjectOfType; if no handler is in the scene it
    /// stays null and each access searches again.
    /// </summary>
    private static DriftClubUIHandler _instance;
    public static DriftClubUIHandler instance{
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType(typeof(DriftClubUIHandler)) as DriftClubUIHandler;
            }
            return _instance;
        }
    }
    
	// Use this for initialization
	void Start () {
        AdManager.ShowPlayGameAd();
		Refresh();
	}

    public void Refresh(){
        // Unity cannot start a coroutine on an inactive GameObject, so an inactive screen skips
        // the refresh.
        if(!gameObject.activeSelf) return;
        // Stops an earlier refresh still waiting in its loop, so two runs cannot stack wait
        // indicators or switch tabs twice.
        StopAllCoroutines();
        StartCoroutine(_refresh());
    }

    IEnumerator _refresh(){
        
        GuiManager.ShowPleaseWait(gameObject);
        // There is no timeout, so the wait indicator stays up for as long as isCooking keeps
        // returning true.
        while (DriftClubManager.instance.isCooking())
        {           
            yield return new WaitForSeconds(1);
        }
       
        GuiManager.DestroyLastProgress();
        if (NetworkChecker.CheckInternetConnection()){
            if(DriftClubManager.instance.joinedClub == null){
                EnableTab(joinClub.gameObject);
            }
            else
            {
                EnableTab(myClub.gameObject);
            }       
        }
        else
        {
            GuiManager.DestroyLastProgress();
            GuiManager.ShowDriftClubIsNotAvailableInOffline();
            GuiManager.ClearGui();
        }
    }
    
    
    public void DisableAll(){
        createClub.gameObject.SetActive(false);
        joinClub.gameObject.SetActive(false);
        myClub.gameObject.SetActive(false);
        createEvent.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Every panel is hidden first, so at most one is visible afterwards; a null obj leaves all
    /// four hidden. The shown object must carry a UIPanel for the Refresh call.
    /// </summary>
    public void EnableTab(GameObject obj)
    {
        createClub.gameObject.SetActive(false);
        joinClub.gameObject.SetActive(false);
        myClub.gameObject.SetActive(false);
        createEvent.gameObject.SetActive(false);
        if (obj != null)
        {
            obj.SetActive(true);
            obj.GetComponent<UIPanel>().Refresh();
        }
    }

    IEnumerator GotoJoinClub(){
        if(DriftClubManager.instance != null && DriftClubManager.instance.joinedClub != null){
            // Leaves the current club's chat channel before the join tab appears; without a
            // manager or joined club the switch still happens.
            ChatManager.Instance.LeaveChannel(DriftClubManager.instance.joinedClub.club_info.name,DriftClubManager.instance.joinedClub.GetMemberInfo());
        }
        yield return new WaitForSeconds(0.1f);
        EnableTab(joinClub.gameObject);
    }

    
    IEnumerator GotoMyClub(){
        yield return new WaitForSeconds(0.1f);
        EnableTab(myClub.gameObject);
    }
}
