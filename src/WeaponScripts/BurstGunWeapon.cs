/*
 * A Weapon that fires 30 laser shots per trigger, each offset and pushed along a random direction
 * in the shot's local x-y plane. It starts with 500 rounds and uses the controller's burst-gun
 * appearance.
 */
using UnityEngine;

public class BurstGunWeapon : Weapon
{
    private const int burstSize = 30;

    public BurstGunWeapon(float loadingTime_)
    {
        loadingTime = loadingTime_;
        ammunition = Weapon.getController().LaserPrefab;
        appearancePrefab = Weapon.getController().BurstGunAppearancePrefab;
        remainingAmmunition = 500;
        weaponName = "Burst gun";
    }

    public override void createNewShot()
    {
        if (isAllowedToShoot())
        {
            for (int i = 0; i < burstSize; i++)
            {
                Rigidbody shotClone = instantiateNewShotAtSpawnPointWithShipVelocity();

                // The z component is dropped and y made non-negative, so the spread covers the
                // positive-y half of the local plane. A point near the z axis gives a near-zero
                // offset, which normalizes to no force.
                Vector3 randomSpreadOff = Random.onUnitSphere;
                randomSpreadOff.z = 0.0f;
                randomSpreadOff.y = Mathf.Abs(randomSpreadOff.y);
                
                shotClone.rigidbody.MovePosition(shotClone.rigidbody.position + (shotClone.rigidbody.rotation) * (randomSpreadOff * 2.0f));                

                Vector3 forceDirection = randomSpreadOff.normalized;
                shotClone.AddRelativeForce(forceDirection * 1000.0f);
                // Ammunition is reduced once per shot, thirty times per burst.
                reduceAmmunition();
            }
            // The shooting time is stamped once, after the whole burst, not per shot.
            latestShootingTime = Time.time;
        }
    }
}
