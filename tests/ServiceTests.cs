/*
 * Checks leaderboards, ads, quitting and audio through the log, audio and sound lines the engine
 * prints and through saved prefs. raceEndedBoard sets the finished-race fields in GlobalSettings,
 * loads RaceEndedScene and taps its leaderboard button. Each caller picks the board through the
 * rocket it passes.
 */
using UnityEngine;
using Xunit;

// Leaderboards, ads and exit, music and sound.
public class ServiceTests : GameTest
{
    // The race-ended screen of a race on the Oval with this best lap and rocket; its leaderboard button's output.
    private static string raceEndedBoard(float bestLap, int rocket)
    {
        // The track is always the Oval: rocket 0 reports to board_oval_beginner and rocket 1 to
        // board_oval_skilled, as the tests below show.
        GlobalSettings.currentTrack = "Track_2_Oval";
        GlobalSettings.selectedRocket = rocket;
        GlobalSettings.bestLapTimeOfLastFinishedRace = bestLap;
        start("RaceEndedScene");
        return play("tap 870 650", "run 1");
    }

    [Fact]
    public void theMenuSignsInAndShowsTheBoardsAndARaceReportsItsBestToItsBoard()
    {
        installed();
        start("RacingStartMenuScene");
        // The tap at 80,80 writes leaderboard output to the log.
        Assert.Contains("log: leaderboard ", play("tap 80 80", "run 1"));
        play("tap 200 480", "wait 0.5");
        play(threeLaps);
        Assert.Equal("RaceEndedScene", Application.loadedLevelName);
        // Scores are whole milliseconds, so a 6.5 s lap is reported as 6500.
        int ms = Mathf.RoundToInt(GlobalSettings.bestLapTimeOfLastFinishedRace * 1000);
        Assert.Contains("log: leaderboard board_oval_beginner: best " + ms + "\n", play("run 20", "tap 870 650", "run 1"));
        string menu = play("tap 425 650", "wait 0.5");
        // The menu shows the last race's time to two decimals, followed by a space.
        Assert.Contains("gui label \"Time: " + GlobalSettings.bestLapTimeOfLastFinishedRace.ToString("0.00") + " \"", menu);
        noExceptions();
    }

    [Fact]
    public void aRaceReportsToTheBoardOfItsTrackAndRocket()
    {
        installed();
        Assert.Contains("board_oval_skilled: best 6500\n", raceEndedBoard(6.5f, 1));
        noExceptions();
    }

    [Fact]
    public void leaderboardsTurnedOffInSettingsHideTheButtonsAndReportNothing()
    {
        installed();
        start("RacingStartMenuScene");
        // Leaderboards are switched off in the settings menu opened at 940,80, and then the main
        // menu returns.
        play("tap 940 80", "wait 0.5", "ui LeaderBoardsToggle off", "ui MainMenuButton", "run 5");
        string menu = play("tap 80 80", "run 1");
        Assert.DoesNotContain("Btn_LeaderBoard", menu);
        Assert.DoesNotContain("log: leaderboard", menu);
        noExceptions();
        string ended = raceEndedBoard(5f, 0);
        Assert.DoesNotContain("Btn_LeaderBoard", ended);
        Assert.Contains("gui label \"Time: 5.00\"", play("tap 425 650", "wait 0.5"));
        noExceptions();

        play("tap 940 80", "wait 0.5", "ui LeaderBoardsToggle on", "ui MainMenuButton", "run 5");
        string boards = play("tap 80 80", "run 1");
        Assert.Contains("log: leaderboard board_oval_beginner", boards);
        // After switching back on, the 5 s race run while they were off was never reported.
        Assert.DoesNotContain("best 5000", boards);

        // The next launch starts with leaderboards off: no sign-in at all.
        PlayerPrefs.SetInt("globalLeaderBoardsEnabled", 0);
        PlayerPrefs.Save();
        EngineLoop.reset();
        start("RacingStartMenuScene");
        raceEndedBoard(4f, 0);
        // Even a race-ended screen with its board tap leaves the local user unauthenticated.
        Assert.False(Social.localUser.authenticated);
    }

