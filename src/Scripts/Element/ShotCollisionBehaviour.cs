using UnityEngine;

public class ShotCollisionBehaviour : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	void FixedUpdate () {
	}
	
	void OnCollisionEnter(Collision hit) {
		GameObject hitObject = GameObject.Find(hit.contacts[0].thisCollider.name);
		if (hitObject.tag == "World") {
			Destroy(this);
			return;
		}
	}
}
