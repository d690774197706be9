/*
 * Shows a linked portal's camera view on this portal's mesh, and sends a car that enters this
 * trigger to the linked portal's next spawn point. Awake gives each portal's camera its own
 * 256x256 render texture. Setup, run in Start, reads the destination's texture, so the
 * destination's Awake must have run before this Start. The portal is also pointed toward the
 * parent of the main camera.
 */
using UnityEngine;

public class PortalMirror : MonoBehaviour
{
	public PortalMirror		_destinationPortal;
	public MeshRenderer		meshRenderer;
	public Transform[]		spawnPoints;
	
	private LookAtTheTarget	lookTarget;
	
	int _lastSpawnPoint		= -1;
	
	public PortalMirror destinationPortal
	{
		get{
			return _destinationPortal;
		}
		
		set{
			_destinationPortal = value;
		}
	}
	
	int lastSpawnPoint{
	
		get{
			// Round-robin over spawnPoints: the index wraps to 0 after the last one, and the first
			// read gives 0.
			if( _lastSpawnPoint < ( spawnPoints.Length - 1 ) ){
				
				_lastSpawnPoint++;
				
			} else
				_lastSpawnPoint = 0;
				
			return _lastSpawnPoint;
			
		}	
	
	}
	
	void Awake()
	{
		camera.targetTexture	= new RenderTexture( 256, 256, 16, RenderTextureFormat.ARGB32 );
		camera.targetTexture.Create();
	}
	
	void Start()
	{
		Setup();
		
		LookAtMainCamera();	
	}
	
	void Setup()
	{
		Material[] materials			= new Material[]{ new Material( Shader.Find( "Mobile/Unlit (Supports Lightmap)" ) ) };
		materials[ 0 ].mainTexture 		= destinationPortal.camera.targetTexture;
		meshRenderer.materials 			= materials;
	}
	
	void LookAtMainCamera()
	{
		if( lookTarget == null ) lookTarget	= GetComponent<LookAtTheTarget>();
		
		lookTarget.enabled 					= false;
		lookTarget.target					= RelayGUIInput.instance.mainCamera.transform.parent;
		lookTarget.enabled 					= true;
	}
	
	public void OnTriggerEnter( Collider collision )
	{
		// Only a collider named carcolider, in any letter case, counts; the car is then found
		// among that collider's parents.
		if( !collision.name.ToLower().Equals( "carcolider" ) )
			return;
		
		if( destinationPortal != null )
		{
			// The destination does the teleport, so the car lands on the destination's spawn
			// points, not this portal's.
			destinationPortal.Teleport( utiles.GetComponetInParent<CarControl>( collision.transform ) );
		}
	}
	
	public void Teleport( CarControl car )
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
				Transform spawnPoint			= spawnPoints[ this.lastSpawnPoint ];
				car.transform.position			= spawnPoint.position;
				car.transform.rotation			= spawnPoint.rotation;
				
				nr.rigidbody.velocity 			/= 2;
			}
		} else
		{
			Transform spawnPoint			= spawnPoints[ this.lastSpawnPoint ];
			car.transform.position			= spawnPoint.position;
			car.transform.rotation			= spawnPoint.rotation;
				
			nr.rigidbody.velocity 			/= 2;
		}
	}
}
