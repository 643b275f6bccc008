/*
 * Exercises the splash, main menu, settings, first-install and back-key flows through the GameTest
 * helpers. start loads a scene and waits; play feeds commands to Program.execute and returns the
 * text screen. Assertions read that text, PlayerPrefs, GlobalSettings and
 * Application.loadedLevelName. Each test starts from the fresh engine and preferences file the
 * GameTest constructor prepares, and later steps rely on what earlier steps left behind.
 */
using UnityEngine;
using Xunit;

// The splash, the main menu, settings and first-install selections, the back key.
public class MenuTests : GameTest
{
    [Fact]
    public void splashPlaysTheLogoSoundStartsMenuMusicAndFadesIntoTheMainMenu()
    {
        // Waiting 0.1 seconds is run(ceil(0.1 / 0.02 - 0.0001)) = 5 frames, while the logo is
        // still on screen; the default 0.2 gives 10 frames.
        string splash = start("SplashScene", 0.1f);
        Assert.Contains("guitexture Logo Logo_NorthwindStudio", splash);
        Assert.Contains("sound: splashScreen", splash);
        string menu = play("wait 4");
        Assert.DoesNotContain("guitexture Logo", menu);
        Assert.Contains("gui button Btn_Track_Oval", menu);
        Assert.Contains("audio MusicPlayer mainMenuClip (0.8, loop)", menu);
        noExceptions();

        // Music turned off stays off from the next launch's splash on.
        play("tap 700 80", "run 1");
        // reset drops the cached preferences so they are read back from the file, but it leaves
        // GlobalSettings alone, so forcing musicIsOn back on means silence can only come from what
        // the game saved.
        EngineLoop.reset();
        GlobalSettings.musicIsOn = true;
        start("SplashScene");
        Assert.DoesNotContain("audio MusicPlayer", play("wait 5"));
    }

    [Fact]
    public void mainMenuShowsLocksAndTimesTurnsTheCarouselAndStartsAnOpenTrack()
    {
        // Without installed() the same track button leads to FreshInstallSelections, as the
        // first-install test checks.
        installed();
        bestTime("Track_2_Oval", 7.5f);
        string menu = start("RacingStartMenuScene");
        Assert.Contains("gui label \"Time: 7.50", menu);
        Assert.DoesNotContain("gui texture Lock [380,430", menu);
        Assert.Contains("gui texture Lock [690,430", menu);

        play("tap 770 270", "run 5");
        Assert.Equal(1, PlayerPrefs.GetInt("selectedRocket"));
        Assert.NotNull(GameObject.Find("Lock_Skilled"));
        Assert.Contains("You need to fly under / 8 seconds on Nudge", play("tap 200 480", "run 1"));
        Assert.DoesNotContain("gui modal window", play("tap 512 497", "run 2"));

        // A touch moved between two points and released turns the carousel back, returning the
        // stored selection to 0.
        play("touch 0 512 250", "touch 0 512 320", "release 0", "run 2");
        Assert.Equal(0, PlayerPrefs.GetInt("selectedRocket"));
        play("tap 820 80", "run 20");
        Assert.Equal(0, PlayerPrefs.GetInt("audioIsOn"));
        Assert.Equal(0, PlayerPrefs.GetInt("musicIsOn"));

        play("tap 200 480", "wait 0.5");
        Assert.Equal("Track_2_Oval", Application.loadedLevelName);
        Assert.Equal("Track_2_Oval", PlayerPrefs.GetString("currentTrack"));
        noExceptions();
    }

