/*
 * Drives the per-frame visuals of a car from the wheels of its CarControl: wheel spin, skid
 * values, suspension stress, skidmarks, tyre smoke, wheel and suspension placement, and steering
 * wheel rotation. Start must run first, because it caches CarControl, the scene's Skidmarks with
 * its smoke emitter, and four WheelVisualData records (index 0 FL, 1 FR, 2 RL, 3 RR) that carry
 * per-wheel state between frames. Update runs DoWheelVisuals for every wheel, publishes readouts,
 * processes impacts and drags, and then positions the wheels with DoWheelPosition.
 * OnCollisionEnter feeds private impact sums, which ProcessImpacts publishes as averages at a
 * throttled interval. While the static tyreBurstable is set, skidding lowers tyre health, and
 * checkTyresState reacts when health drops below zero.
 */
using UnityEngine;
using System;

[Serializable]
public class CarVisuals : MonoBehaviour
{
	/// <summary>
	/// Passed as doSkid for the front wheels only, while the rear wheels always get true; doSkid
	/// gates smoke emission but not skidmarks.
	/// </summary>
	public bool frontSmokeFlag = true;
	public bool onGrass;

	/// <summary>
	/// The pivots are the transforms that DoWheelPosition moves and steers, and the local frame
	/// used for ground speed; Start also measures each pivot's sideways distance from its wheel
	/// collider.
	/// </summary>
	public Transform PivotFL;
	public Transform PivotFR;
	public Transform PivotRL;
	public Transform PivotRR;
	
	/// <summary>
	/// The meshes are only spun about their local X axis by DoWheelVisuals; placement and steering
	/// come through the pivots.
	/// </summary>
	public Transform MeshFL;
	public Transform MeshFR;
	public Transform MeshRL;
	public Transform MeshRR;
	
	/// <summary>
	/// Optional; each one's local Y follows its pivot's local Y plus suspensionoffset.
	/// </summary>
	public Transform SuspFR;
	public Transform SuspFL;
	public Transform SuspRR;
	public Transform SuspRL;
	
	public Transform SteeringWheel;
	/// <summary>
	/// These are moved to layer 2 (Ignore Raycast) around the wheel raycasts in Update so the rays
	/// skip them, and set to layer 0 afterwards.
	/// </summary>
	public Collider[] ignoredColliders;
	public float suspensionoffset = 0.2f;
	
	/// <summary>
	/// Skid strength is InverseLerp(begin, begin + range, |slip|); with 1.5 and 1.0, a slip of 2.0
	/// gives 0.5, up to 1.5 gives 0, and 2.5 or more gives 1.
	/// </summary>
	public float forwardSkidmarksBegin = 1.5f;
	public float forwardSkidmarksRange = 1.0f;
	public float sidewaysSkidmarksBegin = 1.5f;
	public float sidewaysSkidmarksRange = 1.0f;
	public float skidmarksWidth = 0.275f;
	public float skidmarksOffset = 0.0f;
	public Boolean alwaysDrawSkidmarks;
	
	/// <summary>
	/// The three time values are seconds on each wheel's smoke timer (skidSmokeIntensity); the
	/// timer is capped at smokeMaxTime, and smoke is scaled by InverseLerp(smokeStartTime,
	/// smokePeakTime, timer), so 5 s gives 0.5 with the defaults.
	/// </summary>
	public float forwardSmokeBegin = 5.0f;
	public float forwardSmokeRange = 3.0f;
	public float sidewaysSmokeBegin = 4.0f;
	public float sidewaysSmokeRange = 3.0f;
	public float smokeStartTime = 2.0f;
	public float smokePeakTime = 8.0f;
	public float smokeMaxTime = 10.0f;
	
	/// <summary>
	/// Lowers the placed wheel by this much, so a grounded wheel sits at radius minus 0.02 above
	/// the hit point.
	/// </summary>
	public float wheelGroundedBias = 0.02f;
	/// <summary>
	/// Steering wheel degrees at full steerMax.
	/// </summary>
	public int steeringWheelMax = 520;
	
	/// <summary>
	/// The contact velocity along the normal classifies each contact: below -0.6 it is an impact,
	/// from -0.6 up to 0.6 it is a drag, and 0.6 or more is ignored.
	/// </summary>
	public float impactThreeshold = 0.6f;
	/// <summary>
	/// Minimum seconds between published impacts, jittered by ±impactInterval*impactIntervalRandom
	/// (±0.08 s with the defaults).
	/// </summary>
	public float impactInterval = 0.2f;
	public float impactIntervalRandom = 0.4f;
	public float impactMinSpeed = 2.0f;
	/// <summary>
	/// When true, DoWheelPosition uses WheelCollider.GetGroundHit instead of a physics raycast.
	/// </summary>
	public bool disableRaycast = false;
	/// <summary>
	/// Forces DoWheelVisuals into its airborne branch, so no skidmarks or smoke are made and spin
	/// comes from rpm.
	/// </summary>
	public bool disableWheelVisuals = false;
	
	// Read-Only
	[HideInInspector]
	public float spinRateFL;
	[HideInInspector]
	public float spinRateFR;
	[HideInInspector]
	public float spinRateRL;
	[HideInInspector]
	public float spinRateRR;
	[HideInInspector]
	public float skidValueFL;
	[HideInInspector]
	public float skidValueFR;
	[HideInInspector]
	public float skidValueRL;
	[HideInInspector]
	public float skidValueRR;
	[HideInInspector]
	public float suspensionStressFL;
	[HideInInspector]
	public float suspensionStressFR;
	[HideInInspector]
	public float suspensionStressRL;
	[HideInInspector]
	public float suspensionStressRR;
	
