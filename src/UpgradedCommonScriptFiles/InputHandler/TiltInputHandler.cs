/*
 * Implements RocketInputHandler for tilt controls, but every query throws a UnityException rather
 * than returning a value.
 */
using UnityEngine;

public class TiltInputHandler : RocketInputHandler
{
    
    public float getXAcceleration()
    {
        throw new UnityException("TODO");
    }

    public bool wantsToRotateLeft()
    {
        throw new UnityException("TODO");
    }

    public bool wantsToRotateRight()
    {
        throw new UnityException("TODO");
    }

    public bool playerWantsToMoveForward()
    {
        throw new UnityException("TODO");
    }

    public bool playerWantsToUseNitro()
    {
        throw new UnityException("TODO");
    }
}
