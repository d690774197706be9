using System.Collections.Generic;

/// <summary>
/// What happened to one car in an online match: each cone collected in a room of several players,
/// by this car or by another.
/// </summary>
public class DriftOnlineMatch
{
	public List<DriftOnlineConeCollect> PlayConeCollected = new List<DriftOnlineConeCollect>();
}