    [Fact]
    public void theFirstExitShowsTheInterstitialByItsChanceAndLaterExitsQuitQuickly()
    {
        EngineLoop.loadFirstScene("ExitGameScene");
        // A likelihood of 100 removes chance, so the first exit shows the ad.
        find<ShowGoogleAdsInterstitial>("ShowGoogleAdsInterstitial").showAdLikelihoodPercentage = 100f;
        Assert.Contains("log: interstitial ad: shown", play("wait 4.9"));
        Assert.False(EngineLoop.quitRequested);
        // Quitting waits until about 5 seconds: it has not happened at 4.9 and has by 5.1.
        play("wait 0.2");
        Assert.True(EngineLoop.quitRequested);

        // After reset the scene runs as a later exit: no ad even at 100, and the quit comes
        // between 1.4 and 1.6 seconds.
        EngineLoop.reset();
        EngineLoop.loadFirstScene("ExitGameScene");
        find<ShowGoogleAdsInterstitial>("ShowGoogleAdsInterstitial").showAdLikelihoodPercentage = 100f;
        string exit = play("wait 1.4");
        Assert.DoesNotContain("interstitial", exit);
        Assert.False(EngineLoop.quitRequested);
        play("wait 0.2");
        Assert.True(EngineLoop.quitRequested);
    }

    [Fact]
    public void musicFadesFromSceneToSceneAndTheRaceIsHeard()
    {
        installed();
        Assert.Contains("audio MusicPlayer mainMenuClip (0.8, loop)", start("RacingStartMenuScene", 1f));
        Assert.True(find<AudioListener>("AudioListener").enabled);
        // Loading the race for 0.7 seconds fades the menu music from 0.8 to a value from 0.1 up to
        // just under 0.8.
        string loaded = play("tap 200 480", "wait 0.7");
        Assert.Matches(@"audio MusicPlayer mainMenuClip \(0\.[1-7]\d*, loop\)", loaded);
        Assert.Contains("sound: rocketHitsTrack", loaded);
        string race = play("wait 2", "touch 0 800 400", "run 131");
        Assert.Contains("audio MusicPlayer flyingAroundClip (0.8, loop)", race);
        // The thruster sound plays at 1 while thrusting, fades after release and is gone within
        // 0.5 seconds.
        Assert.Contains("audio New Game Object thrusters (1)\n", race);
        Assert.Contains("sound: finishLineEntered", race);
        Assert.Matches(@"thrusters \(0\.\d+\)", play("release 0", "run 3"));
        Assert.DoesNotContain("thrusters", play("wait 0.5"));
        Assert.Contains("sound: applause", play("run 132", "touch 0 800 400", "run 155"));

        start("Track_Template_Gamma");
        Assert.Contains("sound: teleporting", play("touch 0 800 400", "run 200"));
        // Half a second into the race-ended screen the flying music is still fading; two seconds
        // later the end menu clip plays at 0.8.
        string ended = start("RaceEndedScene", 0.5f);
        Assert.Matches(@"audio MusicPlayer flyingAroundClip \(0\.[1-7]\d*, loop\)", ended);
        Assert.Contains("audio MusicPlayer endMenuClip (0.8, loop)", play("wait 2"));
        noExceptions();
    }

    [Fact]
    public void withMusicOffNoSceneStartsItAndAudioOffStopsItAndSilencesTheEffects()
    {
        installed();
        // Music off is saved before the menu loads, so neither the menu nor the race starts it,
        // while effects still sound.
        PlayerPrefs.SetInt("musicIsOn", 0);
        PlayerPrefs.Save();
        Assert.DoesNotContain("audio MusicPlayer", start("RacingStartMenuScene", 1.5f));
        string race = play("tap 200 480", "wait 3");
        Assert.Equal("Track_2_Oval", Application.loadedLevelName);
        Assert.DoesNotContain("audio MusicPlayer", race);
        Assert.Contains("sound: rocketHitsTrack", race);

        start("RacingStartMenuScene");
        // The tap at 700,80 turns music back on, and the tap at 820,80 turns all audio off,
        // silencing the music and the effects in both the menu and the race.
        Assert.Contains("audio MusicPlayer mainMenuClip (0.8, loop)", play("tap 700 80", "wait 1.5"));
        string silent = play("tap 820 80", "wait 1");
        Assert.Contains("Tgl_Music_Off off", silent);
        Assert.DoesNotContain("audio MusicPlayer", silent);
        Assert.DoesNotContain("sound:", play("tap 80 80", "run 1"));
        race = play("tap 200 480", "wait 0.5", "touch 0 800 400", "run 131");
        Assert.DoesNotContain("sound:", race);
        Assert.DoesNotContain("audio ", race);
        noExceptions();
    }
}
