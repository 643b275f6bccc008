/*
 * Checks the unlock, best-time, lap, screen-layout and input rules by calling the game's classes
 * directly, mostly without loading a scene. Tests that need AccessController or the time keeper
 * call Scenes.singletons() first. Touches, tilt, waits and trigger messages come from EngineLoop.
 * Results are read from return values, PlayerPrefs or the printed screen.
 */
using UnityEngine;
using Xunit;

// The rules that unlocks, times, laps and controls rest on, through the game's own classes.
public class RulesTests : GameTest
{
    [Fact]
    public void tracksAndRocketsOpenByTheBestTimeOnTheTrackTheyAreBasedOn()
    {
        Scenes.singletons();
        AccessController access = AccessController.getInstance();
        // Before any best time, only the Oval and rocket 0 are open.
        Assert.True(access.isLocked("Track_Template_Beta"));
        Assert.False(access.isLocked("Track_2_Oval"));
        Assert.False(access.isLocked(0));
        Assert.True(access.isLocked(1));
        Assert.True(access.isLocked(3));

        // A best of 9 on the Oval keeps Beta shut and 7.5 opens it, so the threshold lies between
        // them; Alpha stays shut.
        bestTime("Track_2_Oval", 9f);
        Assert.True(access.isLocked("Track_Template_Beta"));
        bestTime("Track_2_Oval", 7.5f);
        Assert.False(access.isLocked("Track_Template_Beta"));
        Assert.True(access.isLocked("Track_Template_Alpha"));

        // The lock objects are found by name, so they are created here for
        // destroyRocketLocksForOpenRockets to act on.
        new GameObject("Lock_Skilled");
        new GameObject("Lock_Expert");
        // A best of 7 on Beta opens rocket 1 but not rocket 2.
        bestTime("Track_Template_Beta", 7f);
        Assert.False(access.isLocked(1));
        Assert.True(access.isLocked(2));
        access.destroyRocketLocksForOpenRockets();
        // Destroy takes effect at the end of a frame, so one frame runs before the lookups.
        EngineLoop.run(1);
        Assert.Null(GameObject.Find("Lock_Skilled"));
        Assert.NotNull(GameObject.Find("Lock_Expert"));
    }

    [Fact]
    public void bestTimesKeepTheLowestPerTrackAndPerRocketAndAreSaved()
    {
        RaceEndedBehaviour.HighScoreHandler scores = new RaceEndedBehaviour.HighScoreHandler();
        Assert.Equal(RaceEndedBehaviour.HighScoreHandler.noBestTimeIndicator, scores.getBestTime("Track_2_Oval"));
        // reportTime returns true only for a new lowest time: 9 is kept, 10 is not, and 8 replaces
        // 9.
        Assert.True(scores.reportTime("Track_2_Oval", 9f));
        Assert.False(scores.reportTime("Track_2_Oval", 10f));
        Assert.True(scores.reportTime("Track_2_Oval", 8f));
        // Per-rocket times are kept apart from the track's overall best, which stays 8.
        Assert.True(scores.reportShipSpecificTime("Track_2_Oval", "skilled", 12f));
        Assert.False(scores.reportShipSpecificTime("Track_2_Oval", "skilled", 13f));

        // Reloading prefs shows the times were saved, not only held in memory.
        PlayerPrefs.reload();
        Assert.Equal(8f, scores.getBestTime("Track_2_Oval"));
        Assert.Equal(12f, scores.getBestTime("Track_2_Oval", "skilled"));
        Assert.Equal(RaceEndedBehaviour.HighScoreHandler.noBestTimeIndicator, scores.getBestTime("Track_2_Oval", "beginner"));
        Assert.Equal(RaceEndedBehaviour.HighScoreHandler.noBestTimeIndicator, scores.getBestTime("Track_Template_Beta"));
    }

