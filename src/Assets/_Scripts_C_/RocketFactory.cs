/*
 * Spawns the player's rocket for the selected rocket index at PlayerSpawn, or at the prefab's own
 * transform if that object is absent. It gives the rocket a RocketStatus with per-index hit
 * points, points the main camera at it and adds the configured number of AI rockets.
 * replaceWithDamagedRocket plays the destruction sounds with random delays, swaps the mesh for a
 * damaged prefab whose pieces inherit the rocket's velocities, launches the escape pod toward the
 * camera and moves the old mesh out of view. Every per-rocket array is indexed by
 * GlobalSettings.selectedRocket, so each selectable rocket needs an entry.
 */
using UnityEngine;
using System.Collections;

public class RocketFactory : MonoBehaviour
{
	private GameObject playerRocketPrefab;
	private GameObject damagedRocketPrefab;
	public bool spawnSinglePlayerRocketOnStart;
	
	public GameObject[] rocketPrefabs = new GameObject[3];
	public GameObject[] damagedRocketPrefabs = new GameObject[3];
	/// <summary>
	/// Indices 0 to 2 match GlobalSettings.selectedRocket. Example: index 1 starts with 6 of its 10
	/// hit points.
	/// </summary>
	public float[] initialHitPointsPerRocket = {18, 6, 1};
	public float[] maxHitPointsPerRocket = {20, 10, 5};

	public GameObject AIRocketPrefab;
	public int howManyAIsToSpawn;

	public string escapePodString = ("Player_Spaceship_Damaged_Hull_Cockpit");
	
	// Use this for initialization
	void Start () {
		playerRocketPrefab = rocketPrefabs[GlobalSettings.selectedRocket];
		
		if(spawnSinglePlayerRocketOnStart)
		{
			createSinglePlayerRocket();
		}
	}
	
	public static RocketFactory getInstance()
	{
		// Searches by name on every call, so the scene needs an object named RocketFactory with
		// this component.
		return GameObject.Find("RocketFactory").GetComponent<RocketFactory>();
	}
	
	public void createSinglePlayerRocket()
	{
		GameObject playerSpawn = GameObject.Find("PlayerSpawn");
		Transform playerSpawnTransform;
		if(playerSpawn == null)
		{
			playerSpawnTransform = playerRocketPrefab.transform;
		}
		else
		{
			playerSpawnTransform = playerSpawn.transform;
		}
		
		createSinglePlayerRocket(playerSpawnTransform, playerRocketPrefab, initialHitPointsPerRocket[GlobalSettings.selectedRocket], maxHitPointsPerRocket[GlobalSettings.selectedRocket]);

		for(int i = 0; i < howManyAIsToSpawn; i++)
		{
			createAIOpponent(AIRocketPrefab);
		}
	}
	
	public void createSinglePlayerRocket(Transform playerSpawnTransform, GameObject playerRocketPrefab, float initialHitPoints, float maxHitPoints)
	{
		GameObject playerRocket = (GameObject) Instantiate(playerRocketPrefab, playerSpawnTransform.position, playerSpawnTransform.rotation);
		
		RocketStatus newPlayerRocketStatus = new RocketStatus(initialHitPoints, maxHitPoints);
		newPlayerRocketStatus.setType(RocketStatus.Type.LocalHuman);
		
		
		// Assumes the first MonoBehaviour on the prefab is a PlayerRocketBehavior; any other
		// component there makes the cast throw.
		PlayerRocketBehavior playerRocketBehaviour = (PlayerRocketBehavior)playerRocket.GetComponents<MonoBehaviour>()[0];
		playerRocketBehaviour.rocketStatus = newPlayerRocketStatus;

		setCameraToFollow(playerRocket.transform);
	}
	
	private void setCameraToFollow(Transform transform)
	{
		// Same assumption for the main camera: its first MonoBehaviour must be the follow script.
		CameraFollowsPlayerRotationBehaviour cameraScript = (CameraFollowsPlayerRotationBehaviour)GameObject.FindWithTag("MainCamera").GetComponents<MonoBehaviour>()[0];
		cameraScript.playerShip = transform;
	}
	
	public void createAIOpponent(GameObject AIRocketPrefab)
	{
		Instantiate(AIRocketPrefab);
	}
	
