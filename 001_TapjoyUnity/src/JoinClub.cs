/*
 * Lists clubs that can be joined and handles club search. Enabling the panel clears the input and
 * runs an empty search through the club manager, then shows the my-club button or the create
 * button. Refresh copies the manager's available clubs, sorts them by points with the highest
 * first, and tells the BetterList how many rows to fill. UpdateItems binds the visible ClubItem
 * rows to that sorted list by offset. Disabling stops the manager's search and any fill coroutine.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class JoinClub : MonoBehaviour {

    public GameObject myclubButton;
    public GameObject createButton;
    public GameObject searchButton;
    public GameObject resetButton;
    public UIInputDynamic searchInput;
    /// <summary>
    /// Sorted snapshot of the manager's clubs, replaced on every DoFill and indexed by UpdateItems.
    /// </summary>
    public List<DriftClub> clubs = new List<DriftClub>();
    public BetterList betterList;

    /// <summary>
    /// Text of the most recent search, compared with the input to choose between the search and
    /// reset buttons.
    /// </summary>
    private string lastSearch = string.Empty;
    /// <summary>
    /// Names of the clubs bound to the visible rows, rebuilt from scratch by each UpdateItems call.
    /// </summary>
    private List<string> clubsName = new List<string>();
    private static JoinClub _instance;
    public static JoinClub instance{
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType(typeof(JoinClub)) as JoinClub;
            }
            return _instance;
        }
    }

    void OnEnable(){
        DoReset();

        // Without a manager both buttons keep their previous state.
        if(DriftClubManager.instance != null)
        {
            if(DriftClubManager.instance.joinedClub != null){
                createButton.SetActive(false);
                myclubButton.SetActive(true);
            }
            else
            {
                myclubButton.SetActive(false);
                createButton.SetActive(true);
            }
        }
    }
    
    void OnDisable(){
        if(DriftClubManager.instance != null){
            DriftClubManager.instance.Stop_SearchClub();
        }
        StopAllCoroutines();
    }

    public void Refresh(){
        if(!gameObject.activeSelf) return;
        StopAllCoroutines();
        StartCoroutine(DoFill());
    }

    void ClearAll(){
        clubsName.Clear();
        clubs.Clear();

        if(betterList != null)
            betterList.DoFilling(clubs.Count);
    }

    /// <summary>
    /// Clearing first shows zero rows until the next fill. lastSearch is set before the button
    /// update, so after searching "drift" the input equals lastSearch and the reset button appears.
    /// </summary>
    void DoSearch(){
        ClearAll();
        lastSearch = searchInput.text;
        search(searchInput.text);
        OnSearchInputChanged();
    }

    void DoReset()
    {
        searchInput.text = string.Empty;
        DoSearch();
    }

    void showResetButton(){
        searchButton.SetActive(false);
        resetButton.SetActive(true);
    }

    void showSearchButton(){
        resetButton.SetActive(false);
        searchButton.SetActive(true);
    }

    /// <summary>
    /// Empty input or edited text shows search; text equal to the last search shows reset, which
    /// DoReset uses to clear it.
    /// </summary>
    void OnSearchInputChanged() {
        if (string.IsNullOrEmpty(searchInput.text))
        {
            showSearchButton();
        }
        else if (searchInput.text == lastSearch)
        {
            showResetButton();
        }
        else
        {
            showSearchButton();
        }
    }

    void search(string searchText)
    {
        if(DriftClubManager.instance != null){
            DriftClubManager.instance.SearchClub(searchText);
        }
    }
    
    IEnumerator DoFill() {
        // With no manager or no list, the previous clubs and row count stay as they were.
        if (DriftClubManager.instance == null || DriftClubManager.instance.availableDriftClubs == null) yield break;

        clubs = new List<DriftClub>(DriftClubManager.instance.availableDriftClubs);
        // OrderByDescending is stable, so clubs with equal points keep the manager's order.
        clubs = clubs.OrderByDescending(x => x.point).ToList();
        if(betterList != null)
            betterList.DoFilling(clubs.Count);
        
        yield break;
    }

    /// <summary>
    /// Row i shows clubs[i + index - 1]. With index 1 the first row gets clubs[0]; with index 5 and
    /// three rows, rows show clubs 4, 5 and 6. Rows that fall before 0 or past the end get
    /// Setup(null, -1).
    /// </summary>
    void UpdateItems(int index){
        List<string> currentItems = new List<string>();
        ClubItem[] items = ((Transform)betterList.transform).GetComponentsInChildren<ClubItem>();
        for (int i = 0; i < items.Length; i++)
        {
            int realIndex = i;
            realIndex+=index;
            realIndex--;
            if (clubs.Count > realIndex && realIndex >= 0)
            {
                
                DriftClub joinClub = clubs[realIndex];
                items[i].Setup(joinClub, realIndex);
                currentItems.Add(joinClub.name);
            }
            else
            {
                items[i].Setup(null, -1);
            }

        }
        clubsName.Clear();
        clubsName.AddRange(currentItems);
    }
}