    [Fact]
    public void timeKeeperCountsThreeLapsThroughBothCheckPointsAndKeepsTheBest()
    {
        Scenes.singletons();
        CheckPointNotifierBehaviour first = new GameObject("CheckPoint1").AddComponent<CheckPointNotifierBehaviour>();
        CheckPointNotifierBehaviour second = new GameObject("CheckPoint2").AddComponent<CheckPointNotifierBehaviour>();
        // The collider's object is named Mesh_Rocket and is what each checkpoint receives in
        // OnTriggerEnter.
        Collider rocket = new GameObject("Mesh_Rocket").AddComponent<BoxCollider>();
        TimeKeeper keeper = new TimeKeeper(Vector3.zero, first, second);
        Assert.False(keeper.hasRaceStarted());

        // The first startNewLap starts the race; each later call closes a lap, and after the third
        // close the race is finished.
        keeper.startNewLap();
        Assert.True(keeper.hasRaceStarted());
        Assert.True(keeper.isFirstLap());
        float[] laps = { 5f, 4f, 6f };
        foreach (float lap in laps)
        {
            EngineLoop.wait(lap);
            EngineLoop.send(first, "OnTriggerEnter", rocket);
            // Passing only the first checkpoint does not mark the midway point; the second one
            // does.
            Assert.False(keeper.hasReachedMidwayPointOfPreviousLap());
            EngineLoop.send(second, "OnTriggerEnter", rocket);
            Assert.True(keeper.hasReachedMidwayPointOfPreviousLap());
            keeper.startNewLap();
        }
        Assert.True(keeper.isRaceFinished());
        // Lap indices start at 1: laps of 5, 4 and 6 give getLapTime(2) = 4, which is also the
        // best.
        Assert.Equal(4f, keeper.getLapTime(2), 2);
        Assert.Equal(4f, keeper.getBestLapTime(), 2);
        Assert.Equal(4f, GlobalSettings.bestLapTimeOfLastFinishedRace, 2);
        Assert.Contains("sound: applause (1)", EngineLoop.screen());
    }

    [Theory]
    [InlineData(1024, 768, "[10,20 30x40]")]
    [InlineData(1136, 640, "[222,125 111x50]")]
    [InlineData(960, 640, "[480,320 240x160]")]
    public void menuRectsArePickedForTheScreenAspectAndScaled(int width, int height, string drawn)
    {
        // 4:3 draws rect, 16:9 draws rect_16by9_iphone56 and 3:2 draws rect_3by2_iphone4. Each is
        // scaled by width/2048 and height/1536, so at 1136x640 the rect 400,300 200x120 becomes
        // 222,125 111x50.
        Screen.width = width;
        Screen.height = height;
        MultiResolutionRect rects = new MultiResolutionRect();
        rects.rect = new Rect(20, 40, 60, 80);
        rects.rect_16by9_iphone56 = new Rect(400, 300, 200, 120);
        rects.rect_3by2_iphone4 = new Rect(1024, 768, 512, 384);
        MenuRenderer.getInstance().drawTexture(rects, Scenes.tex("Box"));
        Assert.Contains("gui texture Box " + drawn, EngineLoop.screen());
    }

    [Fact]
    public void onScreenJoystickSteersOnTheLeftThrustsOnTheRightAndBoostsUpwards()
    {
        PlayerInput input = PlayerInput.getInstance();
        input.setInputMode(PlayerInput.InputMode.onScreenJoystick);
        // The left touch only steers once it has moved, one frame later, from x 200 to x 100.
        EngineLoop.touch(0, 200, 600);
        Assert.False(input.wantsToRotateLeft());
        EngineLoop.run(1);
        EngineLoop.touch(0, 100, 600);
        Assert.True(input.wantsToRotateLeft());
        Assert.False(input.wantsToRotateRight());
        Assert.False(input.playerWantsToMoveForward());

        EngineLoop.touch(1, 800, 600);
        Assert.True(input.playerWantsToMoveForward());
        Assert.False(input.playerWantsToUseNitro());
        EngineLoop.run(1);
        // Moving the right-hand touch from y 600 to y 450 turns thrust into nitro.
        EngineLoop.touch(1, 800, 450);
        Assert.True(input.playerWantsToUseNitro());
    }

    [Fact]
    public void tiltTurnsByTheAccelerometerAndATouchThrustsOrBoosts()
    {
        PlayerInput input = PlayerInput.getInstance();
        input.setInputMode(PlayerInput.InputMode.tilt);
        EngineLoop.tilt(-0.5f);
        Assert.True(input.wantsToRotateLeft());
        EngineLoop.tilt(0.5f);
        Assert.True(input.wantsToRotateRight());
        EngineLoop.tilt(-1f);
        // Full left and full right give the same rotation speed value.
        float fullLeft = input.getModifiedRotationSpeedBasedOnDeviceAccelerometer();
        EngineLoop.tilt(1f);
        Assert.Equal(fullLeft, input.getModifiedRotationSpeedBasedOnDeviceAccelerometer());
        Assert.False(input.playerWantsToMoveForward());
        // A touch at x 800 thrusts, and a second touch at x 100 adds nitro.
        EngineLoop.touch(0, 800, 400);
        Assert.True(input.playerWantsToMoveForward());
        Assert.False(input.playerWantsToUseNitro());
        EngineLoop.touch(1, 100, 400);
        Assert.True(input.playerWantsToUseNitro());
    }
}
