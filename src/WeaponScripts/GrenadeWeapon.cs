/*
 * Implements a grenade launcher: each shot spawns a grenade and pushes it forward, and a coroutine
 * on the shared weapon controller explodes it after countDownTime seconds. The explosion scatters
 * fragments taken from a fixed pool of fifty Rigidbodies, created on the first explosion either
 * locally or through Network.Instantiate depending on the game mode. Fragments are never
 * destroyed; destroyFragment parks them deactivated at a far-off holding position so they can be
 * handed out again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrenadeWeapon : Weapon
{
    private const int numberOfFragments = 50;
    
    private Rigidbody fragment;
    private float countDownTime = 3.0f;
    /// <summary>
    /// Filled lazily by createFragmentPool, and an empty first slot signals that the pool has not
    /// been built yet.
    /// </summary>
    private Rigidbody[] grenadeFragmentPool = new Rigidbody[numberOfFragments];
    /// <summary>
    /// Next slot to hand out, wrapping to 0 after the last; with fifty fragments per explosion,
    /// each explosion takes the entire pool and reclaims any fragments still flying from an earlier
    /// one.
    /// </summary>
    private int nextFragmentIndex;
    
    public GrenadeWeapon(float loadingTime_)
    {
        loadingTime = loadingTime_;
        ammunition = Weapon.getController().GrenadePrefab;
        fragment = Weapon.getController().FragmentPrefab.rigidbody;
        appearancePrefab = Weapon.getController().GrenadeAppearancePrefab;
        if(appearancePrefab == null)
            Debug.Log("kranaatin appearance ei toiminut!");
        weaponName = "Grenade launcher";
        remainingAmmunition = 10;
    }

    /// <summary>
    /// Far-off point where inactive pooled fragments are kept out of play.
    /// </summary>
    private static Vector3 invisibleItemsHoldingArea = new Vector3(99999f, 99999f, 0);

    public override void createNewShot()
    {
        if (isAllowedToShoot())
        {
            Rigidbody shotCloneRigidBody = instantiateNewShotAtSpawnPointWithShipVelocity();
            applyInitialForceTo(shotCloneRigidBody, 10.0f);
            reduceAmmunition();
            createGrenadeTimer(shotCloneRigidBody);
            latestShootingTime = Time.time;            
        }
    }

    private void createGrenadeTimer(Rigidbody shotClone)
    {
        Weapon.getController().StartCoroutine(delayedExplosion(shotClone));
    }

    // This method is used to fetch and claim a fragment from the pool. The fragments
    // are reused in turn, starting again from the first one after the last.
    private Rigidbody newFragmentFromPool(Vector3 position, Quaternion rotation)
    {
        if (grenadeFragmentPool[0] == null)
        {
            createFragmentPool();
        }

        if (nextFragmentIndex >= numberOfFragments)
            nextFragmentIndex = 0;
        Rigidbody fragment = grenadeFragmentPool[nextFragmentIndex];
        ++nextFragmentIndex;
        // Re-enables the fragment and turns collisions back on, undoing what destroyFragment and
        // createFragmentPool switched off.
        fragment.gameObject.SetActive(true);
        fragment.MovePosition(position);
        fragment.MoveRotation(rotation);
        fragment.detectCollisions = true;
        return fragment;
    }

    // convenience method to destroy fragments, which actually hides them
    public static void destroyFragment(Rigidbody fragment)
    {
        // Collisions are switched off and velocities zeroed before deactivating, so a reused
        // fragment carries no old motion into its next explosion.
        fragment.detectCollisions = false;
        fragment.MovePosition (invisibleItemsHoldingArea);
        fragment.MoveRotation(Quaternion.identity);
        fragment.velocity = Vector3.zero;
        fragment.angularVelocity = Vector3.zero;
        fragment.gameObject.SetActive(false);
    }

    private void createFragmentPool()
    {
        nextFragmentIndex = 0;
        Rigidbody fragmentClone;
        for (int i = 0; i < numberOfFragments; i++)
        {
            if (Weapon.getController().isSinglePlayerGame())
            {
                fragmentClone = Object.Instantiate(fragment, invisibleItemsHoldingArea, Quaternion.identity) as Rigidbody;
            }
            else
            {
                // In network games the fragments are spawned through Network.Instantiate in group
                // 5, so they are created on the other peers as well.
                fragmentClone = Network.Instantiate(fragment, invisibleItemsHoldingArea, Quaternion.identity, 5) as Rigidbody;
            }
            fragmentClone.detectCollisions = false;
            fragmentClone.velocity = Vector3.zero;
            fragmentClone.angularVelocity = Vector3.zero;
            fragmentClone.gameObject.name = "fragment";
            fragmentClone.gameObject.SetActive(false);
            grenadeFragmentPool[i] = fragmentClone;
        }
    }

    private IEnumerator delayedExplosion(Rigidbody shell)
    {
        yield return new WaitForSeconds(countDownTime);

        // Unity reports a destroyed object as null, so a grenade removed during the countdown
        // produces no explosion.
        if (shell == null)
        {
            yield break;
        }
        else
        {
            if (Network.isClient)
            {
                Debug.Log("//////// client is trying to instantiate fragments!!!! ///////////");
            }
            for (int i = 0; i < numberOfFragments; i++)
            {

                // Zeroing z keeps the scatter in the XY plane, and the remaining vector is at most
                // unit length, so fragments appear up to 3 units from the grenade and get an
                // outward impulse of 5 along the normalized direction.
                Vector3 randomDisplacement = Random.onUnitSphere;
                randomDisplacement.z = 0.0f;

                Rigidbody shotClone = newFragmentFromPool(shell.transform.position + randomDisplacement * 3.0f, Quaternion.FromToRotation(shell.transform.position, randomDisplacement));
                if (shotClone == null)
                {
                    throw new UnityException("Shotclone failed to instantiate!");
                }

                Vector3 forceDirection = randomDisplacement.normalized;
                shotClone.rigidbody.AddForce(forceDirection * 5.0f, ForceMode.Impulse);
            }
            // The grenade is removed with the local or network destroy that matches the game mode.
            if (Weapon.getController().isSinglePlayerGame())
            {
                Object.Destroy(shell.gameObject);
            }
            else
            {
                Network.Destroy(shell.gameObject);
            }
        }
    }
}