	/// <summary>
	/// Non-zero only in the frame in which ProcessImpacts publishes; it is zeroed on every other
	/// frame.
	/// </summary>
	[HideInInspector]
	public Vector3 localImpactPosition = Vector3.zero; // Average of all impacts since last update
	[HideInInspector]
	public Vector3 localImpactVelocity = Vector3.zero; // Sum of all impact velocities since last update
	[HideInInspector]
	public bool localImpactSoftSurface; // Has 'more than half' of the last impact points against a soft surface?
	
	[HideInInspector]
	public Vector3 localDragPosition = Vector3.zero; // Continuous while dragging
	[HideInInspector]
	public Vector3 localDragVelocity = Vector3.zero; // Continuous while dragging
	[HideInInspector]
	public bool localDragSoftSurface; // Is the continuous dragging activated for a non-solid surface?
	
	/// <summary>
	/// Snapshots of the smoothed drag values taken when an impact is published; the velocity is
	/// zeroed on all other frames.
	/// </summary>
	[HideInInspector]
	public Vector3 localDragPositionDiscrete = Vector3.zero; // Allows to poll for velocity and location of drag once per impact
	[HideInInspector]
	public Vector3 localDragVelocityDiscrete = Vector3.zero; // Allows to poll for velocity and location of drag once per impact
	
	private CarControl m_Car; // Stores the car component that this script requires
	private Skidmarks m_skidmarks;
	private ParticleEmitter m_skidSmoke;
	/// <summary>
	/// Per-wheel state in FL, FR, RL, RR order; each index matches wheelId, wheelSparks and
	/// wheelExploded.
	/// </summary>
	private WheelVisualData[] m_wheelData;
	
	/// <summary>
	/// Holds the last non-zero total, then fades toward zero when no wheel reports a skid.
	/// </summary>
	public float skidSumValue = 0; // Stores the final result for all wheels, by summing up their result each update
	
	public GameObject puncheredTyre;
	/// <summary>
	/// Static, so one flag governs health loss for every CarVisuals instance.
	/// </summary>
	[NonSerialized]
	public static bool tyreBurstable;
	/// <summary>
	/// Update stops calling checkTyresState once explodedTyres reaches this count.
	/// </summary>
	public int maxExplodableTyres = 4;
	
	public bool tyresExplodableGUI = true;
	public int explodedTyres = 0; // How many got punched, by this car.
	[HideInInspector]
	public float[] wheelSparks = new float[4];
	[HideInInspector]
	public bool[] wheelExploded = new bool[4];
	
	/// <summary>
	/// Replaced in Start by the first colour of the smoke emitter's ParticleAnimator when a
	/// Skidmarks object exists.
	/// </summary>
	public Color smokeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public float smokeFactor = 1;
	
	/// <summary>
	/// Accumulated by ProcessContacts, one sample per collision with impacts, and drained by
	/// ProcessImpacts.
	/// </summary>
	private int m_sumImpactCount;
	private int m_sumImpactCountSoft;
	private Vector3 m_sumImpactPosition = Vector3.zero;
	private Vector3 m_sumImpactVelocity = Vector3.zero;
	/// <summary>
	/// The jitter can place this before or after the actual publish time, which shifts the next
	/// publish.
	/// </summary>
	private float m_lastImpactTime;
	
	public bool smokeButtonDisabled = false;
	
    public virtual Skidmarks getSkidMark() { // Just in case anything needed it
		return m_skidmarks;
	}
	
	/// <summary>
	/// Expects the pivots and CarControl wheels to be assigned; the smoke setup needs a
	/// ParticleEmitter under Skidmarks with a ParticleAnimator beside it.
	/// </summary>
	public virtual void Start ()
	{
		// Use GetComponent to store the CarControl script attached to the same game object for future use in the update function.
		// Although not a requirement it is considered good practice to keep GetComponent calls out of the update function
		m_Car = GetComponent(typeof(CarControl)) as CarControl;
		m_skidmarks = FindObjectOfType(typeof(Skidmarks)) as Skidmarks;
		if (m_skidmarks)
		{
			m_skidSmoke = m_skidmarks.GetComponentInChildren(typeof(ParticleEmitter)) as ParticleEmitter;
			smokeColor = (m_skidSmoke.GetComponent(typeof(ParticleAnimator)) as ParticleAnimator).colorAnimation[0];
		}
		
		m_wheelData = new WheelVisualData[4];
		for (int i=0; i<4; i++)
			m_wheelData[i] = new WheelVisualData();
		
		// colliderOffset is the local-X distance from the wheel collider to the pivot;
		// DoWheelPosition re-applies it sideways so the mesh keeps that lateral placement.
		m_wheelData[0].colliderOffset = transform.InverseTransformDirection(PivotFL.position-m_Car.WheelFL.transform.position).x;
		m_wheelData[1].colliderOffset = transform.InverseTransformDirection(PivotFR.position-m_Car.WheelFR.transform.position).x;
		m_wheelData[2].colliderOffset = transform.InverseTransformDirection(PivotRL.position-m_Car.WheelRL.transform.position).x;
		m_wheelData[3].colliderOffset = transform.InverseTransformDirection(PivotRR.position-m_Car.WheelRR.transform.position).x;
		
		// Left wheels subtract and right wheels add, so a positive skidmarksOffset pushes marks
		// and smoke outward on both sides, for example 0.05 further to -X on the left and +X on
		// the right.
		m_wheelData[0].skidmarkOffset = m_wheelData[0].colliderOffset - skidmarksOffset;
		m_wheelData[1].skidmarkOffset = m_wheelData[1].colliderOffset + skidmarksOffset;
		m_wheelData[2].skidmarkOffset = m_wheelData[2].colliderOffset - skidmarksOffset;
		m_wheelData[3].skidmarkOffset = m_wheelData[3].colliderOffset + skidmarksOffset;
	}
	
