/*
 * Destroys its own game object each frame once the attached particle system is no longer alive.
 */
using UnityEngine;

public class RemoveParticlesAfterParticleSystemHasDied : MonoBehaviour {
	
	void Start () {
	
	}
	
	void Update () {
	
		if(!particleSystem.IsAlive())
		{
			Destroy(this.gameObject);
		}
	}
}
