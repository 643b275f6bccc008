/*
 * Moves the camera with the player ship in each LateUpdate. With rotateTheWorld set, it copies the
 * ship's position and rotation. Otherwise it sits 5 units above the ship at z = -35 without
 * rotating. After positioning, it calls onLateUpdateFinished. That delegate starts as
 * WaitForBindingsFunction and becomes the ship's PlayerRocketBehavior.AfterCameraLateUpdate once
 * that component is found. When deathCam is set, LateUpdate stops and FixedUpdate instead moves
 * the camera back from where the ship was while slowly rolling it.
 */
using UnityEngine;

public class CameraFollowsPlayerRotationBehaviour : MonoBehaviour
{

	public Transform playerShip;
	
	public bool rotateTheWorld;
	
	public Vector3 cameraPositionRelativeToShip;

	public bool deathCam;
	
	private delegate void VoidFunction();
	
	private PlayerRocketBehavior playerRocketBehaviour;
	private VoidFunction onLateUpdateFinished;

	private float deathCamZ;
	/// <summary>
	/// Vector3.zero means the position is not yet recorded; doDeathCam captures the ship position
	/// on its first call.
	/// </summary>
	private Vector3 placeWhereIDied = Vector3.zero;

	void WaitForBindingsFunction()
	{
		if (playerShip == null)
		{
			return;
		}
		playerRocketBehaviour = playerShip.gameObject.GetComponent<PlayerRocketBehavior>();
		if (playerRocketBehaviour == null)
		{
		    return;
		}
		// From the next LateUpdate on, the rocket's callback runs instead of this lookup.
		onLateUpdateFinished = this.playerRocketBehaviour.AfterCameraLateUpdate;
	}

	void Start()
	{
		onLateUpdateFinished = this.WaitForBindingsFunction;
		if (playerShip == null)
		{
			return;
		}
	}

	void LateUpdate()
	{
		if (playerShip == null)
		{
			return;
		}

		if(deathCam){
			return;
		}

		if (rotateTheWorld)
		{
			transform.position = new Vector3(this.playerShip.position.x, this.playerShip.position.y, 0);
			Vector3 axis = new Vector3();
			float angle = 0;
			this.playerShip.rotation.ToAngleAxis(out angle, out axis);
			Quaternion rot = Quaternion.AngleAxis(angle, axis);
			
			// A rotation whose components came out NaN is not applied.
			if (!float.IsNaN(rot.x))
			{
				transform.localRotation = Quaternion.AngleAxis(angle, axis);
			}
			transform.localPosition = transform.rotation * new Vector3(0, 0, 0) + playerShip.position;
			
			
			
		}
		else
		{
			transform.position = new Vector3(this.playerShip.position.x, this.playerShip.position.y+5, -35);
		}
		onLateUpdateFinished();
	}

	void FixedUpdate(){
		if(!deathCam){
			return;
		}
		doDeathCam();

		// Racing games run eleven death-cam steps per physics tick, so deathCamZ falls by 0.55 per
		// tick instead of 0.05.
		if(GlobalSettings.isRacingGame){
			this.doDeathCam();
			this.doDeathCam();
			this.doDeathCam();
			this.doDeathCam();
			this.doDeathCam();
			this.doDeathCam();
			this.doDeathCam();
			this.doDeathCam();
			this.doDeathCam();
			this.doDeathCam();
		}
	}

	private void doDeathCam(){
		if(placeWhereIDied == Vector3.zero){
			placeWhereIDied = new Vector3(playerShip.position.x, playerShip.position.y, playerShip.position.z);
			deathCamZ = 0;
		}

		float x = placeWhereIDied.x;
		float y = placeWhereIDied.y+5;
		float z = deathCamZ;
		// Over successive calls z goes 0, -0.05, -0.10 and so on, minus a small 0.1*deltaTime
		// offset.
		transform.position = new Vector3(x, y, z-0.1f*Time.deltaTime);
		// Rolls 2 degrees per second of deltaTime around z on each call.
		transform.Rotate(new Vector3(0, 0, 2)*Time.deltaTime);
		deathCamZ-=0.05f;
	}
}
