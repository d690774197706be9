/*
 * Lap-count picker. OnEnable restores the stored count into the child label, and clicks by the
 * master client cycle through lapes. forward gets function once the client is connected and again
 * after each click. Start logs an error and disables the component, but OnEnable has already run
 * by then.
 */
using System.Collections;
using UnityEngine;
using UnityEngine;

public class multiplayer_changeLap : MonoBehaviour
{
    public int[] lapes;
    UILabel label;
    public string pref;
    public GameObject forward;
    public string function;

    void Start()
    {
        Debug.LogError("prepare to delete. should i keep this ");
        enabled = false;
        return;
    }

    void OnEnable()
    {
        if (label == null)
            label = GetComponentInChildren<UILabel>();
        if (lapes.Length > 0)
        {
            var found = false;
            // If the stored count, or the default of 1 when nothing is stored, is not in lapes,
            // the first entry is shown and written back.
            var current = PlayerPrefsWrapper.GetInt(pref, 1);
            var c = current;
            foreach (var count in lapes)
            {
                if (count == c)
                {
                    found = true;
                    break;
                }
            }
            if (found)
            {
                label.text = current.ToString();
            }
            else
            {
                label.text = (lapes[0]).ToString();
                PlayerPrefsWrapper.SetInt(pref, lapes[0]);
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
        // Waits for the connection, checked every 0.1 s, and then only the master client sends
        // function to forward.
        if (forward && PhotonNetwork.isMasterClient)
            forward.SendMessage(function);
    }

    void OnClick()
    {
        if (!PhotonNetwork.isMasterClient)
            return;

        for (int i = 0; i < lapes.Length; ++i)
        {
            // Entries are matched by their string form; with lapes {1, 3, 5} and "5" shown, the
            // next is 1.
            if (lapes[i].ToString() == label.text)
            {
                var next = i + 1;
                if (next >= lapes.Length)
                    next = 0;

                label.text = (lapes[next]).ToString();
                PlayerPrefsWrapper.SetInt(pref, lapes[next]);
                break;
            }
        }
        if (forward)
            forward.SendMessage(function);
    }
}
