/*
 * Base class for ship weapons. It is a plain class, not a component, so its coroutines and lookups
 * go through the game controller. attachToShip creates the weapon's visible object under the ship;
 * in multiplayer, SyncMount sends the mount path so other peers parent their copy the same way.
 * createNewShot checks ammunition and reload time, spawns the ammunition prefab at the weapon
 * object's first child with the ship's velocity, pushes it forward, then counts ammunition down
 * and notifies the listener.
 */
using System;
using UnityEngine;

public abstract class Weapon {
	/// <summary>
	/// Set from the weapon object's first child on each spawn; PhaserWeapon's beam loop reads it
	/// afterwards.
	/// </summary>
	protected Transform spawn;
	protected GameObject ammunition;
	
	protected GameObject appearancePrefab;
	protected GameObject weaponGameObject;
	protected string weaponName;
	/// <summary>
	/// Starts at 0 unless set, and isAllowedToShoot refuses any shot at 0 or below.
	/// </summary>
	protected int remainingAmmunition;
	
	protected float loadingTime = 0.5f;
	/// <summary>
	/// Taken when the weapon is built, so even the first shot must wait out loadingTime.
	/// </summary>
	protected float latestShootingTime = Time.time;
	protected Rigidbody shipRigidBody;
	private AmmunitionAmountListener ammunitionAmountListener;
	
	
	// Use this for initialization
	protected Weapon() {
	}
	
	public void setAmmunitionAmountListener(AmmunitionAmountListener listener) {
		ammunitionAmountListener = listener;
	}
        
        public void setTransformParent(Transform mountPoint, Vector3 lPos, Vector3 lEuler)
        {
            // Reparenting onto the same mount is skipped so the current local pose is kept. The
            // parent is set before the local angles and position so that those values are relative
            // to the mount.
            if(this.weaponGameObject.transform.parent == mountPoint)
            {
                Debug.Log("skipping double parenting");
                return;
            }
            Debug.Log("not skipping");
            this.weaponGameObject.transform.parent = mountPoint;
			this.weaponGameObject.transform.localEulerAngles = lEuler;
			this.weaponGameObject.transform.localPosition = lPos;
        }
	
	
	private void SyncMount()
	{
		// Only the peer that owns the ship's network view announces the mount; OthersBuffered also
		// reaches peers that join later.
		if(this.weaponGameObject.transform.parent.gameObject.networkView.isMine)
		{
			string path = GetMountPath();
			NetworkViewID rootID = this.weaponGameObject.transform.root.networkView.viewID;
			if(this.weaponGameObject.networkView != null)
			{
				this.weaponGameObject.networkView.RPC("RPCLinkToParent", RPCMode.OthersBuffered, path, rootID, 
													  this.weaponGameObject.transform.localPosition, 
													  this.weaponGameObject.transform.localEulerAngles);
			}
			else
			{
				Debug.Log("weapon prefab might be missing networkview!!! remember to add the sync script as well.");
			}
		}
	}
	
	private string GetMountPath()
	{
		string retval = string.Empty;
		// Builds the path from the weapon's parent up to, but not including, the root. For
		// Root/Body/Mount it yields "Body/Mount", which Transform.Find on the root resolves again;
		// a parent that is itself the root gives an empty path.
		for(Transform t = this.weaponGameObject.transform.parent; t.parent != null; t = t.parent)
		{
			retval = t.name + "/" + retval;
		}
		return retval.Trim("/".ToCharArray());
	}
	