	private void damagedRocketSoundEffect()
	{
		for(int i = 0; i < SfxHandler.getInstance().shipDestroyed.Length; ++i) 
		{
			// Each destruction clip starts after its own random delay, up to that clip's maximum,
			// so the layering differs on each crash.
			StartCoroutine(playDelayed(SfxHandler.getInstance().shipDestroyed[i], Random.Range(0.0f, SfxHandler.getInstance().shipDestroyedMaxRandomDelay[i])));
		}
	}
	
	private IEnumerator playDelayed(SfxHandler.AudioClipWithVolume sound, float delay)
	{
		yield return new WaitForSeconds(delay);
		SfxHandler.getInstance().playSound(sound);
	}

	public void replaceWithDamagedRocket(GameObject rocket)
	{
		damagedRocketSoundEffect();
		Transform rocketMeshTransform = rocket.transform.FindChild("MeshParent");
		
		// A rocket without a MeshParent child gets only the sound, with no wreck or escape pod.
		if(rocketMeshTransform == null)
		{
			return;
		}
		GameObject rocketMesh = rocketMeshTransform.gameObject;
		
		Vector3 originalPosition = rocketMesh.transform.position;
		Quaternion originalRotation = rocketMesh.transform.rotation;
		
		for(int i = 0; i < 1 /* single damaged rocket prefab that holds all parts inside as children */; i++)
		{
		
			// If the entry for the selected rocket is null, the prefab kept from an earlier call
			// is used.
			if(damagedRocketPrefabs[GlobalSettings.selectedRocket] != null)
			{
				damagedRocketPrefab = damagedRocketPrefabs[GlobalSettings.selectedRocket];
			}
			GameObject newDamagedRocket = (GameObject) Instantiate(damagedRocketPrefab,originalPosition, originalRotation);

			// Every piece takes the rocket's linear and angular velocity, so the wreck keeps the
			// ship's motion.
			for(int j = 0; j < newDamagedRocket.transform.childCount; j++)
			{
				(newDamagedRocket.transform.GetChild(j)).gameObject.rigidbody.velocity = rocket.rigidbody.velocity;
				(newDamagedRocket.transform.GetChild(j)).gameObject.rigidbody.angularVelocity = rocket.rigidbody.angularVelocity;
			}
		}
		
		flyEscapePod();
		RotateAccordingToAccelerometerBehaviour tilter = rocket.GetComponent<RotateAccordingToAccelerometerBehaviour>();
		// Removing the tilt script stops it from rotating the rocket's transforms after the crash.
		Destroy(tilter);
		hideOldMesh(rocketMesh);
	}
	
	private void hideOldMesh(GameObject mesh)
	{
		// Unparented so the mesh no longer follows the rocket's transform.
		mesh.transform.parent = null;
		
		//we move it far away 
		Vector3 originalPosition = mesh.transform.position;
		mesh.transform.position = new Vector3(originalPosition.x - 10000, originalPosition.y - 10000, originalPosition.z);
		
	}
	
	private void flyEscapePod()
	{
		GameObject escapePod = GameObject.Find(escapePodString);
		if(escapePod == null)
		{
			return;
		}
		Rigidbody pod = escapePod.rigidbody;
		if(pod != null)
		{
			StartCoroutine(podFlyer(pod));
		}
	}
	
	/// <summary>
	/// Each physics step applies force 25 toward the camera, 60 toward the camera's x-y position
	/// with depth ignored, and small random force and torque. Distance is measured before the
	/// forces are applied, and the loop stops once the pod is within 1 unit.
	/// </summary>
	IEnumerator podFlyer(Rigidbody pod)
	{
		GameObject camera = GameObject.Find("Main Camera");
		float distanceToCamera;
		do
		{

			Vector3 towardsCamera = camera.transform.position - pod.position;
			distanceToCamera = towardsCamera.magnitude;
			
			Vector3 centralPull = new Vector3((camera.transform.position.x - pod.position.x), (camera.transform.position.y - pod.position.y), 0).normalized;
					
			towardsCamera = towardsCamera.normalized;
			
			pod.AddForce(towardsCamera * 25);
			pod.AddForce(Random.onUnitSphere * 0.5f);
			pod.AddTorque(Random.onUnitSphere * 0.2f);
			pod.AddForce(centralPull * 60);
			
			yield return new WaitForFixedUpdate();
		}while(distanceToCamera>1);
	}
}
