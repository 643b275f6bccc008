/*
 * Checks on trigger entry whether the entering collider's object is named Mesh_Rocket.
 */
using UnityEngine;

public class OilSpillBehaviour : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	bool isPlayer(Collider collider)
	{
	    return collider.gameObject.name == "Mesh_Rocket";
	}
	
	void OnTriggerEnter(Collider otherCollider)
	{
	    if (isPlayer(otherCollider))
	    {
	    }
	}
	
}
