/*
 * On start, reports the application start to GameData, then calls Upload with null arguments.
 */
using LitJson;

using UnityEngine;

public class ValidateScores : MonoBehaviour 
{

	void	Start () 
	{
		GameData.ApplicationStarted();
		GameData.Upload(null, null);
	}
}
