/*
 * Plays the racing scenes through the engine's command strings and checks the screen text they
 * return, along with live objects, settings and saved prefs. bestTime seeds a track's best lap
 * before a scene starts. GlobalSettings fields set before loading RaceEndedScene are judged on
 * that screen as the finished race. rocket() and status() search again on each call, so they
 * follow scene reloads.
 */
using UnityEngine;
using Xunit;

// The race, pause and restart, crashes, the race-ended screen and the track extras.
public class RaceTests : GameTest
{
    /// <summary>
    /// Needs a loaded race scene whose rocket has spawned, and returns the first Player-tagged
    /// object.
    /// </summary>
    private static GameObject rocket() { return GameObject.FindGameObjectWithTag("Player"); }

    private static RocketStatus status() { return rocket().GetComponent<PlayerRocketBehavior>().rocketStatus; }

    [Fact]
    public void threeLapsThroughTheCheckPointsEndTheRaceAndKeepTheBestLap()
    {
        string race = start("Track_2_Oval");
        Assert.Contains("text GuiTextTime \"     Go!\"", race);
        // Holding touch 0 at 800,400 for 131 frames carries the rocket over the start line.
        Assert.Contains("text FlyingText \"Race started\"", play("touch 0 800 400", "run 131"));
        // Coasting, thrusting for 155 frames and coasting again makes one lap, so the counter
        // reads 2/3 and a best time exists.
        string secondLap = play("release 0", "run 160", "touch 0 800 400", "run 155", "release 0", "run 160");
        Assert.Contains("text GuiTextLap \"Lap: 2/3\"", secondLap);
        Assert.Contains("text GuiTextBestTime \"Best: ", secondLap);
        // Two more cycles finish the third lap and load RaceEndedScene; the last thrust lasts only
        // 60 frames.
        play("touch 0 800 400", "run 155", "release 0", "run 160", "touch 0 800 400", "run 60", "release 0", "run 10");
        Assert.Equal("RaceEndedScene", Application.loadedLevelName);
        Assert.InRange(GlobalSettings.bestLapTimeOfLastFinishedRace, 3f, 8f);
        // The best lap is saved under Oval_besttime, the track's short name rather than its scene
        // name.
        Assert.Equal(GlobalSettings.bestLapTimeOfLastFinishedRace, PlayerPrefs.GetFloat("Oval_besttime"));
        noExceptions();
    }

    [Fact]
    public void aLapCountsOnlyAfterBothCheckPointsAndTheGhostFliesTheBestLap()
    {
        bestTime("Track_2_Oval", 5f);
        // Even with a stored best lap, the ghost's animator only appears after the start line is
        // crossed.
        Assert.DoesNotContain("animator", start("Track_2_Oval"));
        Assert.Contains("animator GhostObject Ghost_Oval speed 2.00", play("touch 0 800 400", "run 60", "release 0", "run 150"));
        // The keeper is read from the FinishLineBehaviour on Maalilippu.
        TimeKeeper keeper = find<FinishLineBehaviour>("Maalilippu").getTimeKeeper();
        Assert.True(keeper.hasRaceStarted());
        Assert.Equal(1, keeper.getCurrentLap());
        play("touch 0 800 400", "run 131", "release 0", "run 250");
        Assert.Equal(2, keeper.getCurrentLap());
    }

    [Fact]
    public void everyControlModeTurnsAndThrustsAndNitroBoostsOncePerReload()
    {
        GlobalSettings.inputMode = PlayerInput.InputMode.tilt;
        start("Track_2_Oval", 1f);
        // Kept for the buttons run below, which restarts the same track and compares against this
        // spawn height.
        float height = rocket().transform.position.y;
        play("tilt -0.8", "run 20");
        Assert.True(rocket().transform.rotation.eulerAngles.z > 1f);
        Assert.True(Quaternion.Angle(Quaternion.identity, GameObject.Find("MeshParent").transform.localRotation) > 10f);
        // A two-frame touch at x 100 is the nitro; afterwards the rocket moves faster than 10.
        play("touch 1 100 400", "run 2", "release 1", "run 10");
        Assert.True(rocket().GetComponent<Rigidbody>().velocity.magnitude > 10f);
        play("wait 1.5");
        float falling = rocket().GetComponent<Rigidbody>().velocity.y;
        // A second boost 1.5 seconds later does not lift the rocket, because its vertical speed
        // only drops; boostLoaded sounds within 4 more seconds.
        play("touch 1 100 400", "run 2", "release 1");
        Assert.True(rocket().GetComponent<Rigidbody>().velocity.y < falling);
        Assert.Contains("sound: boostLoaded", play("wait 4"));

        GlobalSettings.inputMode = PlayerInput.InputMode.buttons;
        start("Track_2_Oval", 1f);
        Assert.Contains("sprite ButtonControlForward Btn_Forward", EngineLoop.screen());
        play("touch 0 921 640", "run 30");
        Assert.True(rocket().transform.position.y > height + 1f);
        noExceptions();
    }

