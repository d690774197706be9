/*
 * Moves a car to the next spawn point in turn and halves its rigidbody velocity. The static
 * instance looks up the scene's component on first use. In multiplayer only the locally owned car
 * is moved.
 */
using UnityEngine;

public class PortalManager : MonoBehaviour
{
	private static PortalManager _instance;
	
	public Transform[]	spawnPoints;
	
	int _lastSpawnPoint		= -1;
	
	
	
	public static PortalManager instance
	{
		get{
			if( _instance == null ){
			
				_instance = FindObjectOfType<PortalManager>();
				
			}
		
			return _instance;
		}
	
	}
	
	
	
	int lastSpawnPoint{
	
		get{
			// Each read advances the index and wraps, so with three points successive reads give
			// 0, 1, 2, 0, 1 and the first read gives 0.
			if( _lastSpawnPoint < ( spawnPoints.Length - 1 ) ){
				
				_lastSpawnPoint++;
				
			} else
				_lastSpawnPoint = 0;
				
			return _lastSpawnPoint;
			
		}	
	
	}	
	
	
	public void TeleportCar( CarControl car )
	{
		if( car == null )
			return;
		
		NetworkRigidbody nr			= car.gameObject.GetComponent<NetworkRigidbody>();
		
		if( nr == null )
			return;
		
		if( NetworkLobby.IsMultiplayer() )
		{
			if( nr.IsMine )
			{
				Transform spawnPoint		= spawnPoints[ lastSpawnPoint ];
				car.transform.position		= spawnPoint.position;
				car.transform.rotation		= spawnPoint.rotation;
				
				nr.rigidbody.velocity 		/= 2;
			}
		} else
		{
			Transform spawnPoint		= spawnPoints[ lastSpawnPoint ];
			car.transform.position		= spawnPoint.position;
			car.transform.rotation		= spawnPoint.rotation;
				
			nr.rigidbody.velocity 		/= 2;
		}
	}
}
