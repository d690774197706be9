using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A football. Every ball of the level is listed in all; MyBall is the one this client plays
/// with (the first one it owns). The car that touched a ball last is remembered, so a goal goes
/// to its player; ClearHits forgets it once a goal is given.
/// </summary>
public class NetworkBall : Photon.MonoBehaviour
{
	public static List<NetworkBall> all = new List<NetworkBall>();
	public static NetworkBall MyBall;
	public static NetworkRigidbody lastBallHitted;

	void Awake()
	{
		all.Add(this);
	}

	void Start()
	{
		if (MyBall == null && (photonView == null || photonView.isMine))
			MyBall = this;
	}

	void OnDestroy()
	{
		all.Remove(this);
		if (MyBall == this)
			MyBall = null;
	}

	void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject == null)
			return;
		NetworkRigidbody car = collision.gameObject.GetComponentInParent<NetworkRigidbody>();
		if (car != null)
			lastBallHitted = car;
	}

	public static void ClearHits()
	{
		lastBallHitted = null;
	}
}
