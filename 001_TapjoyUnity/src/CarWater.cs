/*
 * Drives the child particle systems from the parent rigidbody's speed each frame, using one of
 * three settings. Grounded at speed 20 or more uses the Max values. Grounded from 2 up to 20 uses
 * the Min values. Anything else keeps the Min values but caps particles at zero. The parent
 * CarControl supplies the grounded flag, and without one the component disables itself in Start.
 */
using System.Collections.Generic;

using UnityEngine;

public class CarWater : MonoBehaviour 
{
	private	CarControl	carControl;
	private List<ParticleSystem>	particles = new List<ParticleSystem>();
	private float velocity = 0;

	public float maxparticlesSize = 2.2f;
	public float minparticlesSize = 1.2f;
	public float GravityMax = 0.1f;
	public float GravityMin = 0.2f;
	public float LifetimeMax = 1.5f;
	public float LifetimeMin = 0.5f;
	public int EmissionrateMax = 20;
	public int EmissionrateMin = 1;
	
	void	Start ()
	{
		carControl = gameObject.GetComponentInParent<CarControl>();
		
		if (carControl == null)
		{
			enabled = false;
			return;
		}
		
		particles.AddRange(gameObject.GetComponentsInChildren<ParticleSystem>());
	}
	
	void	Update ()
	{
		velocity = transform.parent.rigidbody.velocity.magnitude;
		
		if (carControl.grounded && velocity >= 20)
		{
			for (int i=0; i<particles.Count; i++)
			{
				// The speed is truncated before doubling: 25.7 gives 25 * 2 = 50 particles.
				particles[i].maxParticles = (int)velocity * 2;
				particles[i].startSize = maxparticlesSize;
				particles[i].gravityModifier = GravityMax;
				particles[i].startLifetime = LifetimeMax;
				particles[i].emissionRate = EmissionrateMax;
			}
		}
		else if (carControl.grounded && velocity >= 2)
		{
			for (int i=0; i<particles.Count; i++)
			{
				// Example: speed 10.4 gives 10 + 20 = 30 particles.
				particles[i].maxParticles = (int)velocity + 20;
				particles[i].startSize = minparticlesSize;
				particles[i].gravityModifier = GravityMin;
				particles[i].startLifetime = LifetimeMin;
				particles[i].emissionRate = EmissionrateMin;
			}
		}
		else
		{
			for (int i=0; i<particles.Count; i++)
			{
				// A cap of zero stops new particles when the car is not grounded or is slower than
				// 2.
				particles[i].maxParticles = 0;
				particles[i].startSize = minparticlesSize;
				particles[i].gravityModifier = GravityMin;
				particles[i].startLifetime = LifetimeMin;
				particles[i].emissionRate = EmissionrateMin;
			}
		}
	}
}
