/*
 * Fires a continuous beam for half a second instead of spawning projectiles. The first shot
 * creates one beam object, and later shots reactivate it. A coroutine on the game controller,
 * needed because Weapon is not a MonoBehaviour, raycasts from the spawn point every physics step,
 * draws the beam to the hit point and spawns explosions there. In multiplayer an RPC makes the
 * other peers run a visual-only copy of that loop.
 */
using System;
using System.Collections;
using UnityEngine;

class PhaserWeapon : Weapon {

	private float startedFiringTime = 0f;
	private bool isFiring = false;
	private GameObject shotClone = null;
	private GameObject phaserShotPrefab;
	
	public PhaserWeapon() : base() {
		isFiring = false;
		shotClone = null;
		this.phaserShotPrefab = Weapon.getController().phaserPrefab;
		this.appearancePrefab = Weapon.getController().phaserAppearancePrefab;
		weaponName = "Phaser";
	}

	public override void createNewShot() {
		// Ignored while a beam is active; this override skips the base ammunition and reload
		// checks.
		if(!isFiring) {
			if(shotClone == null) {
				// The base spawn code instantiates the ammunition field, so it is pointed at the
				// beam prefab first. The call also sets spawn, which the beam loop later reads.
				this.ammunition = phaserShotPrefab;
				shotClone = instantiateNewShotAtSpawnPoint();
			}
			shotClone.gameObject.SetActive(true);
			this.startedFiringTime = Time.time;
			isFiring = true;
			createHalfSecondHitTimer();
		}
	}
	
	private void createHalfSecondHitTimer() {
		Weapon.getController().StartCoroutine(timerEvent(0.5f));
		if(!Weapon.getController().isSinglePlayerGame()) {
			weaponGameObject.networkView.RPC("createPhaserEffect", RPCMode.Others, weaponGameObject.networkView.viewID, shotClone.gameObject.networkView.viewID);
		}
	}
	
	public static void createHalfSecondHitTimerForRPCClient(GameObject clientPhaserWeaponGameObject, GameObject shotCloneGameObject, float startedFiringTime) {
		Weapon.getController().StartCoroutine(timerEventForRPC(0.5f, clientPhaserWeaponGameObject, shotCloneGameObject, startedFiringTime));
	}
	
	private static IEnumerator timerEventForRPC(float howLongToFire, GameObject clientPhaserWeaponGameObject, GameObject _shotClone, float _startedFiringTime) {
		GameObject explosion = Weapon.getController().phaserExplosion;
		Transform _spawn = clientPhaserWeaponGameObject.transform.GetChild(0);
		if(_spawn == null) throw new UnityException("Client's shotspawn is null!");
		
		LineRenderer lineRenderer = _shotClone.GetComponent<LineRenderer>();
		lineRenderer.enabled = true;
  
		
		float currentTime = Time.time;
		// Loops while less than howLongToFire has passed: a beam started at 10.0 runs until
		// Time.time reaches 10.5. The start time comes from the receiving peer's own clock.
		while (currentTime - howLongToFire < _startedFiringTime) {
			RaycastHit hit;
			bool hitSomething = Physics.Raycast(_spawn.position, _spawn.up, out hit);
			lineRenderer.SetPosition(0, _spawn.position);
			// With no hit, the line collapses onto the spawn point and nothing is visible.
			lineRenderer.SetPosition(1, hitSomething ? hit.point : _spawn.position);
			if(hitSomething) UnityEngine.Object.Instantiate(explosion, hit.point, Quaternion.FromToRotation(hit.point, _spawn.position));
			currentTime = Time.time;			
			yield return new WaitForFixedUpdate();
		}

		// Only the renderer is toggled here; the beam object itself stays active.
		lineRenderer.enabled = false;
	}
	
	private IEnumerator timerEvent(float howLongToFire) {
		GameObject explosion = Weapon.getController().phaserExplosion;
		
		float currentTime = Time.time;
		while (currentTime - howLongToFire < this.startedFiringTime) {
			RaycastHit hit;
			bool hitSomething = Physics.Raycast(spawn.position, spawn.up, out hit);
			LineRenderer lineRenderer = shotClone.GetComponent<LineRenderer>();
			lineRenderer.SetPosition(0, spawn.position);
			lineRenderer.SetPosition(1, hitSomething ? hit.point : spawn.position);
			if(hitSomething) UnityEngine.Object.Instantiate(explosion, hit.point, Quaternion.FromToRotation(hit.point, spawn.position));
			currentTime = Time.time;
			if(hitSomething) inflictDamageOn(hit.collider.gameObject);
			reduceShipBattery();
			yield return new WaitForFixedUpdate();
		}
		isFiring = false;
		shotClone.gameObject.SetActive(false);
	}
	
	
	private void reduceShipBattery() {
	}
	
	
	private void inflictDamageOn(GameObject gameObject) {
	}
}
