using UnityEngine;

public class TeleportTurning : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Turns -300 degrees per second about local z; scaling by deltaTime keeps the speed
		// independent of frame rate.
		transform.Rotate(Vector3.forward * Time.deltaTime * -300, Space.Self);
	}
}
