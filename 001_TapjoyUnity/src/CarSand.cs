/*
 * Turns every child particle emitter on while the parent CarControl reports grounded and
 * motorInput above 0.9, and off otherwise. The check runs again each frame.
 */
using System.Collections.Generic;

using UnityEngine;

public class CarSand : MonoBehaviour 
{
	private	CarControl	carControl;
	private List<ParticleEmitter>	particles = new List<ParticleEmitter>();
	
	void	Start ()
	{
		carControl = gameObject.GetComponentInParent<CarControl>();
		
		// Without a parent CarControl the component disables itself, so Update never reads a null
		// reference.
		if (carControl == null)
		{
			enabled = false;
			return;
		}
		
		particles.AddRange(gameObject.GetComponentsInChildren<ParticleEmitter>());
	}
	
	void	Update ()
	{
		if (carControl.motorInput > 0.9f && carControl.grounded)
		{
			for (int i=0; i<particles.Count; i++)
			{
				particles[i].emit = true;
			}
		}
		else
		{
			for (int i=0; i<particles.Count; i++)
			{
				particles[i].emit = false;
			}
		}
	}
}
