/*
 * Switches a particle effect on and off for the base timer. It plays a sound when the effect
 * starts and enables an optional collider only after colliderTimeout, so the hazard becomes active
 * a moment after the effect appears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleSwitcher : ObjectSwitcher
{
	public ParticleSystem particleSystem;
	public AudioClip particleAudio;
	public float colliderTimeout = 0.5f;
	public GameObject colliderObject;
	
	protected override void switchObject (bool flag)
	{
		particleSystem.enableEmission = flag;
		
		if ( flag )
		{
			// The object is activated before Play so the system can actually run.
			particleSystem.gameObject.SetActive(true);
			particleSystem.Play();	
		
			if ( audio != null && particleAudio != null )
			{
				audio.clip = particleAudio;
				audio.Play();
			}
			
			if ( colliderObject != null )
			{
				StartCoroutine(scheduledSwitchCollider());
				
			}
		}
		else
		{
			particleSystem.Stop ();
			
			if ( colliderObject != null )
			{
				// Hidden straight away, and a pending switch-on is cancelled, so the stopped effect
				// cannot hit.
				StopAllCoroutines();
				colliderObject.SetActive(false);
			}
		}
	}
	
	IEnumerator scheduledSwitchCollider ()
	{
		yield return new WaitForSeconds (colliderTimeout);
		
		colliderObject.SetActive(true);
	}
}
