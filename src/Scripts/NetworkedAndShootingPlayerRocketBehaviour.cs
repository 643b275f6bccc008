/*
 * Controls a player rocket that flies and shoots, either in single-player or over legacy Unity
 * networking, where the server owns each rocket's network view. The owning client moves its own
 * copy at once and sends its inputs as RPCs to the server and other peers. The server runs the
 * weapons and streams rigidbody state back, and clients ease toward that state every frame. The
 * weapons array, selectedWeaponIndex and selectedWeapon must stay in step, and building or
 * switching weapons also records the choice in rocketStatus.
 */
using System;
using UnityEngine;

public class NetworkedAndShootingPlayerRocketBehaviour : PlayerRocketBehavior
{
    public const int numWeapons = 8;
	public float weaponLoadingTimeSeconds;
	public Weapon selectedWeapon;
	/// <summary>
	/// Must index the same weapon as selectedWeapon; it starts at 1 and wraps to 0 after the last
	/// slot.
	/// </summary>
	public int selectedWeaponIndex;
	public Weapon[] weapons;
	
	
	/// <summary>
	/// Client interpolation state: each sync start/end pair holds the rigidbody state when the
	/// latest server packet arrived and the state that packet reported. syncDelay is the gap
	/// between the last two packets, and syncTime is the time since the latest one.
	/// </summary>
	private float lastSynchronizationTime = 0f;
	private float syncDelay = 0f;
	private float syncTime = 0f;
	private Vector3 syncStartPosition = Vector3.zero;
	private Vector3 syncEndPosition = Vector3.zero;
	private Quaternion syncStartRotation = Quaternion.identity;
	private Quaternion syncEndRotation = Quaternion.identity;
	private Vector3 syncStartVelocity = Vector3.zero;
	private Vector3 syncEndVelocity = Vector3.zero;
	private Vector3 syncStartAngularVelocity = Vector3.zero;
	private Vector3 syncEndAngularVelocity = Vector3.zero;
	
	protected override void Start() {
		base.Start();
		// In multiplayer the server's spawn code builds the weapons, so only single-player games
		// build them here.
		if(!GlobalSettings.isSinglePlayerGame) return;
		createWeapons();
	}

	public void createWeapons() {
		// Racing games carry three weapons on attachment points 1 to 3. Other games carry
		// numWeapons, with a burst gun in slot 1 and cannons filling slots 3 to 7.
		if (GlobalSettings.isRacingGame)
		{
			weapons = new Weapon[3];
			weapons[0] = new GrenadeWeapon(weaponLoadingTimeSeconds);
			attachWeaponAppearanceToShipAtLocation(1, weapons[0]);
			weapons[1] = new CannonWeapon(weaponLoadingTimeSeconds);
			attachWeaponAppearanceToShipAtLocation(2, weapons[1]);
			weapons[2] = new PhaserWeapon();
			attachWeaponAppearanceToShipAtLocation(3, weapons[2]);
			selectedWeaponIndex = 1;
		}
		else
		{
			weapons = new Weapon[numWeapons];
			weapons[0] = new GrenadeWeapon(weaponLoadingTimeSeconds);
			attachWeaponAppearanceToShipAtLocation(1, weapons[0]);
			weapons[1] = new BurstGunWeapon(3);
			attachWeaponAppearanceToShipAtLocation(2, weapons[1]);
			weapons[2] = new PhaserWeapon();
			attachWeaponAppearanceToShipAtLocation(3, weapons[2]);
			for (int i = 3; i < weapons.Length; i++)
			{
				weapons[i] = new CannonWeapon(weaponLoadingTimeSeconds);
				// Attachment point names count from 1, so weapon i goes to point i + 1; for
				// example, slot 7 goes to WeaponAttachmentPoint8.
				attachWeaponAppearanceToShipAtLocation(i + 1, weapons[i]);
			}
			selectedWeaponIndex = 1;

		}
		// Slot 1 is selected first: the cannon in racing games, the burst gun otherwise.
		this.selectedWeapon = weapons[selectedWeaponIndex];

		
		// rocketStatus may not exist yet; that failure is only logged, and the weapon stays
		// selected locally.
		try {
			rocketStatus.setSelectedWeapon(selectedWeapon);
		} catch(NullReferenceException e) {
			Debug.Log("rocketstatus fail todo: "+e.Message);
		}
	}
	
	public void attachWeaponAppearanceToShipAtLocation(int attachmentPointIndex, Weapon weapon) {
		String attachmentPointName = "WeaponAttachmentPoint"+attachmentPointIndex;
		Transform weaponAttachmentPoint = null;
		// Searches only direct children, by exact name; if several match, the last one wins.
		for(int i = 0; i < transform.childCount; i++) {
			if(transform.GetChild(i).gameObject.name.Equals(attachmentPointName)) {
				weaponAttachmentPoint = transform.GetChild(i);
			}
		}
		if(weaponAttachmentPoint == null) throw new UnityException("Unable to find weapon attachment point");
		weapon.attachToShip(rigidbody, weaponAttachmentPoint);
	}
	
	
	private void changeToNextWeapon() {
		selectedWeaponIndex++;
		// Cycles through slots 0 to limit-1: with 8 weapons index 7 goes to 0, and in racing games
		// index 2 goes to 0.
		int limit = numWeapons;
		if (GlobalSettings.isRacingGame)
		{
			limit = 3;
		}
		if(selectedWeaponIndex >= limit) {
			selectedWeaponIndex = 0;
		}
		this.selectedWeapon = weapons[selectedWeaponIndex];

		// Unlike in createWeapons, this call has no guard, so rocketStatus must be set before a
		// weapon change.
		this.rocketStatus.setSelectedWeapon(selectedWeapon);
	}
	