    [Fact]
    public void preferencesAreReadBackOnTheNextMenuLoad()
    {
        // The GameTest constructor left rocket 0 and the on-screen joystick, so 2 and tilt can
        // only come from these saved preferences.
        installed("tilt");
        PlayerPrefs.SetInt("selectedRocket", 2);
        PlayerPrefs.SetInt("audioIsOn", 0);
        PlayerPrefs.Save();
        string menu = start("RacingStartMenuScene");
        Assert.Equal(2, GlobalSettings.selectedRocket);
        Assert.Equal(PlayerInput.InputMode.tilt, GlobalSettings.inputMode);
        Assert.Contains("gui toggle Tgl_Audio_Off off", menu);
        // With rocket 2 selected, the lock message names a different track than it did for rocket
        // 1.
        Assert.Contains("You need to fly under / 8 seconds on A-Ring", play("tap 200 480", "run 1"));
    }

    [Fact]
    public void aFirstInstallGoesThroughTheSelectionsAndHelpAndSettingsOpenTheirScenes()
    {
        start("RacingStartMenuScene");
        play("tap 200 480", "wait 0.5");
        Assert.Equal("FreshInstallSelections", Application.loadedLevelName);

        installed();
        // start is called again without a reset, so the preferences saved by installed() carry
        // over into each later load.
        start("RacingStartMenuScene");
        play("tap 200 80", "wait 0.5");
        Assert.Equal("Track_TrainingGrounds", Application.loadedLevelName);
        start("RacingStartMenuScene");
        play("tap 940 80", "wait 0.5");
        Assert.Equal("SettingsMenu", Application.loadedLevelName);
    }

    [Fact]
    public void settingsChooseTheControlModeAndSensitivityAndSaveOnTheWayBack()
    {
        string settings = start("SettingsMenu");
        Assert.Contains("toggle OnScreenJoystickToggle on", settings);
        Assert.Contains("slider TiltSensitivitySlider 1 (not interactable)", settings);

        settings = play("ui OnScreenJoystickToggle off", "ui TiltToggle on");
        Assert.Equal(PlayerInput.InputMode.tilt, GlobalSettings.inputMode);
        Assert.Contains("slider JoystickSensitivitySlider 1 (not interactable)", settings);
        play("ui TiltSensitivitySlider 1.5", "ui LeaderBoardsToggle off", "ui MainMenuButton", "run 2");
        // These reads pass only because the settings are stored on the way back through
        // MainMenuButton.
        Assert.Equal("tilt", PlayerPrefs.GetString("inputMode"));
        Assert.Equal(1.5f, PlayerPrefs.GetFloat("tiltSensitivity"));
        Assert.Equal(0, PlayerPrefs.GetInt("globalLeaderBoardsEnabled"));
        Assert.Equal("RacingStartMenuScene", Application.loadedLevelName);
        noExceptions();
    }

    [Fact]
    public void firstInstallSelectionsContinueToTheChosenTrack()
    {
        GlobalSettings.currentTrack = "Track_Template_Beta";
        start("FreshInstallSelections");
        play("ui OnScreenJoystickToggle off", "ui ButtonsToggle on", "ui ContinueButton", "run 2");
        Assert.Equal("buttons", PlayerPrefs.GetString("inputMode"));
        Assert.Equal("Track_Template_Beta", Application.loadedLevelName);
    }

    [Fact]
    public void escapeLeavesTheMenuForTheExitSceneAndAnyOtherSceneForTheMenu()
    {
        installed();
        start("SettingsMenu");
        play("key Escape", "run 1");
        Assert.Equal("RacingStartMenuScene", Application.loadedLevelName);
        // Escape on the menu itself goes to the exit scene, not back to the menu.
        play("key Escape", "run 1");
        Assert.Equal("ExitGameScene", Application.loadedLevelName);

        // From a paused race the menu comes back running, and its track buttons race again.
        start("Track_2_Oval");
        // The tap pauses the race; leaving it with Escape must still load the menu and leave it
        // running for the next race.
        play("tap 979 50", "run 3", "key Escape", "run 1");
        Assert.Equal("RacingStartMenuScene", Application.loadedLevelName);
        play("tap 200 480", "wait 0.5");
        Assert.Equal("Track_2_Oval", Application.loadedLevelName);
    }
}
