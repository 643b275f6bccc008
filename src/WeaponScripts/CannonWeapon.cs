/*
 * A Weapon with laser shots, cannon appearance and 200 rounds, firing through the base class's
 * createNewShot.
 */
using UnityEngine;

public class CannonWeapon : Weapon
{
    public CannonWeapon(float loadingTime_)
    {
        loadingTime = loadingTime_;
        ammunition = Weapon.getController().LaserPrefab;
        appearancePrefab = Weapon.getController().CannonAppearancePrefab;
        remainingAmmunition = 200;
        weaponName = "Cannon";
    }
}
