/*
 * Applies an impulse along a rigidbody's local up axis and limits boosts to one per five seconds.
 * After a boost, it raises OnBoostLoaded once the reload time has passed. nitroAvailable both
 * checks and records the boost time, so a true result counts as spending the charge.
 */
using UnityEngine;

public class TurboBooster : MonoBehaviour 
{
    public float boostAcceleration = 15000f;

    private const float nitroReloadTime = 5f;

    private bool alreadyNotified = true;

    public delegate void OnBoostLoadedEvent();
    public event OnBoostLoadedEvent OnBoostLoaded;
    
    /// <summary>
    /// Starts one reload time in the past, so a boost is available from time 0.
    /// </summary>
    private float previousNitroTime = -1 * (nitroReloadTime);

    public void doBoostingTo(Rigidbody rigidbody)
    {
        rigidbody.AddRelativeForce(Vector3.up * boostAcceleration, ForceMode.Impulse);
        alreadyNotified = false;
    }

    public bool nitroAvailable()
    {
        // a check to prevent nitroflooding
        if (Time.time - previousNitroTime > nitroReloadTime)
        {
            previousNitroTime = Time.time;
            return true;
        }
        return false;
    }

    private void Update()
    {
        if (alreadyNotified == true)
        {
            return;
        }


        // Fires once per boost: doBoostingTo clears the flag and this sets it again.
        if (Time.time - previousNitroTime > nitroReloadTime && (alreadyNotified == false))
        {
            alreadyNotified = true;
            if (OnBoostLoaded != null)
            {
                OnBoostLoaded();
            }
        }
    }

    public void resetNitroAmount()
    {
        // For any time t at or after 0, t - (-10) exceeds 5, so the next nitroAvailable call
        // succeeds.
        previousNitroTime = -10.0f;
    }
}