	/// <summary>
	/// If CarControl is disabled, nothing is updated, including impacts and wheel placement.
	/// </summary>
	public virtual void Update ()
	{
		// Make sure the behaviour of this visuals script is aligned with the control script
		if (!m_Car.enabled) return;
		
		// Wheel visuals and skid values come first, then readouts and impacts, and wheel placement
		// comes last.
		float totalValue = 0;
		
		// Calculate the position of all wheels
		// If a skidding on any of two wheels is detected, start a skidmark.
		// If any of the wheels ends up in the air, end the skidmark.
		
		totalValue += DoWheelVisuals(m_Car.WheelFL, MeshFL, PivotFL, m_wheelData[0], 0, frontSmokeFlag);
		totalValue += DoWheelVisuals(m_Car.WheelFR, MeshFR, PivotFR, m_wheelData[1], 1, frontSmokeFlag);
		totalValue += DoWheelVisuals(m_Car.WheelRL, MeshRL, PivotRL, m_wheelData[2], 2, true);
		totalValue += DoWheelVisuals(m_Car.WheelRR, MeshRR, PivotRR, m_wheelData[3], 3, true);
		
		// Lerp with t = deltaTime*5 keeps about 92% per frame at 60 fps, and values below 0.01
		// snap to 0.
		if(totalValue > 0)
			skidSumValue = totalValue;
		else
			skidSumValue = Mathf.Lerp(skidSumValue, 0, Time.deltaTime*5); // quick fade
		
		if(skidSumValue < 0.01f)
			skidSumValue = 0;

		// Read-only for Editor Script
		spinRateFL = m_wheelData[0].angularVelocity;
		spinRateFR = m_wheelData[1].angularVelocity;
		spinRateRL = m_wheelData[2].angularVelocity;
		spinRateRR = m_wheelData[3].angularVelocity;
		
		skidValueFL = m_wheelData[0].skidValue;
		skidValueFR = m_wheelData[1].skidValue;
		skidValueRL = m_wheelData[2].skidValue;
		skidValueRR = m_wheelData[3].skidValue;
		
		suspensionStressFL = m_wheelData[0].suspensionStress;
		suspensionStressFR = m_wheelData[1].suspensionStress;
		suspensionStressRL = m_wheelData[2].suspensionStress;
		suspensionStressRR = m_wheelData[3].suspensionStress;
		
		ProcessImpacts();
		// Zero input makes drag velocity decay every frame; fresh drag values arrive only through
		// ProcessContacts.
		ProcessDrags(Vector3.zero, Vector3.zero, false);
		
		float LibigSteerAngle = m_Car.getSteerL();
		float RibigSteerAngle = m_Car.getSteerR();
		
		// Must be paired with the reset below, or these colliders stay invisible to every raycast.
		foreach (Collider col in ignoredColliders)
			col.gameObject.layer = 2;
		
    	DoWheelPosition(m_Car.WheelFL, PivotFL, SuspFL, LibigSteerAngle, m_wheelData[0]);
    	DoWheelPosition(m_Car.WheelFR, PivotFR, SuspFR, RibigSteerAngle, m_wheelData[1]);
    	DoWheelPosition(m_Car.WheelRL, PivotRL, SuspRL, 0, m_wheelData[2]);
    	DoWheelPosition(m_Car.WheelRR, PivotRR, SuspRR, 0, m_wheelData[3]);
    	
    	foreach (Collider col in ignoredColliders)
			col.gameObject.layer = 0;
		
		if(SteeringWheel)
		{
			// Apply rotation to the steering wheel mesh
			float localSteer = (m_Car.steerInput < 0) ? LibigSteerAngle : RibigSteerAngle; // Can't simply negate because they are obviously different values
			// Maps steer angle to wheel rotation; for example steerMax 30 and angle 15 give
			// -520*15/30 = -260 degrees.
			float wheelSteer = -steeringWheelMax * localSteer / m_Car.steerMax;
			Vector3 localAngles = SteeringWheel.localEulerAngles;
			localAngles.z = wheelSteer;
			SteeringWheel.localEulerAngles = localAngles;
		}
		// Runs every frame until maxExplodableTyres tyres have burst.
		if(explodedTyres<maxExplodableTyres)
			checkTyresState();
	}

	private static bool IsHardSurface (Collider col)
	{	
		return true;
	}
		
