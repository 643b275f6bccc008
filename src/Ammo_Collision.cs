/*
 * Handles a projectile's collision. A hit on the player costs it one hitpoint and leaves the
 * projectile alive, and a hit on other ammo is ignored. Anything else spawns the explosion prefab
 * and removes the projectile. In single-player the projectile is destroyed locally. In a networked
 * game only the server acts, sending a DestroyAmmo RPC so every peer removes its copy. Objects
 * named "fragment" are passed to GrenadeWeapon.destroyFragment instead of being destroyed
 * directly.
 */
using UnityEngine;

public class Ammo_Collision : MonoBehaviour
{
	public GameObject explosion;
	/// <summary>
	/// Static, so every projectile shares it; getController fills it on first use and reuses it
	/// afterwards.
	/// </summary>
	private static GameControllerBehaviour gameControllerBehaviour;

	void OnCollisionEnter(Collision collision)
	{
		try
		{
			// CompareTag throws UnityException for an undefined tag; the outer catch swallows it,
			// so the projectile still explodes.
			if (collision.gameObject.CompareTag("Player"))
			{
				for (int i = 0; i < collision.contacts.Length; i++)
				{
					ContactPoint contact = collision.contacts[i];
					Debug.DrawRay(contact.point, contact.normal, Color.white);
				}

				//get health controller of player rocket
				try
				{
					((PlayerRocketBehavior)collision.gameObject.GetComponents<MonoBehaviour>()[0]).rocketStatus.reduceHitpoints(1);
				}
				catch (System.NullReferenceException nullReferenceException)
				{

				}
				// Returning here skips the explosion and removal, so a projectile that hits the
				// player keeps existing.
				return;
			}
			else if (collision.gameObject.CompareTag("Ammo"))
			{
				// Ammo hitting ammo neither explodes nor is removed.
				return;

			}
			else if (collision.gameObject.CompareTag("Dummy"))
			{
			}
		}
		catch (UnityException ex)
		{

		}

		Instantiate(explosion, transform.position, transform.rotation);
		// On a networked peer that is not the server, neither branch runs, so only the explosion
		// is spawned and removal waits for the server's RPC.
		if (getController().isSinglePlayerGame())
		{
			if (gameObject.name == "fragment")
			{
				Rigidbody fragmentRigidBody = gameObject.rigidbody;
				GrenadeWeapon.destroyFragment(fragmentRigidBody);
			}
			else
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}
		else if (Network.isServer)
		{
			if (gameObject.name == "fragment")
			{
				Rigidbody fragmentRigidBody = gameObject.rigidbody;
				GrenadeWeapon.destroyFragment(fragmentRigidBody);
			}
			else
			{

				if (gameObject == null)
				{
					Debug.Log("gameobject was null, maybe destroyed elsewhere?");
				}

				// Without a NetworkView the RPC cannot be sent, so the projectile is left in
				// place.
				if (gameObject.networkView == null)
				{
					//works if we launch a heavy rocket and the target is near the end of the boost zone, i.e. the target gets out of the zone while heavy is still flying
					Debug.Log("slow physics caused a ghost hit or something?!?!?!");
					return;
				}
				Debug.Log("destroying networkview id: " + gameObject.networkView.viewID);

				/*
				 * Destroy is very laggy for some reason... 
				 * */

				gameObject.networkView.RPC("DestroyAmmo", RPCMode.All);

			}
		}
	}

	/// <summary>
	/// Sent with RPCMode.All, so it runs on the server and on every client.
	/// </summary>
	[RPC]
	void DestroyAmmo()
	{
		Debug.Log("got rpc to destroy " + this.gameObject);
		UnityEngine.Object.Destroy(gameObject);
	}


	private GameControllerBehaviour getController()
	{
		if (gameControllerBehaviour != null)
		{
			return gameControllerBehaviour;
		}
		GameObject gameController = GameObject.Find("GameController");
		gameControllerBehaviour = (GameControllerBehaviour)gameController.GetComponent<Behaviour>();
		return gameControllerBehaviour;
	}
}
