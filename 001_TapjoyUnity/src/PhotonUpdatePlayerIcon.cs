/*
 * Keeps one player's lobby entry up to date. Fix reads the PhotonPlayerInformation on the same
 * object and starts a coroutine that, once a second, refreshes the name, the host icon, the
 * waiting/ready/start labels, the background variant and the ping. Update eases the scale toward
 * targetScale on its own. The local player measures its own ping and broadcasts it through the
 * lobby's photonView, while other entries read a stored value back from the lobby. Fix needs the
 * information component already filled in, and each call starts one more loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PhotonUpdatePlayerIcon : MonoBehaviour
{
    public UITextureDynamic icon;
    public UITextureDynamic background;
    public UILabelDynamic nameLabel;
    public UILabel readyLabel;
    public UILabel startLabel;
    public UILabel waitingLabel;
    public UILabelDynamic pingLabel;
    public Vector3 targetScale;
    private void Start()
    {
        readyLabel.gameObject.SetActive(false);
        startLabel.gameObject.SetActive(false);
        waitingLabel.gameObject.SetActive(false);
    }
    public void Fix()
    {
        PhotonPlayerInformation info = gameObject.GetComponent<PhotonPlayerInformation>();
        StartCoroutine(_update(info));
    }
    private void Update()
    {
        // The scale vector moves at most 0.2 units per second toward targetScale, so changing one
        // axis by 1 takes five seconds.
        transform.localScale = Vector3.MoveTowards(transform.localScale, this.targetScale, Time.deltaTime * 0.2f);
    }
    private IEnumerator _update(PhotonPlayerInformation info)
    {
        NetworkLobby lobby = NetworkLobby.Instance;
        while (true)
        {
            nameLabel.TextKey = info.name;
            // Each pass starts from the waiting state, and the ready branch below then swaps in
            // the start or ready label.
            readyLabel.gameObject.SetActive(false);
            startLabel.gameObject.SetActive(false);
            waitingLabel.gameObject.SetActive(true);
            if (info.player == PhotonNetwork.player)
            {
                nameLabel.color = Color.red;
            }
            if (info.isServer)
            {
                icon.enabled = true;
            }
            else
            {
                icon.enabled = false;
            }
            if (info.readyToStart)
            {
                // The "_d" suffix picks the ready variant of the background texture. The EndsWith
                // check stops it being appended again on every pass, and the else-if branch
                // removes those two characters once the player is no longer ready. A null File
                // becomes "_d", because concatenation treats null as empty.
                if (background.File == null || !background.File.EndsWith("_d"))
                {
                    background.File += "_d";
                }
                if (info.player.isMasterClient)
                {
                    waitingLabel.gameObject.SetActive(false);
                    readyLabel.gameObject.SetActive(false);
                    startLabel.gameObject.SetActive(true);
                }
                else
                {
                    waitingLabel.gameObject.SetActive(false);
                    startLabel.gameObject.SetActive(false);
                    readyLabel.gameObject.SetActive(true);
                }
            }
            else if (background.File != null && background.File.EndsWith("_d"))
            {
                background.File = background.File.Substring(0, background.File.Length - 2);
            }
            // While disconnected, it waits an extra 0.2 s before the ping step, on top of the 1 s
            // wait at the end of the loop.
            if (!PhotonNetwork.connected)
            {
                yield return new WaitForSeconds(0.2f);
            }
            int ping = 0;
            if (info.player == PhotonNetwork.player)
            {
                ping = PhotonNetwork.GetPing();
                // The broadcast happens only when the lobby view's prefix is 0 and a room exists.
                // It goes to all clients with the player, the name and the ping.
                if (lobby.photonView.prefix == 0 && PhotonNetwork.room != null)
                {
                    lobby.photonView.RPC("setPlayerPing", PhotonTargets.All, new object[]
                    {
                        info.player,
                        info.player.name,
                        ping
                    });
                }
            }
            else
            {
                // Other players' ping comes from the lobby, looked up by player and name.
                ping = lobby.GetPlayerPing(info.player, info.name);
            }
            pingLabel.TextKey = ping.ToString();
            yield return new WaitForSeconds(1f);
        }
    }
}