	public void attachToShip(Rigidbody shipRigidbody_, Transform weaponAttachmentPoint) {
		GameObject prefabClone;
		if (GlobalSettings.isSinglePlayerGame)
		{
			prefabClone = UnityEngine.Object.Instantiate(getAppearancePrefab(),
			                                                      weaponAttachmentPoint.position,
			                                                      weaponAttachmentPoint.rotation) as GameObject;
			// The clone is parented to the ship, not to the attachment point, so it keeps the
			// point's pose only as an offset from the ship.
			prefabClone.transform.parent = shipRigidbody_.transform;
			this.weaponGameObject = prefabClone;
			shipRigidBody = shipRigidbody_;
		} else {
			this.weaponGameObject = Network.Instantiate(getAppearancePrefab(),
			                                                      weaponAttachmentPoint.position,
			                                                      weaponAttachmentPoint.rotation,
			                                                      0) as GameObject;
			// This parenting happens only on this peer, so SyncMount tells the others.
			this.weaponGameObject.transform.parent = shipRigidbody_.transform;
			this.shipRigidBody = shipRigidbody_;
			SyncMount();
		}
	}
	public void setParent(Rigidbody shipRigidbody_) {
		this.weaponGameObject.transform.parent = shipRigidbody_.transform;
		this.shipRigidBody = shipRigidbody_;
		
	}

	public void setRemainingAmmunition(int howMany) {
		remainingAmmunition = howMany;
		if(ammunitionAmountListener != null) {
			ammunitionAmountListener.onAmmunitionAmountChanged(howMany);
		}
	}

	
	public virtual void createNewShot() {
		if(isAllowedToShoot()) {
			Rigidbody shotClone = instantiateNewShotAtSpawnPointWithShipVelocity();
			if(shotClone == null) return;
			applyInitialForceTo(shotClone, 20f);
			reduceAmmunition();
			latestShootingTime = Time.time;
		}
	}

	protected virtual void applyInitialForceTo(Rigidbody shotClone, float force) {
		// The impulse acts along the shot's local up axis, which matches the spawn point's up
		// because the shot takes the spawn point's rotation.
		shotClone.rigidbody.AddRelativeForce(Vector3.up * force, ForceMode.Impulse);
	}

	protected virtual void reduceAmmunition() {
		remainingAmmunition--;
		if(ammunitionAmountListener != null) {
			ammunitionAmountListener.onAmmunitionAmountChanged(remainingAmmunition);
		}
	}

	protected virtual Boolean isAllowedToShoot() {
		if(remainingAmmunition <= 0) {
			return false;
		}
		
		float currentTime = Time.time;
		// With loadingTime 0.5 and a last shot at 3.0, a shot at 3.4 or exactly 3.5 is refused and
		// one at 3.6 is allowed.
		if(currentTime - latestShootingTime <= loadingTime) {
			return false;
		}
		return true;
	}
	
	protected Rigidbody instantiateNewShotAtSpawnPointWithShipVelocity() {
		Rigidbody shotClone = instantiateNewShotAtSpawnPoint().rigidbody;
		shotClone.velocity = shipRigidBody.velocity;
		return shotClone;
	}
	
	protected GameObject instantiateNewShotAtSpawnPoint() {
		spawn = this.weaponGameObject.transform.GetChild(0);
		if(spawn == null) {
			Debug.Log("Shotspawn on nulli!!!");
			throw new UnityException("Shotspawn is null, did the weapon have a spawnpoint as child?");
		}
		GameObject shotClone;
		if(getController().isSinglePlayerGame()) {
			shotClone = UnityEngine.Object.Instantiate(ammunition,
			                                                    spawn.position,
			                                                    spawn.rotation) as GameObject;
		} else {
			shotClone = Network.Instantiate(ammunition,
			                                                    spawn.position,
			                                                    spawn.rotation,
			                                                    4) as GameObject;
		}
		if(shotClone == null) {
			throw new UnityException("Shotclone failed to instantiate!");
		}
		
		return shotClone;
	}

	public GameObject getAppearancePrefab() {
		if(appearancePrefab == null) {
			appearancePrefab = getController().DefaultWeaponAppearancePrefab;
		}
		return appearancePrefab;
	}
	
	protected static GameControllerBehaviour getController() {
		return FindableGameObjectBehaviour<GameControllerBehaviour>.getInstance();
	}
	
	public String getWeaponName() {
		return weaponName;
	}
	

	public int getRemainingAmmunition() {
		return remainingAmmunition;
	}

}