	/// <summary>
	/// Returns the wheel's skid value before suspension scaling, and 0 when the wheel is airborne,
	/// has no collider, or its skid pass is throttled this frame.
	/// </summary>
	public virtual float DoWheelVisuals(CarWheel Wheel, Transform Graphic, Transform Pivot, WheelVisualData wheelData, int wheelId, bool doSkid)
	{
		WheelCollider WheelCollider = null;
		WheelHit hit = new WheelHit();
		float skidValue = 0;

		// When SkidManager has an instance, its road or grass skidmarks replace the cached scene
		// Skidmarks.
		SkidManager sm = SkidManager.instance;
		
		WheelCollider = Wheel.getWheelCollider();
		
		if(WheelCollider != null && !disableWheelVisuals && WheelCollider.GetGroundHit(out hit))
		{
			// Frame-to-frame change of the suspension force; 4000 followed by 4500 gives a stress
			// of 500.
			wheelData.suspensionStress = hit.force - wheelData.lastSuspensionForce;
			wheelData.lastSuspensionForce = hit.force;
			
			wheelData.wheelVelocity = rigidbody.GetPointVelocity(hit.point);
			// Ground speed in the pivot's frame with vertical removed, so z is the forward rolling
			// speed.
			wheelData.groundSpeed = Pivot.transform.InverseTransformDirection(wheelData.wheelVelocity);
			wheelData.groundSpeed.y = 0;
			float forwardPeakSlip = Wheel.getForwardPeakSlip();
			float forwardMaxSlip = Wheel.getForwardMaxSlip();
			float motorDirection = Wheel.motorInput;
			float brakeForce = Wheel.brakeInput;
			
			
			float z2;
			float w;
			// s9 is true for forward or zero motor input; s8 is throttle minus brake, and a
			// negative value means braking dominates.
			bool s9 = !((motorDirection<0));
			float s8 = Mathf.Abs(motorDirection) - Mathf.Max(brakeForce, 0);
			if(!(s8<0)) // If acceleration is positive
			{
				// Throttle beyond the peak slip spins the wheel faster than the ground: s8 1.0,
				// peak 0.4 and ground speed 10 give w 10.6, negated in reverse.
				z2 = s8 - forwardPeakSlip;
				if(!(z2<=0))
				{
					w = Mathf.Abs(wheelData.groundSpeed.z) + z2;
					if(!s9) w = -w;
				}
				else w = wheelData.groundSpeed.z;
			}
			else
			{
				// Brakes working
				z2 = Mathf.InverseLerp(forwardMaxSlip,forwardPeakSlip,-s8);
				// z2 is 1 while the brake excess -s8 is at or below the peak slip, falling to 0 at
				// the max slip; with peak 0.5, max 1.5 and -s8 1.0 the wheel turns at half ground
				// speed.
				w = wheelData.groundSpeed.z*z2;
			}
			
			// In serviceMode the collider's real rpm gives the surface speed instead of the
			// estimate.
			if(m_Car.serviceMode)
				w = RpmToMs(WheelCollider.rpm,WheelCollider.radius*Wheel.transform.lossyScale.y);
				
			// Converts surface speed to rad/s; 10 m/s on a 0.35 m radius gives about 28.6 rad/s.
			wheelData.angularVelocity=w/(WheelCollider.radius*Wheel.transform.lossyScale.y);
			
			// While a skid strip is active, marks and smoke update only after a fixed time step
			// has built up; otherwise they run every frame.
			if(wheelData.lastSkidmark!=-1 && wheelData.skidmarkTime<Time.fixedDeltaTime)
				wheelData.skidmarkTime += Time.deltaTime;
			else
			{
				// Seconds since the previous pass; it leads the mark position and advances the
				// smoke timer.
				float lastSkidmarkTime = wheelData.skidmarkTime;
				if(lastSkidmarkTime==0)
					lastSkidmarkTime=Time.deltaTime;
				
				wheelData.skidmarkTime = 0;
			
				float value0;
				float value1;
				
				// Takes the larger of the forward and sideways skid strengths.
				value0 = Mathf.InverseLerp(forwardSkidmarksBegin, forwardSkidmarksBegin + forwardSkidmarksRange, Mathf.Abs(Wheel.getForwardSlipRatio()));
				value1 = Mathf.InverseLerp(sidewaysSkidmarksBegin,sidewaysSkidmarksBegin + sidewaysSkidmarksRange,Mathf.Abs(Wheel.getSidewaysSlipRatio()));
				wheelData.skidValue = Mathf.Max(value0, value1);
				
				// Set before the braking override and the suspension scaling, so the returned
				// value ignores load.
				skidValue = Mathf.Max(value0, value1);
				
				// Under braking with a large forward slip, the forward strength uses
				// |groundSpeed.z + min(begin, 2)|; with begin 1.5 and speed 1.0 that is 2.5,
				// giving full strength.
				float forwardBraking = Mathf.Min(forwardSkidmarksBegin,2);
				
				if(!(s8>=0) && !(Mathf.Abs(Wheel.getForwardSlipRatio())<forwardBraking))
				{
					value0 = Mathf.InverseLerp(forwardSkidmarksBegin, forwardSkidmarksBegin + forwardSkidmarksRange, Mathf.Abs(wheelData.groundSpeed.z + forwardBraking));
					wheelData.skidValue = Mathf.Max(value0, value1);
					skidValue = Mathf.Max(value0, value1);
				}
				
				// Lighter load fades marks: a force of 20000 on a spring of 40000 gives 0.5.
				float normalizedSuspensionForce = Mathf.Clamp01(hit.force / WheelCollider.suspensionSpring.spring);
				
				wheelData.skidValue = wheelData.skidValue * normalizedSuspensionForce;
				float tempSkidValue = wheelData.skidValue;
				
				// Draws on any moving wheel, with opacity set by load alone.
				if(alwaysDrawSkidmarks && wheelData.groundSpeed.magnitude > 0.01f )
					tempSkidValue = normalizedSuspensionForce;
					
				
				Skidmarks skidmarks = m_skidmarks;
				if (sm != null)
				{
					if (!Wheel.onGrass) {
						skidmarks = sm.skidMark;
					} else {
						skidmarks = sm.skidMarkGrass;
					}
				}
				
				// Passing the previous index chains the mark onto the strip, and -1 starts a new
				// strip next time.
				if (tempSkidValue > 0 )
					if(skidmarks)
					{
						// Each added mark costs one health point while bursting is enabled.
						if(tyreBurstable)
							Wheel.health=Wheel.health-1;
						wheelSparks[wheelId] = 1;
						// The mark is led along the wheel velocity by 40% of the elapsed time,
						// then shifted sideways by skidmarkOffset.
						wheelData.lastSkidmark =  skidmarks.AddSkidMark(
								hit.point + wheelData.wheelVelocity * lastSkidmarkTime*0.4f + this.transform.right*wheelData.skidmarkOffset,
								hit.normal,
								tempSkidValue,
								skidmarksWidth,
								wheelData.lastSkidmark);
					}
					else
						wheelData.lastSkidmark = -1;
				else
					wheelData.lastSkidmark = -1;
				
				
				// Sideways smoke is scaled by the wheel's drift factor.
				value0 = Mathf.InverseLerp(forwardSmokeBegin, forwardSmokeBegin + forwardSmokeRange, Mathf.Abs(Wheel.getForwardSlipRatio()));
				value1 = Mathf.InverseLerp(sidewaysSmokeBegin,sidewaysSmokeBegin + sidewaysSmokeRange,Mathf.Abs(Wheel.getSidewaysSlipRatio())) * Wheel.getDriftFactor();
				float smokeIntensity = Mathf.Max(value0, value1);
				// Strong sideways smoke jumps the timer up to value1*smokePeakTime, so 0.5 with a
				// peak of 8 means at least 4 s.
				float lastSkidSmokeIntensity = wheelData.skidSmokeIntensity;
				
				// Forge more smoke if values happen to be intense
				if(!(value1<=0) && !(lastSkidSmokeIntensity>=value1*smokePeakTime))
					lastSkidSmokeIntensity = value1*smokePeakTime;
				
				float forwardBraking2 = Mathf.Min(forwardSmokeBegin,2);
				
				// Heavy braking lifts the timer to at least smokeStartTime, so smoke can show at
				// once.
				if(!(s8>=0) && !(Mathf.Abs(Wheel.getForwardSlipRatio())<forwardBraking2))
				{
					value0 = Mathf.InverseLerp(forwardSmokeBegin, forwardSmokeBegin + forwardSmokeRange, Mathf.Abs(wheelData.groundSpeed.z + forwardBraking2));
					smokeIntensity = Mathf.Max(value0, value1);
					if(!(lastSkidSmokeIntensity>=smokeStartTime))
						lastSkidSmokeIntensity = smokeStartTime;
				}
				
				// The timer rises while smoking and falls otherwise by the elapsed time, then is
				// clamped to 0 through smokeMaxTime.
				if(!(smokeIntensity<=0))
					lastSkidSmokeIntensity+=lastSkidmarkTime;
				else
					lastSkidSmokeIntensity-=lastSkidmarkTime;
					
				if(lastSkidSmokeIntensity>smokeMaxTime)
					lastSkidSmokeIntensity = smokeMaxTime;
				else if(lastSkidSmokeIntensity<0)
					lastSkidSmokeIntensity = 0;
				
				smokeIntensity*= Mathf.InverseLerp(smokeStartTime, smokePeakTime, lastSkidSmokeIntensity);
				
				// Smoke rises half a scaled radius above the contact point.
				Vector3 position = hit.point + this.transform.up * WheelCollider.radius * Wheel.transform.lossyScale.y * 0.5f + this.transform.right*wheelData.skidmarkOffset;
				ParticleEmitter peffectCustom = m_skidSmoke;
				
				if(!(smokeIntensity<=0) && peffectCustom) // only create smoke if there's actually any smoke
				{
					if(doSkid)
					{
						// Emits as if at a steady rate since the last pass: at rate 50 from 10.00
						// s to 10.05 s, ceil(502.5) - ceil(500) gives 3 particles.
						float pRateCustom = UnityEngine.Random.Range(peffectCustom.minEmission, peffectCustom.maxEmission);
						float lastEmissionEstimate = wheelData.skidSmokeTime*pRateCustom;
						float newEmissionEstimate = Time.time*pRateCustom;
						int totalEmissions = Mathf.CeilToInt(newEmissionEstimate) - Mathf.CeilToInt(lastEmissionEstimate);
						int baseEmission = Mathf.CeilToInt(lastEmissionEstimate);
						
						Vector3 baseEffectWorldVelocity = WheelCollider.transform.TransformDirection(peffectCustom.localVelocity) + peffectCustom.worldVelocity;
						// Adds forward velocity in proportion to the slip between ground speed and
						// wheel speed.
						baseEffectWorldVelocity += Pivot.forward*(wheelData.groundSpeed.z-w)*0.125f;
						baseEffectWorldVelocity += wheelData.wheelVelocity * peffectCustom.emitterVelocityScale;
						
						for (int i=0; i<totalEmissions; i++)
						{
							// Spreads particles along the path from the previous smoke position to
							// this one.
							float emissionInterpolate = Mathf.InverseLerp(lastEmissionEstimate, newEmissionEstimate, (float)(baseEmission + i));
					
							Vector3 efectPos = new Vector3(UnityEngine.Random.Range (-0.3f, 0.3f), UnityEngine.Random.Range (-0.2f, 0.2f), UnityEngine.Random.Range (-0.2f, 0.2f));
							Vector3 efectVel = new Vector3(	UnityEngine.Random.Range(-peffectCustom.rndVelocity.x,peffectCustom.rndVelocity.x),
																UnityEngine.Random.Range(-peffectCustom.rndVelocity.y,peffectCustom.rndVelocity.y),
																UnityEngine.Random.Range(-peffectCustom.rndVelocity.z,peffectCustom.rndVelocity.z));
							float size = UnityEngine.Random.Range (peffectCustom.minSize, peffectCustom.maxSize);
							float energy = UnityEngine.Random.Range (peffectCustom.minEnergy, peffectCustom.maxEnergy);
							float emiterRotation = peffectCustom.rndRotation ? UnityEngine.Random.value * 360 : 0;
							float angVelocity = peffectCustom.angularVelocity; 
							angVelocity += UnityEngine.Random.Range(-peffectCustom.rndAngularVelocity, peffectCustom.rndAngularVelocity);
							
							// Uses the health stored on the previous frame, so a dead tyre stops
							// smoking.
							if(wheelData.health>0)
								peffectCustom.Emit(Vector3.Lerp(wheelData.skidSmokePos,position,emissionInterpolate) + efectPos,
												baseEffectWorldVelocity + efectVel,
												size * 1,
												energy * smokeIntensity * smokeFactor, smokeColor,
												emiterRotation, angVelocity);
							
					
						}
					}
				}
				
				// Saved for the next pass's emission interval and interpolation.
				wheelData.skidSmokeTime = Time.time;
				wheelData.skidSmokePos = position;
				wheelData.skidSmokeIntensity = lastSkidSmokeIntensity;
			}
		}
		else if (WheelCollider!=null)
		{
			// rpm*6 is degrees per second; 100 rpm gives 600 deg/s, about 10.47 rad/s.
			wheelData.angularVelocity=WheelCollider.rpm*6*Mathf.Deg2Rad;
			
			wheelData.suspensionStress = 0 - wheelData.lastSuspensionForce;
			wheelData.lastSuspensionForce = 0;
			
			wheelData.skidValue = 0;
			wheelData.lastSkidmark=-1;
			
			wheelData.skidSmokeTime= Time.time;
			// Points smoke at the fully extended contact, so the next grounded pass interpolates
			// from there.
			wheelData.skidSmokePos = Wheel.transform.position - (Wheel.transform.up) * ((WheelCollider.suspensionDistance + WheelCollider.radius*0.5f) * Wheel.transform.lossyScale.y);
			wheelData.skidSmokePos += this.transform.right*wheelData.skidmarkOffset;
			// May go below zero here; the next grounded pass clamps it.
			wheelData.skidSmokeIntensity -= Time.deltaTime;
		}
		
		// Runs in every case, so with no collider the mesh keeps its last spin rate.
		Graphic.Rotate ((wheelData.angularVelocity * Mathf.Rad2Deg) * Time.deltaTime, 0, 0);
		wheelData.health = Wheel.health;
		return skidValue;	
	}

