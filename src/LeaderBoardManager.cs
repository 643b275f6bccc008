/*
 * Wraps Unity's Social API, backed by Google Play Games, to authenticate, show leaderboards and
 * report race times. A PlayerPrefs flag can turn the whole feature off, and every public entry
 * point returns early when it is off. loadingInProgress is shared between Start and
 * showLeaderboard and marks an authentication in flight. A second one is not started while it is
 * set. Scores go to the Play Games id that androidNamesMapping assigns to a name built from the
 * prefix, track and ship, so setupAndroid must be called before any per-track call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LeaderBoardManager : SingletonGameObjectMonoBehaviour<LeaderBoardManager>
{
    /* ---- cross platform --- */
    public delegate void VoidFunction();
    /// <summary>
    /// True only while an Authenticate call started by this class has not yet called back.
    /// </summary>
    private bool loadingInProgress = false;
    public bool globalLeaderBoardsEnabled = true;


    /* --- platform specific --- */
    public float timeToGiveGameCenterForRankUpdate = 2.65f;
    public float gameCenterWaitDotInterval = 0.9f;
    public bool authenticateOnStart = true;
    string iosLeaderBoardName;
    /// <summary>
    /// Set in the inspector; Start copies it into the static leaderBoardPrefix.
    /// </summary>
    public string iosLeaderBoardPrefix;
    protected static string leaderBoardPrefix;

    /* --- platform specific - only one at a time --- */
    /* --- ios --- */
    [Serializable]
    class CavaIosLeaderBoardInfo
    {
        public string track;
        public string ship;

        private bool localUserScoreHasBeenLoaded;
        private ILeaderboard board;

        private string iosLeaderBoardPrefix;

        public void setIosLeaderBoardPrefix(string prefix)
        {
            iosLeaderBoardPrefix = prefix;
        }
    }
    /// <summary>
    /// Holds per-track board info objects.
    /// </summary>
    CavaIosLeaderBoardInfo[] iosLeaderBoards;

    /* --- android --- */
    List<VoidFunction> executionQueue;
    /// <summary>
    /// Raised by sendCancelRequestToLoadsWaitAndThen while it waits.
    /// </summary>
    bool requestCancelLoads = false;
    LeaderBoardNameMapping[] androidNamesMapping;

    public bool userIsLoggedIn()
    {
        return Social.localUser.authenticated;
    }

    // Use this for initialization
    void Start ()
    {
        // Stored value 1 means enabled. A missing key counts as enabled, and any other stored
        // value disables all leaderboard calls.
        if (PlayerPrefs.HasKey("globalLeaderBoardsEnabled"))
        {
            globalLeaderBoardsEnabled = PlayerPrefs.GetInt("globalLeaderBoardsEnabled") == 1;
        }
        else
        {
            globalLeaderBoardsEnabled = true;
        }

        if (!globalLeaderBoardsEnabled) return;

        // Authenticates automatically only in the start menu and race-ended scenes.
        if (Application.loadedLevelName != "RacingStartMenuScene" 
            && Application.loadedLevelName != "RaceEndedScene") return;

        if (loadingInProgress) return;

        leaderBoardPrefix = iosLeaderBoardPrefix;

        if (authenticateOnStart)
        {
            // Casting Social.Active requires Play Games to be the active social platform.
            loadingInProgress = true;
            ((GooglePlayGames.PlayGamesPlatform)Social.Active).Authenticate((bool success) =>
            {
                loadingInProgress = false;
            });
        }
    }

    public void OnShowLeaderBoard()
    {
        if (!globalLeaderBoardsEnabled) return;

        if (Social.localUser.authenticated)
            Social.ShowLeaderboardUI();
    }


    /// <summary>
    /// Raises requestCancelLoads and waits one frame. If the user is not authenticated, it polls up
    /// to 100 times at 0.1 s, about 10 s, and then ends without running function. Otherwise it
    /// waits up to ten 0.1 s steps while a load is in progress, then runs function either way and
    /// lowers the flag.
    /// </summary>
    public IEnumerator sendCancelRequestToLoadsWaitAndThen(VoidFunction function)
    {
        if (!globalLeaderBoardsEnabled) yield break; // well

        requestCancelLoads = true;
        yield return null;
        if (!Social.localUser.authenticated)
        {
            for (int i = 0; i < 100; i++)
            {
                if (Social.localUser.authenticated)
                {
                    break;
                }

                yield return new WaitForSeconds(0.1f);
            }
            yield break;
        }


        for (int i = 0; i < 10; i++)
        {
            if (loadingInProgress)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        function();
        requestCancelLoads = false;
    }

    /// <summary>
    /// If an authentication is already in flight and the user is not signed in, this does nothing.
    /// After a successful sign-in it calls itself again, which then takes the authenticated branch
    /// and opens the UI.
    /// </summary>
    public void showLeaderboard()
    {
        if (!globalLeaderBoardsEnabled) return;

        if (Social.localUser.authenticated)
        {
            if (loadingInProgress)
            {
                this.StartCoroutine(sendCancelRequestToLoadsWaitAndThen(() =>
                {
                    Social.ShowLeaderboardUI();
                }));
            }
            else
            {
                Social.ShowLeaderboardUI();
            }
        }
        else
        {
            if (!loadingInProgress)
            {
                loadingInProgress = true;
                ((GooglePlayGames.PlayGamesPlatform)Social.Active).Authenticate((bool success) =>
                {
                    loadingInProgress = false;

                    if (success && Social.localUser.authenticated)
                    {
                        showLeaderboard();
                    }
                }
                );
            }

        }
        
    }

    /* --- android --- */
    /*
     * Mapping player prefs ids to google play ids
     */
    private string getLeaderBoardId(string trackName, string shipName)
    {
        // Builds names like prefix + ".oval.expert" and looks them up in the mapping given to
        // setupAndroid. A name with no match falls back to the default id.
        string leaderBoard = iosLeaderBoardPrefix + "." + trackName.ToLower() + "." + shipName;
        foreach (LeaderBoardNameMapping map in androidNamesMapping)
        {
            if (map.gameCenterName == leaderBoard)
            {
                return map.playServicesName;
            }
        }
        return "YOUR_DEFAULT_LEADERBOARD_ID"; // return something which leads to training grounds on gpa if a bug occurs.
    }

    public void setupAndroid(LeaderBoardNameMapping[] leaderBoardNamesMapping)
    {
        androidNamesMapping = leaderBoardNamesMapping;
    }

    public void showLeaderBoardForCurrentTrack()
    {
        if (!globalLeaderBoardsEnabled) return;

        // The training track has no board of its own and opens the general leaderboard UI.
        if (GlobalSettings.currentTrack == "Track_TrainingGrounds")
        {
            Social.ShowLeaderboardUI();
            return;
        }

        // currentTrack must be one of trackLevelNames, since an id of -1 cannot index trackNames.
        string trackName = GlobalSettings.trackNames[GlobalSettings.getTrackId(GlobalSettings.currentTrack)];

        string shipName = GlobalSettings.getSelectedRocketName();
        ((GooglePlayGames.PlayGamesPlatform)Social.Active).ShowLeaderboardUI(getLeaderBoardId(trackName, shipName));
    }

    /* --- cross platform again --- */
    public void OnReportScore()
    {
        // Reports the constant score to iosLeaderBoardName and ignores the result.
        if (Social.localUser.authenticated)
        {
            long myScore = 9999991148;
            Social.ReportScore(myScore, iosLeaderBoardName, (bool success) =>
            {
            });
        }
    }

    /* --- android version --- */
    public void reportTimeAndUpdateRankAsync(string currentTrack, int selectedRocket, 
        float newBestTime, GuiTextureLabelDrawer rankLabel, string rankLabelTextPrefix)
    {
        // When not signed in, it only starts authentication and returns, and this time is not
        // reported. Times are sent in whole milliseconds, for example 42.567 s becomes 42567. The
        // label is cleared on success and shows "No connection" on failure.
        if (!globalLeaderBoardsEnabled) return;

        int trackId = GlobalSettings.getTrackId(currentTrack);
        string trackName = GlobalSettings.trackNames[trackId];

        string shipName;
        if (Social.localUser == null || !Social.localUser.authenticated)
        {
            Social.localUser.Authenticate((bool success) =>
            {
            });
            return;
        }
        if (Social.localUser.authenticated)
        {
            if (selectedRocket == 0)
            {
                shipName = "beginner";
            }
            else if (selectedRocket == 1)
            {
                shipName = "skilled";
            }
            else if (selectedRocket == 2)
            {
                shipName = "expert";
            }
            else
            {
                shipName = string.Empty;
            }
            long timeInMilliseconds = Mathf.RoundToInt(newBestTime * 1000);

            Social.ReportScore(timeInMilliseconds, getLeaderBoardId(trackName, shipName), (bool success) =>
            {
                if (success)
                {
                    rankLabel.setText(string.Empty);
                    

                }
                else
                {
                    rankLabel.setText("No connection");
                }
            });
        }
        else
        {
            rankLabel.setText("Rank: no connection");
        }        
    }
     

    /* --- android version --- */
    IEnumerator showADotAndThen2DotsAfterHalfSecondAnd3DotsAfterHalfSecond(
        GuiTextureLabelDrawer rankLabel, string rankLabelTextPrefix)
    {
        // Waits one frame, then appends one, two and three dots, spaced by
        // gameCenterWaitDotInterval (0.9 s by default).
        yield return null;
        rankLabel.setText(rankLabelTextPrefix + ".");
        yield return new WaitForSeconds(gameCenterWaitDotInterval);
        rankLabel.setText(rankLabelTextPrefix + "..");
        yield return new WaitForSeconds(gameCenterWaitDotInterval);
        rankLabel.setText(rankLabelTextPrefix + "...");
    }

    /* --- android version --- */
    IEnumerator afterXSecondsStartCoroutine(
        IEnumerator function, float timeToWait)
    {
        // Runs the given coroutine to completion after the delay.
        yield return new WaitForSeconds(timeToWait);
        yield return this.StartCoroutine(function);
    }

    /* --- android version --- */
    public void updateRankTo(
        GuiTextureLabelDrawer menuTimeRankLabel, string prefix, string sceneName)
    {
        // sceneName must be in trackLevelNames for the track lookup.
        if (!globalLeaderBoardsEnabled) return;

        int trackId = GlobalSettings.getTrackId(sceneName);
        string trackName = GlobalSettings.trackNames[trackId];

        string shipName = GlobalSettings.getSelectedRocketName();

        StartCoroutine(waitForOtherLoadsToFinishAndLoadRank(getLeaderBoardId(trackName, shipName), prefix, menuTimeRankLabel));
    }


    /* --- cross platform --- */
    public IEnumerator waitForOtherLoadsToFinishAndLoadRank(
        string leaderBoardName, string prefix, GuiTextureLabelDrawer label)
    {
        // Only sets the label to the part of prefix before "Rank", for example "Best 12.34 Rank:"
        // gives "Best 12.34 ". A prefix without "Rank" clears the label.
        if (!globalLeaderBoardsEnabled) yield break;

        int index = prefix.IndexOf("Rank");
        label.setText(index < 0 ? string.Empty : prefix.Substring(0, index));
        yield break;
    }

    public static LeaderBoardManager getInstance()
    {
        return (LeaderBoardManager)instance;
    }
}
