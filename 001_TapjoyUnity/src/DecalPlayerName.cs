/*
 * Sets the sibling DecalLabelDynamic's text at start, first to "Player" and then from whichever
 * mode initializers are found enabled in the scene. In multiplayer time trial mode the name of the
 * parent PhotonView is used. In free or time trial mode the stored playerName is used, but only
 * when this object's main parent is that mode's player car. Each later check overrides the text
 * set by an earlier one.
 */
using System;
using UnityEngine;

/// <summary>
/// connects the decal name shown on the car with the car player name during the race mode
/// </summary>
[RequireComponent(typeof(DecalLabelDynamic))] 
public class DecalPlayerName : MonoBehaviour 
{

	void Start () 
    {
        DecalLabelDynamic l = GetComponent<DecalLabelDynamic>();
        if(l != null)
        {
            l.Text = "Player";
            //find the player name for the current car
            GameObject go = utiles.getMainParent(gameObject);

            InitializeMultiplayerTimeTrialMode init_mlt = FindObjectOfType(typeof(InitializeMultiplayerTimeTrialMode)) as InitializeMultiplayerTimeTrialMode;
            if(init_mlt != null && init_mlt.enabled)
            {
                PhotonView pv = GetComponentInParent<PhotonView>();
                if(pv != null)
                {
                    l.Text = pv.name;
                }
            }

            InitializeFreeMode init_fm = FindObjectOfType(typeof(InitializeFreeMode)) as InitializeFreeMode;
            if(init_fm != null && init_fm.enabled)
            {
                // Only the local player's car gets the stored name; other cars keep the previous
                // text.
                if(init_fm.playerCar == go)
                {
                    l.Text = PlayerPrefsWrapper.GetString("playerName", String.Empty);
                }
            }

            InitializeTimeTrialMode init_tt = FindObjectOfType(typeof(InitializeTimeTrialMode)) as InitializeTimeTrialMode;
            if(init_tt != null && init_tt.enabled)
            {
                if(init_tt.playerCar == go)
                {
                    l.Text = PlayerPrefsWrapper.GetString("playerName", String.Empty);
                }
            }
        }

	}	
}
