/*
 * Times a rocket's laps across this trigger and raises race events. Awake builds a TimeKeeper from
 * the line's position and the two checkpoints found by name, and OnTriggerEnter reacts only to a
 * collider named "Mesh_Rocket". The first crossing starts the race. Later crossings close a lap
 * only once the TimeKeeper reports the previous lap's midway point, which ends the race or goes on
 * to the next lap. initializeGhostFlightTime must run before the ghost can be sent off.
 */
using UnityEngine;

public class FinishLineBehaviour : MonoBehaviour
{
    public delegate void OnFirstRoundStartedEvent(string trackName);
    public event OnFirstRoundStartedEvent OnFirstRoundStarted;

    public delegate void OnRoundEndedEvent(float lapTime);
    public event OnRoundEndedEvent OnRoundEnded;

    public delegate void OnLastRoundStartedEvent();
    public event OnLastRoundStartedEvent OnLastRoundStarted;

    private TimeKeeper timeKeeper;
    private GhostFlyer ghostFlyer;
    private float ghostLapTime;

    void Awake()
    {
        timeKeeper = new TimeKeeper(transform.position, findCheckPoint("CheckPoint1"), findCheckPoint("CheckPoint2"));
    }

    private CheckPointNotifierBehaviour findCheckPoint(string checkPointName)
    {
        GameObject checkPoint = GameObject.Find(checkPointName);
        if (checkPoint == null)
        {
            // With no object of that name, the TimeKeeper gets null for that checkpoint.
            return null;
        }
        return checkPoint.GetComponent<CheckPointNotifierBehaviour>();
    }

    public TimeKeeper getTimeKeeper()
    {
        return timeKeeper;
    }

    public static bool isPlayer(Collider collider)
    {
        // Matched by object name alone, not by tag or component.
        return collider.gameObject.name == "Mesh_Rocket";
    }

    public void initializeGhostFlightTime()
    {
        float bestTime = new RaceEndedBehaviour.HighScoreHandler().getBestTime(GlobalSettings.currentTrack);
        // A value at or above noBestTimeIndicator means no stored best, so ghostFlyer stays null
        // and sendGhostOff does nothing.
        if (bestTime < RaceEndedBehaviour.HighScoreHandler.noBestTimeIndicator)
        {
            GameObject ghost = GameObject.Find("GhostObject");
            if (ghost != null)
            {
                ghostFlyer = ghost.GetComponent<GhostFlyer>();
                ghostLapTime = bestTime;
            }
        }
    }

    private void sendGhostOff()
    {
        if (ghostFlyer != null)
        {
            ghostFlyer.startGhostFlyer(ghostLapTime);
        }
    }

    void OnTriggerEnter(Collider otherCollider)
    {
        if (!isPlayer(otherCollider))
        {
            return;
        }

        if (!timeKeeper.hasRaceStarted())
        {
            // The first crossing only opens the first lap; no lap time is reported yet.
            timeKeeper.startNewLap();
            if (OnFirstRoundStarted != null)
            {
                OnFirstRoundStarted(GlobalSettings.currentTrack);
            }
            sendGhostOff();
        }
        else if (!timeKeeper.isRaceFinished() && timeKeeper.hasReachedMidwayPointOfPreviousLap())
        {
            // The lap number is taken before startNewLap, so getLapTime reports the lap just
            // crossed.
            int finishedLap = timeKeeper.getCurrentLap();
            timeKeeper.startNewLap();
            if (OnRoundEnded != null)
            {
                OnRoundEnded(timeKeeper.getLapTime(finishedLap));
            }

            if (timeKeeper.isRaceFinished())
            {
                // The training grounds go back to the start menu instead of the results screen;
                // return skips the last-lap event and the ghost.
                timeKeeper.playRaceEndedSound();
                if (GlobalSettings.currentTrack == "Track_TrainingGrounds")
                {
                    LevelLoader.getInstance().loadLevelNow("RacingStartMenuScene");
                }
                else
                {
                    LevelLoader.getInstance().loadLevelNow("RaceEndedScene");
                }
                return;
            }

            // With three laps, this fires when the third lap begins.
            if (timeKeeper.getCurrentLap() == timeKeeper.getTotalLaps() && OnLastRoundStarted != null)
            {
                OnLastRoundStarted();
            }
            // The ghost is relaunched with the same stored best time on every lap.
            sendGhostOff();
        }
    }
}
