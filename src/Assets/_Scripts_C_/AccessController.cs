/*
 * Decides whether levels and rockets are locked by comparing the best time recorded for a named
 * level against a limit. It also destroys the scene lock objects of rockets that are open.
 */
using System;
using UnityEngine;

public class AccessController : SingletonGameObjectMonoBehaviour<AccessController>
{
	[Serializable]
	public class Level
	{
		public string name;
		public string basedOnTimeOfLevel;
		public float timeLimit;
	}

	[Serializable]
	public class Rocket
	{
		public string basedOnTimeOfLevel;
		public float timeLimit;
		public string lockName;
	}

	public Level[] levels;
	public Rocket[] rockets;

	public static AccessController getInstance()
	{
		return (AccessController)instance;
	}

	public bool isLocked(string level)
	{
		foreach(Level currentLevel in levels)
		{
			// Only the first entry with a matching name counts. A level with no entry is never
			// locked.
			if(currentLevel.name == level)
			{
				// The level stays locked while the best time is above the limit, so reaching a
				// time at or under the limit unlocks it.
				return isBestTimeAbove(currentLevel.basedOnTimeOfLevel, currentLevel.timeLimit);
			}
		}
		return false;
	}

	public bool isLocked(int rocket)
	{
		// An index past the configured rockets counts as locked, so rockets without an entry are
		// never open.
		if(rocket >= rockets.Length)
		{
			return true;
		}
		// A rocket with no level to be timed against is always open.
		if(string.IsNullOrEmpty(rockets[rocket].basedOnTimeOfLevel))
		{
			return false;
		}
		return isBestTimeAbove(rockets[rocket].basedOnTimeOfLevel, rockets[rocket].timeLimit);
	}

	public void destroyRocketLocksForOpenRockets()
	{
		for(int i = 0; i < rockets.Length; i++)
		{
			if(!isLocked(i) && !string.IsNullOrEmpty(rockets[i].lockName))
			{
				GameObject rocketLock = GameObject.Find(rockets[i].lockName);
				if(rocketLock != null)
				{
					Destroy(rocketLock);
				}
			}
		}
	}

	private bool isBestTimeAbove(string track, float timeLimit)
	{
		return new RaceEndedBehaviour.HighScoreHandler().getBestTime(track) > timeLimit;
	}
}