	/// <summary>
	/// WheelMesh receives a pivot from Update, so this moves and steers the pivot rather than the
	/// spinning mesh.
	/// </summary>
	public virtual void DoWheelPosition(CarWheel Wheel, Transform WheelMesh, Transform Suspension, float steerAngle, WheelVisualData wheelData)
	{
		Vector3 pos = new Vector3();
		bool raycastHit = false;
		WheelCollider wheelCollider = Wheel.getWheelCollider();
		
		if (wheelCollider == null)
			return;
		
		if(!disableRaycast)
		{
			RaycastHit hit = new RaycastHit();
			// The ray reaches full suspension travel plus the radius, both scaled by the wheel's Y
			// scale.
			if (Physics.Raycast(Wheel.transform.position, -Wheel.transform.up, out hit, (wheelCollider.suspensionDistance + wheelCollider.radius) * Wheel.transform.lossyScale.y))
			{
				// The wheel centre sits radius minus bias above the hit: radius 0.35 and bias 0.02
				// give 0.33.
				pos = hit.point + Wheel.transform.up * (wheelCollider.radius * Wheel.transform.lossyScale.y - wheelGroundedBias) + this.transform.right*wheelData.colliderOffset;
				raycastHit = true;
			}
		}
		else
		{
			WheelHit hit = new WheelHit();
			
			if (wheelCollider.GetGroundHit(out hit))
			{
				pos = hit.point + Wheel.transform.up * (wheelCollider.radius * Wheel.transform.lossyScale.y - wheelGroundedBias) + this.transform.right*wheelData.colliderOffset;
				raycastHit = true;
			}
		}
		
		// With no ground, the wheel hangs at full suspension extension plus the bias.
		if(raycastHit)
			WheelMesh.position = pos;
		else
			WheelMesh.position = Wheel.transform.position - Wheel.transform.up * (wheelCollider.suspensionDistance  * Wheel.transform.lossyScale.y + wheelGroundedBias) + this.transform.right*wheelData.colliderOffset;
		
		// Apply rotation to meshes
		
		float newYRotation = Wheel.transform.localEulerAngles.y + steerAngle;
		// Copies the wheel's local Y and Z angles, with steer added to Y; X is left alone so the
		// spin stays on the mesh.
		Vector3 localAngles;
		localAngles = WheelMesh.localEulerAngles;
		localAngles.y = newYRotation;
		WheelMesh.localEulerAngles = localAngles;
		
		float newZRotation = Wheel.transform.localEulerAngles.z;
		localAngles = WheelMesh.localEulerAngles;
		localAngles.z = newZRotation;
		WheelMesh.localEulerAngles = localAngles;
		
		// Keeps the suspension part at the pivot's height plus a fixed offset.
		if(Suspension)
		{
			float newYPosition = ((WheelMesh).transform.localPosition.y  + suspensionoffset);
			localAngles = Suspension.localPosition;
			localAngles.y = newYPosition;
			Suspension.localPosition = localAngles;
		}
	}
	
