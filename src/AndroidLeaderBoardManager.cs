/*
 * Activates the Google Play Games platform and passes the inspector-assigned leaderboard name
 * mappings to LeaderBoardManager. Both steps are skipped in the TrackCommon scene. Awake does this
 * setup unconditionally. Start, only when global leaderboards are enabled, activates again,
 * authenticates the local user, repeats the setup and reports a fixed score to the first mapped
 * leaderboard. Progress, including results from the asynchronous callbacks, is appended to
 * debugText.
 */
using UnityEngine;
using GooglePlayGames;

public class AndroidLeaderBoardManager : MonoBehaviour
{

    public LeaderBoardNameMapping[] leaderBoardNamesMapping;

    private string debugText;


    void Awake()
    {
        if (Application.loadedLevelName.Equals("TrackCommon"))
        {
            return;
        }

        if (debugText == null)
        {
            debugText = string.Empty;
        }

        debugText += "Awaking play games services. ";
        PlayGamesPlatform.Activate();

        LeaderBoardManager.getInstance().setupAndroid(this.leaderBoardNamesMapping);
    }

    // Use this for initialization
    void Start()
    {
        if (!LeaderBoardManager.getInstance().globalLeaderBoardsEnabled)
        {
            return;
        }

        if (Application.loadedLevelName.Equals("TrackCommon"))
        {
            return;
        }

        Debug.Log("|Starting play games services.");
        debugText += "|Starting play games services.";
        PlayGamesPlatform.Activate();
        debugText += "|About to authenticate to play games services.";
        Social.localUser.Authenticate((bool success) =>
        {
            debugText += "|Authenticate to play games services returned " + success;
        });

        LeaderBoardManager.getInstance().setupAndroid(this.leaderBoardNamesMapping);

        // Only element 0 is used; an empty mapping array makes this index throw.
        string leaderboardName = this.leaderBoardNamesMapping[0].playServicesName;
        debugText += "|Reporting score. ";
        // The reported value is 12000 * 60 * 10 = 7,200,000.
        Social.ReportScore(12000 * 60 * 10, leaderboardName, (bool success) =>
        {
            debugText += "|Reporting score returned " + success;
        });
    }
}
