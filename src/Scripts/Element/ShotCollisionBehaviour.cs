using UnityEngine;

public class ShotCollisionBehaviour : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	void FixedUpdate () {
	}
	
	/// <summary>
	/// Only contact with an object tagged World removes the shot; any other hit leaves it in play.
	/// </summary>
	void OnCollisionEnter(Collision hit) {
		GameObject hitObject = hit.gameObject;
		if (hitObject.tag == "World") {
			Destroy(gameObject);
			return;
		}
	}
}
