/*
 * Game-mode picker that stays enabled. OnEnable hides every mode's activate object and then
 * restores the stored mode. The master client's clicks cycle through modes, and each change
 * updates the label, the shown object, the stored name and lastSelected. forward gets function
 * once the client is connected and again after each click; SelectMode sets a mode by name without
 * telling forward.
 */
using System;
using System.Collections;
using UnityEngine;

public class multiplayer_changeModeButton : MonoBehaviour
{
    public Mode[] modes;
    public UILabel label;
    public string pref;
    public GameObject forward;
    public string function;
    Mode lastSelected = null;

    [System.Serializable]
    public class Mode
    {
        public string name;
        public GameObject activate;
    }
    
    void Start()
    {
        
    }

    void OnEnable()
    {
        // Hiding all objects first means only the restored mode's object is visible afterwards.
        foreach (var m in modes)
        {
            if (m.activate)
                m.activate.SetActiveRecursively(false);
        }
        if (modes.Length > 0)
        {
            var found = false;
            // "modePref" is only the fallback when nothing is stored; unless a mode has that name,
            // the first mode is chosen and saved.
            var current = PlayerPrefsWrapper.GetString(pref, "modePref");
            var c = current;
            foreach (var m in modes)
            {
                if (m.name == c)
                {
                    found = true;
                    if (m.activate)
                    {
                        m.activate.SetActiveRecursively(true);
                        // Here lastSelected is recorded only for modes with an activate object;
                        // that object is the one the next switch hides.
                        this.lastSelected = m;
                    }
                    break;
                }
            }
            if (found)
            {
                label.text = current;
            }
            else
            {
                label.text = modes[0].name;
                if (modes[0].activate)
                {
                    modes[0].activate.SetActiveRecursively(true);
                    this.lastSelected = modes[0];
                }
                PlayerPrefsWrapper.SetString(pref, modes[0].name);
            }
        }
        StartCoroutine(init());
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

        for (int i = 0; i < modes.Length; ++i)
        {
            if (modes[i].name == label.text)
            {
                // Wraps to the first mode after the last; with modes A, B, C and C shown, A comes
                // next.
                var next = i + 1;
                if (next >= modes.Length)
                    next = 0;

                if (lastSelected != null && lastSelected.activate != null)
                    lastSelected.activate.SetActiveRecursively(false);
                label.text = modes[next].name;
                if (modes[next].activate)
                    modes[next].activate.SetActiveRecursively(true);

                this.lastSelected = modes[next];
                PlayerPrefsWrapper.SetString(pref, modes[next].name);
                break;
            }
        }
        // Sent even when the label matched no mode.
        if (forward)
            forward.SendMessage(function);
    }

    public void SelectMode(string name)
    {
        for (int i = 0; i < modes.Length; ++i)
        {
            if (modes[i].name == name)
            {
                if (lastSelected != null && lastSelected.activate != null)
                    lastSelected.activate.SetActiveRecursively(false);

                label.text = name;
                if (modes[i].activate)
                    modes[i].activate.SetActiveRecursively(true);

                this.lastSelected = modes[i];
                PlayerPrefsWrapper.SetString(pref, modes[i].name);
                break;
            }
        }
    }
}