	/// <summary>
	/// 2πR·rpm/60 simplified; 600 rpm on 0.3 m gives about 18.85 m/s.
	/// </summary>
	public virtual float RpmToMs(float Rpm, float Radius)
	{
		return Mathf.PI * Radius * Rpm/30;
	}
	
	/// <summary>
	/// Inverse of RpmToMs.
	/// </summary>
	public virtual float MsToRpm(float Ms, float Radius)
	{
		return 30 * Ms/(Mathf.PI * Radius);
	}
	
	private void ProcessImpacts()
	{
		// True once impactInterval has passed since m_lastImpactTime.
		bool justSettled2 = !(Time.time - m_lastImpactTime < impactInterval);
		
		// Process any impact if it was gathered
		if (justSettled2 && m_sumImpactCount > 0)
		{
			localImpactPosition = m_sumImpactPosition / m_sumImpactCount;
    		localImpactVelocity = m_sumImpactVelocity;
    		// The soft flag needs more than half of the samples; integer division means 2 of 3
    		// qualify.
    		localImpactSoftSurface = (m_sumImpactCountSoft > m_sumImpactCount / 2);
    		
    		localDragPositionDiscrete = localDragPosition;
			localDragVelocityDiscrete = localDragVelocity;
    		
    		m_sumImpactCount = 0;
    		m_sumImpactCountSoft = 0;
    		m_sumImpactPosition = Vector3.zero;
			m_sumImpactVelocity = Vector3.zero;
			
			// With interval 0.2 and random 0.4, the next publish comes between 0.12 and 0.28 s
			// later.
			m_lastImpactTime = Time.time + impactInterval * UnityEngine.Random.Range(-impactIntervalRandom,impactIntervalRandom);
		}
		else
		{
			// The soft flag and drag position snapshot keep their last published values.
			localImpactPosition = Vector3.zero;
    		localImpactVelocity = Vector3.zero;
    		localDragVelocityDiscrete = Vector3.zero;
		}
	}
	
