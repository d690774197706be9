using UnityEngine;

/// <summary>
/// The player's number plate (area, code and number), as saved from the garage; the default is the
/// plate the AI cars get.
/// </summary>
public class NumberPlateSetter : MonoBehaviour
{
	public static string player_Area_plate { get { return PlayerPrefsWrapper.GetString("player_Area_plate", "Abu Dhabi"); } }
	public static string player_code_plate { get { return PlayerPrefsWrapper.GetString("player_code_plate", "F"); } }
	public static string player_number_plate { get { return PlayerPrefsWrapper.GetString("player_number_plate", "21997"); } }
}
