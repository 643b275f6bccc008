using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a fresh engine with its own preferences file and the game's global settings as after install.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A fresh file per test, so saved preferences never leak from one test into the next.
    /// </summary>
    private readonly string prefsFile = Path.Combine(Path.GetTempPath(), "cava-test-" + Guid.NewGuid().ToString("N") + ".prefs");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PREFS", prefsFile);
        Environment.SetEnvironmentVariable("CAVA_MASTERSERVER", prefsFile + ".hosts");
        // Scenes are registered before reset, which keeps registrations but clears every scene
        // object.
        Scenes.registerAll();
        EngineLoop.reset();
        // A fixed seed makes random choices repeat from run to run.
        UnityEngine.Random.seed(7);
        GlobalSettings.isSinglePlayerGame = GlobalSettings.isServerGame = GlobalSettings.isClientGame = GlobalSettings.isRacingGame = false;
        GlobalSettings.audioIsOn = GlobalSettings.musicIsOn = GlobalSettings.ghostIsOn = true;
        GlobalSettings.selectedRocket = 0;
        GlobalSettings.currentTrack = GlobalSettings.currentTrackAfterFreshInstall;
        GlobalSettings.inputMode = PlayerInput.InputMode.onScreenJoystick;
        GlobalSettings.tiltSensitivity = GlobalSettings.joystickSensitivity = GlobalSettings.buttonsSensitivity = 1f;
        GlobalSettings.bestLapTimeOfLastFinishedRace = 0;
        // previousLevel is static and would keep the last test's level index. The first
        // OnLevelWasLoaded of a test could then be skipped as a repeat.
        typeof(MusicPlayer).GetField("previousLevel", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
        // The rockets' shared frame counter, which times their world look-ahead, starts at 0 as in a fresh launch.
        typeof(PlayerRocketBehavior).GetField("frame", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
    }

    public void Dispose()
    {
        EngineLoop.reset();
        // File.Delete gives no error when a test never wrote these files.
        File.Delete(prefsFile);
        File.Delete(prefsFile + ".hosts");
    }

    // Preferences as a player who has been through the first-install selections has them.
    protected static void installed(string inputMode = "onscreenjoystick")
    {
        PlayerPrefs.SetString("inputMode", inputMode);
        // Saved to the file so the values survive a later EngineLoop.reset, which rereads
        // preferences from it.
        PlayerPrefs.Save();
    }

    protected static void bestTime(string track, float time, string ship = null)
    {
        RaceEndedBehaviour.HighScoreHandler scores = new RaceEndedBehaviour.HighScoreHandler();
        scores.reportTime(track, time);
        scores.reportShipSpecificTime(track, ship ?? "beginner", time);
    }

    // Three laps on a track: thrust up through the finish line and both checkpoints, fall back through the finish line.
    protected static readonly string[] threeLaps = {
        "touch 0 800 400", "run 131", "release 0", "run 160", "touch 0 800 400", "run 155", "release 0", "run 160",
        "touch 0 800 400", "run 155", "release 0", "run 160", "touch 0 800 400", "run 60", "release 0", "run 10" };

    protected static string start(string scene, float seconds = 0.2f)
    {
        EngineLoop.loadFirstScene(scene);
        // The default 0.2 s waits ceil(0.2 / 0.02 − 0.0001) = 10 frames.
        EngineLoop.wait(seconds);
        return EngineLoop.screen();
    }

    protected static string play(params string[] commands)
    {
        foreach (string command in commands) Program.execute(command.Split(' '));
        return EngineLoop.screen();
    }

    protected static void noExceptions()
    {
        Assert.DoesNotContain(EngineLoop.log, line => line.StartsWith("Exception"));
    }

    protected static T find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
}
