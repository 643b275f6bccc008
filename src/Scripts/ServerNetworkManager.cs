/*
 * Spawns networked player rockets on the server: one for the server's own player once the server
 * starts, and one for each client that sends requestSpawn. Each rocket gets a new RocketStatus,
 * then its owner through a buffered setOwner RPC, then the full weapon set built here. Last it
 * gets the network view through which status changes are announced. The status is assigned before
 * the weapons are built so the selected weapon can be recorded in it.
 */
using System;
using UnityEngine;

public class ServerNetworkManager : MonoBehaviour {
	private const string typeName = "cavakokeilu1";
	private const string gameName = "Luola1_201403010000";
	public Transform playerSpawnTransform;
	public GameObject playerRocketPrefab;
	public String masterServerHostIP;
 
	public static Boolean isSinglePlayerGame = false;
	
	
	private void setCameraToFollow(Transform transform) {
		GameObject mainCamera = GameObject.FindWithTag("MainCamera");
		CameraFollowsPlayerRotationBehaviour cameraScript = mainCamera.GetComponents<MonoBehaviour>()[0] as CameraFollowsPlayerRotationBehaviour;
		cameraScript.playerShip = transform;
	}
	
	private Vector3 randomDisplacement(float sizeOfDisplacement) {
	    // A random unit vector with z dropped gives an offset in the XY plane no longer than
	    // sizeOfDisplacement; for size 10 and the vector (0.6, 0, 0.8) the offset is (6, 0, 0).
	    Vector3 vector = UnityEngine.Random.onUnitSphere;
	    return new Vector3(vector.x * sizeOfDisplacement
	                       , vector.y * sizeOfDisplacement
	                       , 0f);
		
    }
	private void createWeaponsFor(GameObject playerRocket) {
		NetworkedAndShootingPlayerRocketBehaviour playerBehaviour = playerRocket.GetComponent<NetworkedAndShootingPlayerRocketBehaviour>();
		// A rocket without this component spawns unarmed.
		if(playerBehaviour == null) {
			Debug.Log("rocket with weapons and networking not found, skipping weapon creation");
			return;
		}
		// Always builds the eight-weapon, non-racing layout, with the burst gun in slot 1
		// selected.
		playerBehaviour.weapons = new Weapon[NetworkedAndShootingPlayerRocketBehaviour.numWeapons];
		playerBehaviour.weapons[0] = new GrenadeWeapon(playerBehaviour.weaponLoadingTimeSeconds);
		playerBehaviour.attachWeaponAppearanceToShipAtLocation(1, playerBehaviour.weapons[0]);
		
		playerBehaviour.weapons[1] = new BurstGunWeapon(3);
		playerBehaviour.attachWeaponAppearanceToShipAtLocation(2, playerBehaviour.weapons[1]);
		
		playerBehaviour.weapons[2] = new PhaserWeapon();
		playerBehaviour.attachWeaponAppearanceToShipAtLocation(3, playerBehaviour.weapons[2]);
		
		for(int i = 3; i < playerBehaviour.weapons.Length; i++) {
			playerBehaviour.weapons[i] = new CannonWeapon(playerBehaviour.weaponLoadingTimeSeconds);
			playerBehaviour.attachWeaponAppearanceToShipAtLocation(i+1, playerBehaviour.weapons[i]);
		}
		playerBehaviour.selectedWeaponIndex = 1;
		playerBehaviour.selectedWeapon
						= playerBehaviour.weapons[playerBehaviour.selectedWeaponIndex];
		try {
			playerBehaviour.rocketStatus.setSelectedWeapon(playerBehaviour.selectedWeapon);
		} catch(NullReferenceException e) {
			Debug.Log("rocketstatus fail todo: "+e.Message);
		}
	}
	
	private void OnServerInitialized() {
		createNewPlayer ();
		
		Debug.Log("Server Initializied");
	}
	
	
	[RPC]
	public void requestSpawn(NetworkPlayer requesterPlayer) {

		Debug.Log("got a spawn request!");
		// Only the server may spawn rockets. A client's rocket is placed exactly on the spawn
		// transform, with no random offset.
		if(Network.isClient) {
			throw new UnityException("Client attempted to spawn a player by its own! Not allowing it.");
		}
		
		GameObject player;
		Vector3 spawnPosition = playerSpawnTransform.position;
		Quaternion spawnRotation = playerSpawnTransform.rotation;
		player = (GameObject) Network.Instantiate(playerRocketPrefab, spawnPosition, spawnRotation, 0);
		
		RocketStatus newStatus = new RocketStatus(10f, 10f);
		// The casts that follow take the first MonoBehaviour on the prefab as the rocket
		// behaviour, so that script must be first on the prefab.
		newStatus.setType(RocketStatus.Type.LocalHuman);
		
		(player.GetComponents<MonoBehaviour>()[0] as PlayerRocketBehavior).rocketStatus = newStatus;


		// Buffered so clients that connect later also learn the owner.
		player.networkView.RPC("setOwner", RPCMode.AllBuffered, requesterPlayer, player.tag);
		Debug.Log("spawned a player for client in ip: "+requesterPlayer.ipAddress);
		createWeaponsFor(player);
			
		(player.GetComponents<MonoBehaviour>()[0] as PlayerRocketBehavior).rocketStatus.setNetworkViewThatIsNotifiedAboutChanges(player.networkView);

	}
	
	private void createNewPlayer() {
			GameObject player;
			// The server's own rocket lands up to 10 units from the spawn point in the XY plane.
			Vector3 randomSpawnPosition = playerSpawnTransform.position + randomDisplacement(10);
			Quaternion spawnRotation = playerSpawnTransform.rotation;
			player = (GameObject) Network.Instantiate(playerRocketPrefab, randomSpawnPosition, spawnRotation, 0);
			
			RocketStatus newStatus = new RocketStatus(10f, 10f);
			newStatus.setType(RocketStatus.Type.LocalHuman);
			
			(player.GetComponents<MonoBehaviour>()[0] as PlayerRocketBehavior).rocketStatus = newStatus;
			
			(player.GetComponents<MonoBehaviour>()[0] as NetworkedAndShootingPlayerRocketBehaviour)
					.setOwner(Network.player, null);
			// Ownership was already set locally just above; this buffered RPC passes it on to the
			// clients.
			player.networkView.RPC("setOwner", RPCMode.AllBuffered, Network.player, player.tag);
			createWeaponsFor(player);			
			
			(player.GetComponents<MonoBehaviour>()[0] as PlayerRocketBehavior).rocketStatus.setNetworkViewThatIsNotifiedAboutChanges(player.networkView);
		}
}
