/*
 * Implements the RocketInputHandler queries for an on-screen joystick; all five methods throw when
 * called, four with a UnityException.
 */
using UnityEngine;
using System;

public class OnScreenJoystickInputHandler : RocketInputHandler
{
	
	public float getXAcceleration ()
	{
		throw new UnityException ("TODO");
	}

	public bool wantsToRotateLeft ()
	{
		throw new UnityException ("TODO");
	}

	public bool wantsToRotateRight ()
	{
		throw new UnityException ("TODO");
	}

	public bool playerWantsToMoveForward ()
	{
		throw new UnityException ("TODO");
	}

	public bool playerWantsToUseNitro ()
	{
		throw new NotImplementedException ();
	}
}
