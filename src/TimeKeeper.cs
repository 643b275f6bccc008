/*
 * Tracks a three-lap race against Time.time. startNewLap is called at each finish-line crossing:
 * the first call starts lap 1, and each later call closes the current lap, updates the best lap
 * time and opens the next lap. Two checkpoint listeners are registered in the constructor and
 * cleared on each crossing, so hasReachedMidwayPointOfPreviousLap reports whether both checkpoints
 * were entered since the last crossing. The best lap is also copied into GlobalSettings, and
 * raceFinished turns true once the third lap closes.
 */
using UnityEngine;

public class TimeKeeper {

    /// <summary>
    /// Latches a single notification from a checkpoint, and the flag stays set until reset is
    /// called, which startNewLap does at each crossing.
    /// </summary>
    private class CheckPointListener : CheckPointNotifierBehaviour.Listener
    {
        private bool isNotified;

        public CheckPointListener()
        {
            isNotified = false;
        }

        public void onCheckPointEntered()
        {
            isNotified = true;
        }

        public bool hasBeenNotified()
        {
            return isNotified;
        }

        public void reset()
        {
            isNotified = false;
        }
    }

    private CheckPointListener checkPoint1Listener = new CheckPointListener();
    private CheckPointListener checkPoint2Listener = new CheckPointListener();

    private const int numRaceLaps = 3;
    public bool firstRoundStartedEvent = false;

 
    // pitää käytännössä aina kirjaa siitä, että monesko kierros meneillään
    // pitää kirjaa kaikkien kierrosten ajoista
    // pitää kirjaa kierroksen alkuhetkestä
    // pitää kirjaa aiemmista ajoista ja siitä kumpi oli nopein
    private int currentLap;
    /// <summary>
    /// Both arrays are indexed by lap number minus one, so currentLap 1 maps to slot 0.
    /// </summary>
    private float[] lapStartTime;
    private float[] lapEndTime;
    /// <summary>
    /// Starts far above any real lap time, so the first completed lap always becomes the best.
    /// </summary>
    private float currentBestTime = 1e+12f;
    private bool raceFinished;
    private bool firstLapStarted = false;
    private Vector3 finishLinePosition;
 
    public TimeKeeper(Vector3 finishLinePositionFor3dAudio, CheckPointNotifierBehaviour checkPoint1, CheckPointNotifierBehaviour checkPoint2)
    {
        lapStartTime = new float[numRaceLaps];
        lapEndTime = new float[numRaceLaps];
        lapStartTime[0] = -10000000000.0f;

        raceFinished = false;
        firstLapStarted = false;
        
        finishLinePosition = finishLinePositionFor3dAudio;

        if (checkPoint1 != null)
        {
            checkPoint1.registerListener(checkPoint1Listener);
        }
        else
            Debug.Log("FIX the scene! Add checkpoint 1.");
 
        if (checkPoint2 != null)
        {
            checkPoint2.registerListener(checkPoint2Listener);
        }
        else
            Debug.Log("FIX the scene! Add checkpoint 2.");
 
    }
        
    public bool hasRaceStarted()
    {
        return firstLapStarted;
    }

    public bool isFirstLap()
    {
        return currentLap == 1;
    }

    public int getCurrentLap()
    {
        return currentLap;
    }

    public int getTotalLaps()
    {
        return numRaceLaps;
    }

    /// <summary>
    /// Lap is 1-based; for example, lap 2 reads slot 1 and returns its end time minus its start
    /// time.
    /// </summary>
    public float getLapTime(int lap)
    {
        if(lap < 1 || lap > numRaceLaps)
        {
            throw new UnityException("lap time request out of range, no such lap " + lap);
        }
        return lapEndTime[lap-1] - lapStartTime[lap-1];
    }

    public void startNewLap()
    {
        float nowTime = Time.time;

        if(firstLapStarted)
        {
            playNewLapStartedSound();
            
            lapEndTime[currentLap-1] = nowTime;
            
            // Example: the first crossing at 5 s and this one at 65 s give a lap time of 60 s,
            // which beats the initial best, so the best becomes 60 and lap 2 starts at 65.
            float thisLapTime = lapEndTime[currentLap-1] - lapStartTime[currentLap-1];
            if(thisLapTime < currentBestTime)
            {
                currentBestTime = thisLapTime;
                GlobalSettings.bestLapTimeOfLastFinishedRace = currentBestTime;
            }

            currentLap++;

            // After the third lap closes currentLap is 4, and returning here skips the checkpoint
            // reset and records no further lap start.
            if (currentLap > numRaceLaps)
            {
                raceFinished = true;
                GlobalSettings.bestLapTimeOfLastFinishedRace = currentBestTime;
                return;
            }
            else // currentLap <= numRaceLaps
            {
                lapStartTime[currentLap-1] = nowTime;
            }
        }
        else
        {
            firstRoundStartedEvent = true;
            SfxHandler.getInstance().playSound(SfxHandler.getInstance().finishLineEntered);
            firstLapStarted = true;
            currentLap = 1;
            lapStartTime[currentLap-1] = nowTime;
        }

        // Clearing both listeners makes the checkpoint check start over for the lap just begun.
        checkPoint1Listener.reset();
        checkPoint2Listener.reset();
    }

    public bool isRaceFinished()
    {
        return raceFinished;
    }

    public void playRaceEndedSound()
    {
        SfxHandler.getInstance().playSound(SfxHandler.getInstance().raceCompleted);
    }

    public void playNewLapStartedSound()
    {
        SfxHandler.getInstance().playSound(SfxHandler.getInstance().applause);
    }

    /// <summary>
    /// True only when both checkpoints have been entered since the last finish-line crossing, or
    /// since construction if there has been none.
    /// </summary>
    public bool hasReachedMidwayPointOfPreviousLap()
    {
        if (checkPoint1Listener.hasBeenNotified() && checkPoint2Listener.hasBeenNotified())
        {
            return true;
        }
        else
            return false;
    }

    public float getLapStartTime()
    {
        return lapStartTime[currentLap - 1];
    }

    public float getBestLapTime()
    {
        return currentBestTime;
    }
}