    [Fact]
    public void pauseStopsTheRaceAndItsMenuContinuesRestartsOrLeaves()
    {
        bestTime("Track_2_Oval", 6.5f);
        start("Track_2_Oval");
        // The tap at 979,50 pauses, and the stored 6.5 shows in the pause menu as 6.50.
        string paused = play("touch 0 800 400", "run 20", "tap 979 50", "run 3");
        Vector3 at = rocket().transform.position;
        Assert.Contains("(paused)", paused);
        Assert.Contains("gui label \"Your best: 6.50\"", paused);
        Assert.Contains("banner ad: shown", paused);
        // Paused frames must leave the position exactly equal.
        play("run 20");
        Assert.Equal(at, rocket().transform.position);

        string going = play("release 0", "tap 512 250", "run 3");
        Assert.DoesNotContain("(paused)", going);
        Assert.Contains("banner ad: hidden", going);
        Assert.NotEqual(at, rocket().transform.position);

        // Restarting from the pause menu reloads the level, so 15 frames later under 0.2 seconds
        // have passed since load; the tap at 45,50 below restarts without the menu.
        play("tap 979 50", "run 3", "tap 512 375", "run 15");
        Assert.InRange(Time.timeSinceLevelLoad, 0f, 0.2f);
        play("run 20", "tap 45 50", "run 15");
        Assert.InRange(Time.timeSinceLevelLoad, 0f, 0.2f);
        play("tap 979 50", "run 3", "tap 512 500", "run 20");
        Assert.Equal("RacingStartMenuScene", Application.loadedLevelName);
        noExceptions();
    }

    [Fact]
    public void aRocketFallingTowardsTheWorldIsSlowedAndCrashesCostHitPointsByImpactSpeedBand()
    {
        start("Track_2_Oval", 1f);
        Rigidbody body = rocket().GetComponent<Rigidbody>();
        // Falling onto the floor, the rocket's look-ahead ray brakes it every eighth frame; free fall would end at -13.1.
        body.position = new Vector3(0, 20f, 0);
        body.velocity = new Vector3(0, -10f, 0);
        play("run 16");
        // Worked bound: the 16 frames are the 0.32 s here, so free fall gives -13.14, and the
        // check needs the rocket at least 0.3 slower, above -12.84.
        Assert.True(body.velocity.y > -10f - 9.81f * 0.32f + 0.3f);
        float[] speeds = { 10f, 30f, 50f };
        // Health lost per unit of impact speed in each band, so the loss divided by the cost gives
        // back the impact speed.
        float[] costs = { 7f / 65, 13f / 65, 20f / 65 };
        status().hitPoints = 100;
        for (int i = 0; i < speeds.Length; i++)
        {
            float before = status().getHealth();
            body.position = new Vector3(0, 4f, 0);
            body.velocity = new Vector3(0, -speeds[i], 0);
            // Example: at 30 the loss divided by 13/65 must lie between 28.8 and 33.
            string hit = play("run 20");
            // Gravity adds up to 3; a braking frame just before the impact takes off up to 4 %.
            Assert.InRange((before - status().getHealth()) / costs[i], speeds[i] * 0.96f, speeds[i] + 3);
            Assert.Contains("sound: rocketHitsTrack", hit);
            play("wait 1");
        }
    }

    [Fact]
    public void deathBringsTheDamagedRocketDeathCameraAndDisqualificationThenARestart()
    {
        GlobalSettings.selectedRocket = 2;
        start("Track_2_Oval");
        // With rocket 2, a 25-frame thrust and a 140-frame coast end with zero health and a
        // zero-width health bar.
        string dead = play("touch 0 800 400", "run 25", "release 0", "run 140");
        Assert.Equal(0f, status().getHealth());
        Assert.Contains("guitexture BackGround Health_Bar [575,50 0x25]", dead);
        Assert.Contains("sound: shipDestroyed_explosion", dead);
        Assert.NotNull(GameObject.Find("Player_Spaceship_Damaged_Hull_Cockpit"));
        Assert.Contains("text FlyingText \"Disqualified\"", play("run 10"));
        // The death camera is nearer than -30 on z; the following camera in the teleport test sits
        // at -35.
        float cameraZ = GameObject.Find("Main Camera").transform.position.z;
        Assert.True(cameraZ > -30f);
        // Five seconds after death the track has reloaded within the last second, with health
        // between half and full.
        play("wait 5");
        Assert.InRange(Time.timeSinceLevelLoad, 0f, 1f);
        Assert.Equal("Track_2_Oval", Application.loadedLevelName);
        Assert.InRange(status().getHealth(), 0.5f, 1f);
        noExceptions();
    }

