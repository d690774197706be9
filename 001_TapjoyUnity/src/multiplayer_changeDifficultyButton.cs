/*
 * Cycles through a list of named difficulty settings when the master client clicks. The label
 * shows the new name, its activate object is shown and the previous one hidden, and the name is
 * stored in preferences under pref. forward then receives function via SendMessage. Start and
 * OnEnable both log an error and switch the component off at once.
 */
using System.Collections;
using UnityEngine;

public class multiplayer_changeDifficultyButton : MonoBehaviour
{
    public Difficulty[] difficulties;
    public UILabel label;
    public string pref;
    public GameObject forward;
    public string function;
    Difficulty lastSelected = null;

    [System.Serializable]
    public class Difficulty
    {
        public string name;
        public GameObject activate;
    }

    void Start()
    {
        Debug.LogError("prepare to delete. should i keep this ");
        enabled = false;
        return;
    }

    void OnEnable()
    {
        Debug.LogError("prepare to delete. should i keep this ");
        enabled = false;
        return;
    }

    IEnumerator init()
    {
        while (!PhotonNetwork.connected)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (forward && PhotonNetwork.isMasterClient)
            forward.SendMessage(function);
    }

    void OnClick()
    {
        if (!PhotonNetwork.isMasterClient)
            return;

        // The current entry is found by matching the label text to a name, and the next one wraps
        // to the start: with three entries and the third shown, the first comes next.
        for (int i = 0; i < difficulties.Length; ++i)
        {
            if (difficulties[i].name == label.text)
            {
                var next = i + 1;
                if (next >= difficulties.Length)
                    next = 0;
                // Only an object recorded in lastSelected is hidden, so one shown before any
                // selection stays visible.
                if (lastSelected != null && lastSelected.activate != null)
                    lastSelected.activate.SetActiveRecursively(false);

                label.text = difficulties[next].name;
                if (difficulties[next].activate)
                    difficulties[next].activate.SetActiveRecursively(true);

                this.lastSelected = difficulties[next];
                PlayerPrefsWrapper.SetString(pref, difficulties[next].name);
                break;
            }
        }
        // forward is notified even when the label matched no entry and nothing changed.
        if (forward)
            forward.SendMessage(function);
    }

    /// <summary>
    /// Selects a setting by name without cycling and without notifying forward; an unknown name
    /// changes nothing.
    /// </summary>
    public void SelectDifficulty(string name)
    {
        for (int i = 0; i < difficulties.Length; ++i)
        {
            if (difficulties[i].name == name)
            {
                if (lastSelected != null && lastSelected.activate != null)
                    lastSelected.activate.SetActiveRecursively(false);

                label.text = name;
                if (difficulties[i].activate)
                    difficulties[i].activate.SetActiveRecursively(true);

                this.lastSelected = difficulties[i];
                PlayerPrefsWrapper.SetString(pref, difficulties[i].name);
                break;
            }
        }
    }
}
