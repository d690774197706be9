/*
 * Handles a press on a race's exit button. It marks the time-trial handler as exiting properly,
 * sends RegisterStats, closes the session, and either stops an Everyplay recording or shows an
 * exit ad. In multiplayer outside football, it first reports the player's rank to
 * GameData.EndGame. The multiplayer exit is a Photon disconnect, while solo loads
 * NetworkChecker.sceneToLoad through the loading screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoToFirstScene : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{

	
	}

    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            if (InitializeMultiplayerTimeTrialMode.instance != null)
                InitializeMultiplayerTimeTrialMode.instance.exitProperly = true;
            if (NetworkLobby.IsMultiplayer() && FootballGameController.Instance == null)
            {
                List<PhotonPlayer> l=  NetworkLobby.Instance.GetRanking();
                // Rank counts from the end of the ranking list. With 4 players, index 3 gives rank
                // 1 and index 0 gives rank 4; if the player is absent, IndexOf returns -1 and rank
                // is Count + 1.
                int rank=l.Count - l.IndexOf(PhotonNetwork.player);
                float totalTime = 0;
                if (InitializeMultiplayerTimeTrialMode.instance != null)
                    totalTime = InitializeMultiplayerTimeTrialMode.instance.totalTime;
                            GameData.EndGame(3, rank, l.Count, totalTime);
            }
			// DontRequireReceiver means no error is logged if MAIN has no RegisterStats handler.
			UnityEngine.GameObject.Find("MAIN").SendMessage("RegisterStats", SendMessageOptions.DontRequireReceiver);
			
            GameData.SessionClosedByUser();

            if (NetworkLobby.IsMultiplayer())
            {

                if (EveryplayManager.EnableEveryplay && EveryplayManager.EnableInMultiplayer && Everyplay.IsRecording())
                {
                    EveryplayManager.StopRecord();
                }
                else
                {
                    AdManager.ShowGameExitAd();
                }
                //destroy race
                InitializeMultiplayerTimeTrialMode multihandler = FindObjectOfType(typeof(InitializeMultiplayerTimeTrialMode)) as InitializeMultiplayerTimeTrialMode;
                // The room is recorded in IgnoreRooms only when leaving a race that is not yet
                // over.
                if (multihandler != null && !multihandler.isGameOver && PhotonNetwork.room != null)
                {
                    NetworkLobby.Instance.IgnoreRooms.Add(PhotonNetwork.room.name);
                }
                if (NetworkLobby.EnableMultiplayerFixV0)
                    PhotonNetwork.RemoveRPCs(PhotonNetwork.player);
                // Disconnecting only starts here; once disconnected, the lobby loads the garage.
                PhotonNetwork.Disconnect();

            }
            else
            {
                if (EveryplayManager.EnableEveryplay && EveryplayManager.EnableInSolo && Everyplay.IsRecording())
                {
                    EveryplayManager.StopRecord();
                }
                else
                {
                    AdManager.ShowGameExitAd();
                }
                string sceneToLoad = NetworkChecker.sceneToLoad;
                ProgressLoadingLevel.loadLevel(sceneToLoad);

            }
        }
    }
}
