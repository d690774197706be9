/*
 * Places a pair of portals ahead of the player's car and removes them. The Insert key, or a car
 * entering this trigger, spawns an entry portal up to 40 units ahead, on a wall or on the ground.
 * An exit portal follows about 70 units beyond it, facing the same way, and Delete destroys both.
 * The exit is linked by receiving the entry's transform. An active time-trial mode is told to look
 * at the portal on insert and back at the cone on delete.
 */
using UnityEngine;

public partial class PortalSpawner : MonoBehaviour
{
	private static PortalSpawner _instance;
	
	private GameObject _prefabPortalEnter;
	private GameObject _prefabPortalExit;
	
	private PortalEnter		portalEnterScript;
	private PortalExit		portalExitScript;
	
	public LayerMask	layerMask;
	public LayerMask	layerWall;
	public LayerMask	layerGround;

	
	
	public static PortalSpawner instance
	{
		get{
			if( _instance == null ){
			
				_instance = FindObjectOfType<PortalSpawner>();
				
			}
		
			return _instance;
		}
	
	}
	
	void Update()
	{
  		// Insert works only when no pair exists, and Delete only when both exist. After Destroy
  		// the fields compare equal to null in Unity, so Insert works again.
  		if( Input.GetKeyUp( KeyCode.Insert ) && portalEnterScript == null && portalExitScript == null )
		{
			InsertPortal();
		}
		
		if( Input.GetKeyUp( KeyCode.Delete ) && portalEnterScript != null && portalExitScript != null )
		{
			DeletePortal();
		}
	}
	
	
	GameObject prefabPortalEnter{
	
		get{
			return (GameObject)Resources.Load( "PortalEnter" );
		}
	
	}
	
	
	GameObject prefabPortalExit{
	
		get{
			return (GameObject)Resources.Load( "PortalExit" );
		}
	
	}
	
	
	public void InsertPortal()
	{
		if( portalEnterScript != null )
			return;
		
		// Rays start 2 units above the car's position and follow its forward direction.
		Vector3 heisenburgPosition		= new Vector3( RelayGUIInput.instance.CarObject.transform.position.x, RelayGUIInput.instance.CarObject.transform.position.y + 2.0f, RelayGUIInput.instance.CarObject.transform.position.z );
		Vector3 heisenburgForward		= RelayGUIInput.instance.CarObject.transform.forward;
		Quaternion		heisenburgRot	= RelayGUIInput.instance.CarObject.transform.rotation;
		
		float distance				= 40.0f;
		Vector3 validForwardVector	= new Vector3( 0.0f, 1.0f, 0.0f );
		Vector3 validNormal			= new Vector3( 0.0f, 0.0f, 0.0f );
		Vector3 point				= GetValidPointFrom( heisenburgPosition, heisenburgForward, distance, true, out validForwardVector, out validNormal );
		
		Vector3 up					= InitializeTimeTrialMode.instance.coneSpawnPoint.up;
		
		Debug.DrawRay( point, validForwardVector * 100, Color.blue, 10 );
		
		Vector3 projection			= Vector3.zero;
		
		GameObject go				= (GameObject)Instantiate( prefabPortalEnter, point, Quaternion.LookRotation( validForwardVector ) );
		
		// A wall normal with |y| above 0.1 is not treated as a vertical wall. For example, (0,
		// 0.5, 0.87) is cleared and the portal is placed as on ground.
		if( validNormal.y < -0.1f || validNormal.y > 0.1f )
			validNormal	= Vector3.zero;
		
		if( validNormal == Vector3.zero )
		{
			// This removes the forward's component along the ground up. Forward (0, 0.6, 0.8) with
			// up (0, 1, 0) gives (0, 0, 0.8), so the portal faces along the surface with its
			// normal as up.
			projection			= heisenburgForward - ( Vector3.Dot( heisenburgForward, validForwardVector ) * validForwardVector );
			
			go.transform.rotation		= Quaternion.LookRotation( projection, validForwardVector );
		} else
		{
			// On a wall the portal faces into it and moves 0.5 units out along the normal. A step
			// limit of 100 lets MoveTowards reach that target.
			go.transform.rotation 		= Quaternion.LookRotation( -validNormal );
			
			go.transform.position		= Vector3.MoveTowards( go.transform.position, go.transform.position + ( validNormal * 0.5f ), 100.0f );
		}
		
		go.transform.parent			= this.transform;
		
		portalEnterScript					= go.GetComponent<PortalEnter>();
		portalEnterScript.groundVector		= validForwardVector;
		portalEnterScript.wallVector		= validNormal;
		portalEnterScript.target			= RelayGUIInput.instance.CarObject.transform;
		
		distance					= 70.0f;
		validForwardVector			= new Vector3( 0.0f, 1.0f, 0.0f );
		validNormal					= new Vector3( 0.0f, 0.0f, 0.0f );
		// The exit search starts 3 units above the entry and follows its facing with walls off. It
		// lands on ground under the point 70 units on, or on that point itself.
		point						= GetValidPointFrom( Vector3.MoveTowards( go.transform.position, go.transform.position + ( Vector3.up * 3.0f ), 100.0f ), go.transform.forward, distance, false, out validForwardVector, out validNormal );
		
		up							= InitializeTimeTrialMode.instance.coneSpawnPoint.up;
		
		Debug.DrawRay( point, validForwardVector * 100, Color.blue, 10 );
		
		GameObject go2				= (GameObject)Instantiate( prefabPortalExit, point, Quaternion.LookRotation( validForwardVector ) );
		
		projection							= go.transform.forward - ( Vector3.Dot( go.transform.forward, validForwardVector ) * validForwardVector );
		go2.transform.rotation 				= Quaternion.LookRotation( projection, validForwardVector );
		
		go2.transform.position				= Vector3.MoveTowards( go2.transform.position, go2.transform.position + ( validForwardVector * 3.0f ), 100.0f );
		
		go2.transform.parent				= this.transform;
		
		portalExitScript					= go2.GetComponent<PortalExit>();
		portalExitScript.upVector			= validForwardVector;
		portalExitScript.target				= go.transform;
		
		// Both Setup calls run only after their vectors and targets are assigned.
		portalExitScript.Setup();
		
		portalEnterScript.Setup();
		
		if( InitializeTimeTrialMode.instance != null && InitializeTimeTrialMode.instance.enabled )
		{
			InitializeTimeTrialMode.instance.LookAtPortal();
		}
	}
	
