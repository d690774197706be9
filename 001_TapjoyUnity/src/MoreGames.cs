/*
 * Logs a message when asked to show more games and does nothing else.
 */
using UnityEngine;

public class MoreGames : MonoBehaviour {

    public void ShowMoreGames ()
    {
        Debug.Log("Show More Games..");
	}
}