	private void ProcessDrags(Vector3 dragPosition, Vector3 dragVelocity, bool dragSoftSurface)
	{
		// Below 0.001 squared (about 0.03 m/s) input counts as no drag, so position and surface
		// flag are kept.
		if (dragVelocity.sqrMagnitude > 0.001f)
		{
			localDragPosition = Vector3.Lerp(localDragPosition, dragPosition, 10.0f * Time.deltaTime);
			localDragVelocity = Vector3.Lerp(localDragVelocity, dragVelocity, 20.0f * Time.deltaTime);
			localDragSoftSurface = dragSoftSurface;
		}
		else
		{
			// Velocity halves in about 0.07 s at 60 fps.
			localDragVelocity = Vector3.Lerp(localDragVelocity, Vector3.zero, 10.0f * Time.deltaTime);
		}
	}
	
	// Form Contacts between this car and anything else, ignoring wheel colliders
	private void ProcessContacts(Collision col, Boolean forceImpact)
	{	
    	// Contacts involving a WheelCollider on either side are skipped, so tyres never count as
    	// impacts or drags.
    	int impacts = 0;
    	int hardSurfaceImpacts = 0;
    	Vector3 summedPoints = Vector3.zero;
    	Vector3 summedVelocities = Vector3.zero;
    	
    	int drags = 0;
    	int hardSurfaceDrags = 0;
    	Vector3 summedDragPoints = Vector3.zero;
    	Vector3 summedDragVelocities = Vector3.zero;
    	
    	// Compared against squared relative speed; 2 m/s gives 4.
    	float minImpactThreshod = impactMinSpeed*impactMinSpeed;
    	
    	foreach (ContactPoint contact in col.contacts)
    	{
    		Collider cl = contact.thisCollider;
    		Collider ocl = contact.otherCollider;
    		if (UnityScript.Lang.UnityRuntimeServices.GetTypeOf(cl) == typeof(WheelCollider) || UnityScript.Lang.UnityRuntimeServices.GetTypeOf(ocl) == typeof(WheelCollider)) // Has wheel
    			continue;
    		
    		Vector3 contactVelocity = this.rigidbody.GetPointVelocity(contact.point);
			float impactForce = Vector3.Dot(contactVelocity, contact.normal);
			
			// forceImpact counts any contact as an impact once the relative speed exceeds
			// impactMinSpeed, whatever its direction.
			if(impactForce<-impactThreeshold || (forceImpact && col.relativeVelocity.sqrMagnitude > minImpactThreshod))
    		{
    			impacts++;
    			summedPoints += contact.point;
    			summedVelocities += col.relativeVelocity;
    			
    			if(ocl)
    			{
    				if (!IsHardSurface(ocl))
    				{
    					hardSurfaceImpacts++;
    				}
    			}
    		}
    		else if(!(impactForce>=impactThreeshold)) // not bouncing (drag)
    		{
    			// Drags add this body's point velocity, whereas impacts add the collision's
    			// relative velocity.
    			drags++;
    			summedDragPoints += contact.point;
    			summedDragVelocities += contactVelocity;
    			
    			if(ocl)
    			{
    				if (!IsHardSurface(ocl))
    				{
    					hardSurfaceDrags++;
    				}
    			}
    		}
    	}
    	
    	// Each collision adds one averaged sample in car-local space; ProcessImpacts averages the
    	// positions and sums the velocities.
    	if (impacts > 0)
    	{
			summedPoints /= impacts;
			summedVelocities /= impacts;
		
			m_sumImpactCount++;
    		m_sumImpactPosition += this.transform.InverseTransformPoint(summedPoints);
    		m_sumImpactVelocity += this.transform.InverseTransformDirection(summedVelocities);
    		
    		if (hardSurfaceImpacts > impacts / 2)
    			m_sumImpactCountSoft++;
    	}
    	
    	// Fed to ProcessDrags as local averages; Update's zero call then starts decaying them.
    	if (drags > 0)
    	{
    		summedDragPoints /= drags;
    		summedDragVelocities /= drags;
    		
    		ProcessDrags(	this.transform.InverseTransformPoint(summedDragPoints),
							this.transform.InverseTransformDirection(summedDragVelocities),
							(hardSurfaceDrags > drags / 2));
    	}
	}
	