	protected virtual void FixedUpdate() {

		// The outer branch runs in single-player or where this peer owns the network view, which
		// is the server because the server spawns the rockets. The inner check gives direct
		// control only to the server's own rocket; client-owned rockets on the server are driven
		// by the RPC handlers below.
		if(networkView.isMine || GlobalSettings.isSinglePlayerGame) {
			if(Network.player == playerWhoOwnsThisRocket || GlobalSettings.isSinglePlayerGame) {
				base.FixedUpdate(); // PlayerRocket code 
				// A weapon change takes priority, so in a step where both are pressed no shot is
				// fired.
				if(playerInput.wantsToChangeWeapon()) {
					changeToNextWeapon();
				} else if (playerInput.shootsMainWeapon()) { 
					selectedWeapon.createNewShot();
				}
			}
		} else {
			// On a client only the owner's copy reads input; other players' rockets just follow
			// the server's stream and the forwarded RPCs.
			if(Network.player == playerWhoOwnsThisRocket) { // client's own, to be controlled rocket
				// A dead rocket stops sending input and switches to the afterlife camera.
				if(this.rocketStatus != null && this.rocketStatus.getHealth() <= 0) {
					this.gotoAfterLifeCamera();
					return;
				}
				// Rotation and thrust are applied locally at once so the owner feels no network
				// delay. The same values go by RPC to every other peer, and the server's stream
				// later corrects any drift.
				if(playerInput.wantsToRotateLeft()) {
					float rotationSpeedAdjusted = playerInput.adjustAccordingToAcceloremeter(rotationSpeed);
					networkView.RPC("clientWantsToRotateShipLeft", RPCMode.Others, Network.player, rotationSpeedAdjusted);
					rotateShipLeft(rotationSpeedAdjusted);
				} else if(playerInput.wantsToRotateRight()) {
					float rotationSpeedAdjusted = playerInput.adjustAccordingToAcceloremeter(rotationSpeed);
					rotateShipRight(rotationSpeedAdjusted);
					networkView.RPC("clientWantsToRotateShipRight", RPCMode.Others, Network.player, rotationSpeedAdjusted);
				}
				if(playerInput.playerWantsToMoveForward()) { // move forward				
					networkView.RPC("clientWantsToMoveShipForward", RPCMode.Others, Network.player);
					moveShipForward(shipAccelerationSpeed);
					this.EngineFumes.Play ();
					EngineFlame.Play();
				}
				// Weapon changes and shots go only to the server, which holds the weapons; unlike
				// the branch above, both can be sent in the same step.
				if(playerInput.wantsToChangeWeapon()) {
					networkView.RPC("clientWantsAnotherWeapon", RPCMode.Server, Network.player);
				}
				if(playerInput.shootsMainWeapon()) {
					networkView.RPC("clientWantsToShoot", RPCMode.Server, Network.player);
				}
			}
		}
	}
	
	protected override void turboBoost() {
		if(turboBooster.nitroAvailable()) {
			this.EngineFumes.Play();
			this.turboBooster.doBoostingTo(this.rigidbody);
		}
	}
	
	
			
	
	
	/// <summary>
	/// Commands from the owning client, run on the peers that receive them; a call that names a
	/// player other than this rocket's owner is ignored.
	/// </summary>
	[RPC]
	public void clientWantsAnotherWeapon(NetworkPlayer player) {
		if(playerWhoOwnsThisRocket == player) {
			this.changeToNextWeapon();
		}
	}
	
	[RPC]
	public void clientWantsToShoot(NetworkPlayer player) {
		if(playerWhoOwnsThisRocket == player) {
			this.selectedWeapon.createNewShot();
		}
	}
	
	/// <summary>
	/// Server-to-client status updates: each one overwrites the client's copy in rocketStatus, and
	/// it throws if run on the server.
	/// </summary>
	[RPC]
	private void hitPointsChanged(float hitpoints) {
		if(Network.isServer) {
			throw new UnityException("this shouldn't happen!");
		}
		Debug.Log("Updating server's opinion about my hitpoints for rocket of player " + playerWhoOwnsThisRocket + ".");
		
		rocketStatus.hitPoints = hitpoints;
	}
	[RPC]
	private void remainingAmmunitionChanged(int ammunitionAmount) {
		if(Network.isServer) {
			throw new UnityException("this shouldn't happen!");
		}
		
		Debug.Log("Updating server's opinion about ammo remaining for rocket of player " + playerWhoOwnsThisRocket + ".");
		rocketStatus.setRemainingAmmunition(ammunitionAmount);
	}
	[RPC]
	private void weaponChanged(string newWeaponName) {
		if(Network.isServer) {
			throw new UnityException("this shouldn't happen!");
		}
		
		Debug.Log("Updating server's opinion about selected weapon for rocket of player " + playerWhoOwnsThisRocket + ".");
		rocketStatus.setSelectedWeaponName(newWeaponName);
	}

