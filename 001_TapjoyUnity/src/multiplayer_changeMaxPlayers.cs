/*
 * Max-player picker that works like the lap picker. OnEnable restores the stored count, or 4 by
 * default, into the child label, and the master client's clicks cycle through players. forward
 * gets function once the client is connected and again after each click. Start logs an error and
 * disables the component after OnEnable has run.
 */
using System.Collections;
using UnityEngine;
using UnityEngine;

public class multiplayer_changeMaxPlayers : MonoBehaviour
{
    public int[] players;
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
        if (players.Length > 0)
        {
            var found = false;
            var current = PlayerPrefsWrapper.GetInt(pref, 4);
            var c = current;
            foreach (var count in players)
            {
                if (count == c)
                {
                    found = true;
                    break;
                }
            }
            // With players {2, 4, 8}, a stored 6 is not found, so the label shows 2 and 2 is
            // stored.
            if (found)
            {
                label.text = current.ToString();
            }
            else
            {
                label.text = players[0].ToString();
                PlayerPrefsWrapper.SetInt(pref, players[0]);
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

        for (int i = 0; i < players.Length; ++i)
        {
            // If the label text matches no entry, the count stays the same, though forward is
            // still told.
            if (players[i].ToString() == label.text)
            {
                var next = i + 1;
                if (next >= players.Length)
                    next = 0;

                label.text = players[next].ToString();
                PlayerPrefsWrapper.SetInt(pref, players[next]);
                break;
            }
        }

        if (forward)
            forward.SendMessage(function);
    }
}