    [Fact]
    public void aBeatenTimeOpensTheNextTrackAndRocketAndTheButtonsLeadOn()
    {
        bestTime("Track_Template_Beta", 9f);
        GlobalSettings.currentTrack = "Track_Template_Beta";
        GlobalSettings.bestLapTimeOfLastFinishedRace = 7.25f;
        // Beta's best of 9 is beaten by 7.25: the time prints with a colon as 7:25, and the next
        // track opens.
        string ended = start("RaceEndedScene");
        Assert.Contains("gui label \"Excellent!\"", ended);
        Assert.Contains("gui label \"time: 7:25\"", ended);
        Assert.Contains("gui label \"Next track is now open!\"", ended);
        Assert.Contains("text FlyingText \"Track unlocked\"", ended);
        // The unlock also saves rocket 1 as selected; its flying text follows two seconds later.
        Assert.Equal(1, PlayerPrefs.GetInt("selectedRocket"));
        Assert.Contains("text FlyingText \"Rocket unlocked\"", play("wait 2"));
        play("wait 3");
        Assert.Equal(8f, GameObject.Find("MenuCamera").transform.position.x, 2);
        play("tap 650 650", "wait 0.5");
        Assert.Equal("Track_Template_Alpha", Application.loadedLevelName);
        noExceptions();
    }

    [Fact]
    public void aSlowerRaceIsGoodShowsTheTimeStillNeededAndKeepsTheNextTrackShut()
    {
        bestTime("Track_2_Oval", 8.5f);
        GlobalSettings.currentTrack = "Track_2_Oval";
        GlobalSettings.bestLapTimeOfLastFinishedRace = 9.25f;
        // A best of 8.5 and a race of 9.25 give Good!, and the next-track tap at 650,650 leaves
        // the scene in place.
        string ended = start("RaceEndedScene");
        Assert.Contains("gui label \"Good!\"", ended);
        Assert.Contains("gui label \"Your best: 8.50\"", ended);
        Assert.Contains("gui label \"1:25 to open next track\"", ended);
        play("tap 650 650", "wait 0.5");
        Assert.Equal("RaceEndedScene", Application.loadedLevelName);
        play("tap 200 650", "wait 0.5");
        Assert.Equal("Track_2_Oval", Application.loadedLevelName);
        // The restart at 200,650 left the scene, so it is loaded again before the menu tap at
        // 425,650.
        start("RaceEndedScene");
        play("tap 425 650", "wait 0.5");
        Assert.Equal("RacingStartMenuScene", Application.loadedLevelName);
        noExceptions();
    }

    [Fact]
    public void theTeleportCarriesTheRocketAndTheCameraFollows()
    {
        start("Track_Template_Gamma");
        string jump = play("touch 0 800 400", "run 185");
        Assert.Contains("sound: teleporting", jump);
        Vector3 at = rocket().transform.position;
        Assert.True(at.y < 15f);
        // The camera follows exactly 5 above the rocket, at z -35.
        Assert.Equal(new Vector3(at.x, at.y + 5, -35), GameObject.Find("Main Camera").transform.position);
        noExceptions();
    }

    [Fact]
    public void theInvertedOvalSwapsItsCheckPointsAndTheTrainingGroundsRollTheCreditsAndEndInTheMenu()
    {
        start("Track_2_Oval_Inverted", 1f);
        // The inverted scene name loads Track_2_Oval with the checkpoints swapped in height and no
        // ghost.
        Assert.Equal("Track_2_Oval", Application.loadedLevelName);
        Assert.True(GameObject.Find("CheckPoint1").transform.position.y > GameObject.Find("CheckPoint2").transform.position.y);
        Assert.Null(GameObject.Find("GhostObject"));

        installed();
        start("RacingStartMenuScene", 6f);
        // The start menu tap at 200,80 opens the training grounds; three laps there return to the
        // menu.
        play("tap 200 80", "wait 1");
        Assert.Equal("Track_TrainingGrounds", Application.loadedLevelName);
        Assert.Contains("gui label \"Cava Racing\"", EngineLoop.screen());
        play(threeLaps);
        Assert.Equal("RacingStartMenuScene", Application.loadedLevelName);
    }
}