	void Update() {
		if (Network.isClient) {
			syncTime += Time.deltaTime;
			adjustShipAccordingToServersOpinion();
		}
	}
	
	[RPC]
	public void clientWantsToMoveShipForward(NetworkPlayer player) {
		if(playerWhoOwnsThisRocket == player) {
			this.moveShipForward(shipAccelerationSpeed);
			EngineFlame.Play ();
		}
	}
	
	[RPC]
	public void clientWantsToRotateShipLeft(NetworkPlayer player, float rotationSpeed) {
		if(playerWhoOwnsThisRocket == player) {
			rotateShipLeft (rotationSpeed);
		}
	}
	
	[RPC]
	public void clientWantsToRotateShipRight(NetworkPlayer player, float rotationSpeed) {
		if(playerWhoOwnsThisRocket == player) {
			rotateShipRight (rotationSpeed);
		}
	}
	
	void OnSerializeNetworkView (BitStream stream, NetworkMessageInfo info)
	{
		// Writing and reading must serialize the same four values in the same order: position,
		// rotation, velocity, angular velocity.
		Vector3 velocity = Vector3.zero;
		Quaternion rotation = Quaternion.identity;
		Vector3 position = Vector3.zero;
		Vector3 angularVelocity = Vector3.zero;
		if (stream.isWriting)
		{
			position = rigidbody.position;
			rotation = rigidbody.rotation;
			velocity = rigidbody.velocity;
			angularVelocity = rigidbody.angularVelocity;
			
			stream.Serialize(ref position); // rigidbody.position
			stream.Serialize(ref rotation); // rigidbody.rotation
			stream.Serialize(ref velocity); // rigidbody.velocity
			stream.Serialize(ref angularVelocity); // rigidbody.angularVelocity
		}
		else
		{
			stream.Serialize(ref position); // rigidbody.position
			stream.Serialize(ref rotation); // rigidbody.rotation
			stream.Serialize(ref velocity); // rigidbody.velocity
			stream.Serialize(ref angularVelocity); // rigidbody.angularVelocity
			
			// Restarts interpolation from the rocket's current state, which may include local
			// prediction, toward the server's reported state. The blend spans a time equal to the
			// gap since the previous packet.
			syncTime = 0f;
			syncDelay = Time.time - lastSynchronizationTime;
			lastSynchronizationTime = Time.time;
			
			syncStartPosition = rigidbody.position;
			syncStartRotation = rigidbody.rotation;
			syncStartVelocity = rigidbody.velocity;
			syncStartAngularVelocity = rigidbody.angularVelocity;
			
			syncEndPosition = position;
			syncEndRotation = rotation;
			syncEndVelocity = velocity;
			syncEndAngularVelocity = angularVelocity;
		}
	}
	
	void adjustShipAccordingToServersOpinion() {
		float howMuchToMove = 0f;
		// Fraction of the way from the start state to the end state: with packets 0.1 s apart and
		// 0.05 s since the last one, it is 0.5. A near-zero gap snaps to the end state instead of
		// dividing by it. Lerp and Slerp clamp the fraction at 1, so once syncDelay has passed the
		// rocket holds the reported state until the next packet.
		if(syncDelay < 0.0000001f) {
			howMuchToMove  = 1f;
		} else {
			howMuchToMove= syncTime / syncDelay;
		}
		rigidbody.MovePosition(Vector3.Lerp(syncStartPosition, syncEndPosition, howMuchToMove));
		rigidbody.MoveRotation(Quaternion.Slerp(syncStartRotation, syncEndRotation, howMuchToMove));
		rigidbody.velocity = Vector3.Lerp(syncStartVelocity, syncEndVelocity, howMuchToMove);
		rigidbody.angularVelocity= Vector3.Lerp(syncStartAngularVelocity, syncEndAngularVelocity, howMuchToMove); 
	}	
	
	[RPC]
	public void setOwner(NetworkPlayer player, string playerRocketTag) {
		Debug.Log("got rpc for setOwner. network.player = "+Network.player.ToString()+" player = "+player.ToString()
			+ " playerRocketTag =" + playerRocketTag);
		if(player == Network.player) { // this rocket is owned by the client that received this rpc
			this.setCameraToFollow(this.transform);
		}
		this.playerWhoOwnsThisRocket = player;
		// Clients get a placeholder status so the server's status RPCs have an object to update.
		if (Network.isClient && this.rocketStatus == null)
		{
			this.rocketStatus = new RocketStatus(10f, 10f);
		}
	}
	
	public NetworkPlayer getOwnerPlayer() {
		return this.playerWhoOwnsThisRocket;
	}
}
