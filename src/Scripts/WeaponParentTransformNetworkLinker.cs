/*
 * Handles weapon RPCs on other peers' copies of a weapon object: attaching the copy to the
 * matching mount point under the ship, and starting the phaser beam visual.
 */
using System.Collections;
using UnityEngine;

public class WeaponParentTransformNetworkLinker : MonoBehaviour
{
	[RPC]
	void RPCLinkToParent(string mountPath, NetworkViewID rootID, Vector3 lPos, Vector3 lEuler)
	{
		// The root is found by its network view ID, and the wait runs as a coroutine on the object
		// named GameController.
		var rootPoint = NetworkView.Find(rootID).transform;
		Debug.Log("Got SyncMount for " + mountPath + " on object " + rootPoint.gameObject.name);
		GameObject gameController = GameObject.Find("GameController");
		GameControllerBehaviour controller = gameController.GetComponent<Behaviour>() as GameControllerBehaviour;
		
		controller.StartCoroutine(DoMount(mountPath, rootPoint, lPos, lEuler));
	}

	//needed to avoid the gfx hook not being added to hierarchy yet
	IEnumerator DoMount (string mountPath, Transform rootPoint, Vector3 lPos, Vector3 lEuler)
	{
		Transform mountPoint = rootPoint.transform.Find(mountPath);
		// Polls every half second until the path resolves; if it never does, the weapon stays
		// unparented and polling goes on.
		while (mountPoint == null)
		{
			Debug.Log("Mount point didn't exist yet");
			yield return new WaitForSeconds(0.5f);
			mountPoint = rootPoint.transform.Find(mountPath);
		}
		
		Debug.Log("TODO: should be mounting weapon with mountpath: "
		          +mountPath+" with rootpoint: "
		          +rootPoint+" with mountpoint: "
		          +mountPoint);
		// Sets the parent first, then the local angles and position, so the pose is relative to
		// the mount.
		transform.parent = mountPoint;
		transform.localEulerAngles = lEuler;
		transform.localPosition = lPos;
		
		Debug.Log("aaa) transformparent was set mountpoint: "+mountPoint);
		
	}
	
	[RPC]
	void createPhaserEffect(NetworkViewID phaserViewId, NetworkViewID shotCloneViewId) {
		try {
			GameObject phaserGameObject = NetworkView.Find(phaserViewId).gameObject;
			GameObject shotCloneGameObject = NetworkView.Find(shotCloneViewId).gameObject;
			if(phaserGameObject == null) throw new UnityException("unable to find phaser's game object based on network view: "+phaserViewId);
			if(shotCloneGameObject == null) throw new UnityException("unable to find phaser's game object based on network view: "+shotCloneViewId);
			// The beam's start time is this peer's receive time, so its half second counts from
			// arrival. Lookup failures that raise UnityException are logged and dropped.
			PhaserWeapon.createHalfSecondHitTimerForRPCClient(phaserGameObject, shotCloneGameObject, Time.time);
		} catch(UnityException) {
			Debug.Log("rpc problems... ignoring.");
		}
	}
}
