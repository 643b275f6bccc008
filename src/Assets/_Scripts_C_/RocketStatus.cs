/*
 * Holds a rocket's hit points, weapon name and ammunition count, and mirrors changes to other
 * peers through RPCs when a NetworkView has been set. Until then every change stays local.
 * setSelectedWeapon registers this status with the weapon, so later ammunition changes come back
 * through onAmmunitionAmountChanged. setRemainingAmmunition and setSelectedWeaponName store values
 * without sending anything.
 */
using UnityEngine;
public class RocketStatus : AmmunitionAmountListener
{
	public RocketStatus(float initialHitPoints_ = 10, float maxHitPoints_ = 10)
	{
		hitPoints = initialHitPoints_;
		maxHitPoints = maxHitPoints_;
	}
	
	public void setType(Type rocketType)
	{
		type = rocketType;
	}
	
	public float getHealth()
	{
		return hitPoints;
	}
	
	/// <summary>
	/// Clamps at zero (4 minus 6 gives 0) and sends the clamped value to other peers.
	/// </summary>
	public void reduceHitpoints(float byHowMany)
	{
		hitPoints = hitPoints - byHowMany;
		if(hitPoints < 0) 
		{
			hitPoints = 0;
		}
		
		if(networkView != null)
		{
			networkView.RPC("hitPointsChanged", RPCMode.Others, hitPoints);
		}
	}
	
	/// <summary>
	/// Integer Random.Range excludes its maximum, so this adds 3 to 7, capped at maxHitPoints: 8
	/// plus 5 is 13, stored as 10. No RPC is sent here.
	/// </summary>
	public void increaseHitPoints()
	{
		hitPoints += Random.Range(3, 8);
		if(hitPoints > maxHitPoints)
		{
			hitPoints = maxHitPoints;
		}
	}
	
	public void setNetworkViewThatIsNotifiedAboutChanges(NetworkView networkView)
	{
		// The log reads the argument before it is stored, so a null argument throws here.
		Debug.Log("RocketStatus is starting to use networkview " + networkView.viewID + " of " + networkView.owner + " to notify about changes.");
		
		this.networkView = networkView;
	}
	
	public string getWeaponDescription()
	{
		if(selectedWeaponName == null)
		{
			return "No weapon";
		}
		return selectedWeaponName;
	}
	

	
	public void onAmmunitionAmountChanged(int remainingAmmunition)
	{
		// Skipping an unchanged count avoids resending the same value.
		if(this.remainingAmmunition != remainingAmmunition)
		{
			this.remainingAmmunition = remainingAmmunition;
			if(networkView != null)
			{
				networkView.RPC("remainingAmmunitionChanged", RPCMode.Others, remainingAmmunition);
			}
		}
	}
	
	public string getRemainingAmmunition()
	{
		return remainingAmmunition.ToString();
	}
	
	public void setSelectedWeapon(Weapon weapon)
	{
		selectedWeapon = weapon;
		selectedWeaponName = weapon.getWeaponName();
		remainingAmmunition = weapon.getRemainingAmmunition();
		
		// Later ammunition changes on this weapon arrive through onAmmunitionAmountChanged.
		selectedWeapon.setAmmunitionAmountListener(this);
		
		if(networkView != null)
		{
			networkView.RPC("weaponChanged", RPCMode.Others, selectedWeaponName);
			networkView.RPC("remainingAmmunitionChanged", RPCMode.Others, remainingAmmunition);
		}
	}
	
	public void setRemainingAmmunition(int ammunitionAmount)
	{
		remainingAmmunition = ammunitionAmount;
	}

	public void setSelectedWeaponName(string newWeaponName) 
	{
		selectedWeaponName = newWeaponName;
	}

	private NetworkView networkView;
	
	public enum Type
	{
		Human, LocalHuman, AI
	};
	private Type type;	
	
	public float hitPoints;
	public float maxHitPoints;
	public Weapon selectedWeapon;
	public string selectedWeaponName;
	private int remainingAmmunition = -666;
}