	/// <summary>
	/// Only collision entry is handled, so contact that lasts reports no further impacts or drags.
	/// </summary>
	public virtual void OnCollisionEnter(Collision collision)
	{
		ProcessContacts(collision, true);
	}
	
	// Utils for sound effects
	public static float Lin2Log(float value)
	{
		// Signed log compression: 9 gives ln 10 ≈ 2.30, and -9 gives -2.30.
		return Mathf.Log(Mathf.Abs(value)+1)*Mathf.Sign(value);
	}
	
	public static Vector3 Lin2Log(Vector3 value)
	{
		// Keeps the direction and compresses the length, so a magnitude of 9 becomes about 2.30.
		Vector3 logPoint = Vector3.ClampMagnitude(value, Lin2Log(value.magnitude));
		return logPoint;
	}
	
	/// <summary>
	/// Needs CarSettings on the same object; rear-wheel drive disables after 2 bursts, other
	/// layouts after 4, and the flag stops repeat messages.
	/// </summary>
	public virtual void checkDisableSmokeButton(int burstedTyres)
	{
		if (!smokeButtonDisabled) {
			CarSettings car_Settings = GetComponent(typeof(CarSettings)) as CarSettings;
			GameObject mainPlayer_Object = null;
			
			// The message goes to a scene object named "MAIN", if one is found.
			if (car_Settings.tractionAxle == CarSettings.TractionAxle.RearWheelDrive) {
				if (burstedTyres>=2) {
					smokeButtonDisabled = true;
					mainPlayer_Object = GameObject.Find("MAIN");
					if (mainPlayer_Object != null)
						mainPlayer_Object.SendMessage("disableSmokeButton");
				}
			}
			else {
				if (burstedTyres>=4) {
					smokeButtonDisabled = true;
					mainPlayer_Object = GameObject.Find("MAIN");
					if (mainPlayer_Object != null)
						mainPlayer_Object.SendMessage("disableSmokeButton");
				}
			}
		}
	}
	
	/// <summary>
	/// Checks FL, FR, RL, RR in order and handles at most one new burst per call, so tyres that
	/// fail together are handled on later frames.
	/// </summary>
	public virtual void checkTyresState()
	{
		if(tyreBurstable == false)
			return;
		
		int wheelId = -1;
		Component cartyrepuncherObj;
		if (m_Car.WheelFL.health < 0)
		{
			wheelId = 0;
			if (!wheelExploded[wheelId])
			{
				wheelExploded[wheelId] = true;
				// Adds the "carTyrePuncher" component by name and sends it the wheel index;
				// RequireReceiver logs an error if nothing handles "carPuncher".
				cartyrepuncherObj = m_Car.gameObject.AddComponent("carTyrePuncher");
				cartyrepuncherObj.SendMessage("carPuncher", wheelId, SendMessageOptions.RequireReceiver);
				explodedTyres++;
				checkDisableSmokeButton(explodedTyres);
				return;
			}
		}
		if (m_Car.WheelFR.health < 0)
		{
			wheelId = 1;
			if (!wheelExploded[wheelId])
			{
				wheelExploded[wheelId] = true;
				cartyrepuncherObj = m_Car.gameObject.AddComponent("carTyrePuncher");
				cartyrepuncherObj.SendMessage("carPuncher", wheelId, SendMessageOptions.RequireReceiver);
				explodedTyres++;
				checkDisableSmokeButton(explodedTyres);
				return;
			}
		}
		if (m_Car.WheelRL.health < 0)
		{
			wheelId = 2;
			if (!wheelExploded[wheelId])
			{
				wheelExploded[wheelId] = true;
				cartyrepuncherObj = m_Car.gameObject.AddComponent("carTyrePuncher");
				cartyrepuncherObj.SendMessage("carPuncher", wheelId, SendMessageOptions.RequireReceiver);
				explodedTyres++;
				checkDisableSmokeButton(explodedTyres);
				return;
			}
		}
		if (m_Car.WheelRR.health < 0)
		{
			wheelId = 3;
			if (!wheelExploded[wheelId])
			{
				wheelExploded[wheelId] = true;
				cartyrepuncherObj = m_Car.gameObject.AddComponent("carTyrePuncher");
				cartyrepuncherObj.SendMessage("carPuncher", wheelId, SendMessageOptions.RequireReceiver);
				explodedTyres++;
				checkDisableSmokeButton(explodedTyres);
			}
		}
	}
}
