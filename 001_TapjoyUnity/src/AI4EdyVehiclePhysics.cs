/*
 * Each physics step reads throttle, steering, brake and handbrake from ProRacingAI and writes them
 * to the sibling CarControl. Below 1 unit/s it picks the forward or reverse gear. Awake must run
 * first, to fetch CarControl and initialise the AI.
 */
using UnityEngine;
/// <summary>
/// Attach this script to a rigidbody object. It feeds the ProRacingAI input (throttle, steering, braking and handbraking) to the CarControl component.
/// </summary>
public class AI4EdyVehiclePhysics : CarExternalInput , AIControlledVehicle
{
    public ProRacingAI AI;
    protected Transform _transform;
    protected Rigidbody _rigidbody;
    public bool applyInput = true;
    protected ProRacingAI.InputParameters p;
    
    public ProRacingAI GetAI()
    {
    	return AI;
    }

    public void Awake()
    {
        m_CarControl = GetComponent<CarControl>();

		_transform = transform;
		_rigidbody = rigidbody;
		
		p = new ProRacingAI.InputParameters();
		AI.Init(_rigidbody);

    }
	
	public void OnDrawGizmosSelected()
	{
		AI.Draw();
	}

    void Update()
    {
       enabled = true;
    }

    void FixedUpdate()
    {
		 
         AI.GetInput(p);
         if (!applyInput)
             return;
         
	     // The gear is chosen only near standstill. When throttle and brake are both 0, 0 >
	     // -float.Epsilon holds, so forward (1) is chosen.
	     if (Mathf.Abs(_rigidbody.velocity.magnitude) < 1)
	     {
	         if (p.throttle > p.brake - float.Epsilon)
	         {
	             m_CarControl.gearInput = 1;
	         }
	         else
	         {
	             m_CarControl.gearInput = -1;
	         }
	     }
	     // In reverse the AI's brake value becomes motorInput and its throttle becomes brakeInput.
	     if (m_CarControl.gearInput < 0)
	     {
	         float a = p.throttle;
	         p.throttle = p.brake;
	         p.brake = a;
	     }
	
	     m_CarControl.steerInput = p.steering;
	     m_CarControl.motorInput = p.throttle;
	     m_CarControl.brakeInput = p.brake;
	     m_CarControl.handbrakeInput = p.handBreak;
	     
	     
    }
}
