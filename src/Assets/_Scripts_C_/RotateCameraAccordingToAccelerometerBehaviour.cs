using UnityEngine;

public class RotateCameraAccordingToAccelerometerBehaviour : MonoBehaviour
{
	public Transform[] transformsToTilt;
	private PlayerInput playerInput;

	// Use this for initialization
	void Start()
	{
		playerInput = PlayerInput.getInstance();
	}
	
	// Update is called once per frame
	void Update()
	{
		tiltTheCamera();
	}

	private void tiltTheCamera()
	{
		float tilt = playerInput.getModifiedRotationSpeedBasedOnDeviceAccelerometer();
		tilt = playerInput.wantsToRotateLeft() ? -tilt : tilt;
		if(tilt == 0)
		{
			float horizontalSpeed = Input.GetAxisRaw("Horizontal");
			if(horizontalSpeed < 0)
			{
				tilt = -0.25f;
			}
			else if (horizontalSpeed > 0)
			{
				tilt = 0.25f;
			}
		}
		// The -0.125 factor keeps this small: tilt 0.25 gives -2.8125 degrees. The ±90 clamp only
		// matters above a tilt magnitude of 8.
		float angle = 90 * tilt * -0.125f;
		if(angle > 90)
		{
			angle = 90;
		}
		if(angle < -90)
		{
			angle = -90;
		}
		
		//to avoid clipping the wings of the ship due to the wings position on frontside edges
		angle = -angle;
		
		// Pitch is one 24th of the yaw magnitude, so -2.8125 degrees of yaw gives about -0.117.
		Quaternion currentRotation = Quaternion.Euler(-    (Mathf.Abs(angle/24))     , angle, 0);
		
		//changed to accomodate two possibilities: either we tilt the parent node (mesh group) or just a single
		//mesh; in original implementation the script was only used attached to the mesh
		if(transformsToTilt.Length < 1)
		{
			// Same frame-rate scaling as the ship tilt: 25% of the gap per fixed-step-length
			// frame.
			transform.localRotation = Quaternion.Slerp(transform.localRotation, currentRotation,  0.25f * (Time.deltaTime/Time.fixedDeltaTime));
		}
		else
		{
			foreach(Transform t in transformsToTilt)
			{
				t.localRotation = Quaternion.Slerp(t.localRotation, currentRotation, 0.25f * (Time.deltaTime/Time.fixedDeltaTime));
			}
		}
	}
}