	public void DeletePortal()
	{
		Destroy( portalEnterScript.gameObject );
		Destroy( portalExitScript.gameObject );
		
		if( InitializeTimeTrialMode.instance != null && InitializeTimeTrialMode.instance.enabled )
		{
			InitializeTimeTrialMode.instance.LookAtCone();
		}
	}
	
	Vector3 getRandomPointOnMap()
	{
		// Picks x and z within a square of coneSpawnRadius around the cone spawn point. When
		// ConeLocator exists it snaps the point to the mesh and raises it by 0.075.
		Transform	spawnPointTransform	= null;
		float radius					= 0.0f;
		
		spawnPointTransform				= InitializeTimeTrialMode.instance.coneSpawnPoint;
		radius							= InitializeTimeTrialMode.instance.coneSpawnRadius;
		
		Vector3 position				= ( spawnPointTransform != null ) ? spawnPointTransform.position : Vector3.zero;
		Vector3 normal					= ( spawnPointTransform != null ) ? spawnPointTransform.up : Vector3.zero;
		
		position.x += Random.Range( -radius, radius );
		position.z += Random.Range( -radius, radius );
		
		if( ConeLocator.instance != null )
		{
			bool isValid		= ConeLocator.instance.GetPointOnMesh( ref position, ref normal );
			
			position.y			+= 0.075f;
		}
		
		return position;
	}
	
	public void OnTriggerEnter( Collider collision )
	{
		// InsertPortal ignores this call while an entry portal exists.
		if( !collision.name.ToLower().Equals( "carcolider" ) )
			return;
		
		InsertPortal();
	}
	
	/// <summary>
	/// The point distance ahead of origin: where the way ahead meets a wall when walls are allowed
	/// (validNormal is the wall's normal), else the ground below that point (validForwardVector is
	/// the ground's up). With nothing hit it is the point ahead itself, on flat ground.
	/// </summary>
	Vector3 GetValidPointFrom( Vector3 origin, Vector3 forward, float distance, bool allowWall, out Vector3 validForwardVector, out Vector3 validNormal )
	{
		validForwardVector	= Vector3.up;
		validNormal			= Vector3.zero;
		RaycastHit hit;
		if( allowWall && Physics.Raycast( origin, forward, out hit, distance, layerWall ) )
		{
			validNormal		= hit.normal;
			return hit.point;
		}
		Vector3 point		= origin + forward.normalized * distance;
		if( Physics.Raycast( point, Vector3.down, out hit, 100.0f, layerGround ) )
		{
			validForwardVector	= hit.normal;
			return hit.point;
		}
		return point;
	}
}
