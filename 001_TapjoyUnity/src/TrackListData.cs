using UnityEngine;

/// <summary>
/// The tracks a player can choose, kept as the Resources asset "TrackListData".
/// </summary>
public class TrackListData : ScriptableObject
{
	public TrackData[] tracks = new TrackData[0];

	public static TrackListData Instance
	{
		get { return Get(); }
	}

	public static TrackListData Get()
	{
		return Resources.Load<TrackListData>("TrackListData");
	}

	/// <summary>The track at this place of the list, null past its end.</summary>
	public static TrackData GetDataAt(int index)
	{
		TrackData[] tracks = Get().tracks;
		return index >= 0 && index < tracks.Length ? tracks[index] : null;
	}

	/// <summary>The track whose level has this name, null when none has.</summary>
	public static TrackData GetDataOf(string name)
	{
		foreach (TrackData track in Get().tracks)
			if (track.name == name)
				return track;
		return null;
	}

	/// <summary>The level name of a track picked at random among those an online room can hold.</summary>
	public static string GetRandom()
	{
		TrackData[] tracks = System.Array.FindAll(Get().tracks, t => t.maxPlayers > 1);
		return tracks[Random.Range(0, tracks.Length)].name;
	}
}
