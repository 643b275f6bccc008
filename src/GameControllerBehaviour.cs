/*
 * Runs the pause menu of a race scene and serves shared race state to other scripts. It also holds
 * the inspector-assigned prefabs and weapon settings. While racePaused is true, Update calls
 * doPauseMenu every frame. doPauseMenu shows the menu, reads the continue, restart and main-menu
 * buttons, and on a press calls unPause before starting a delayed scene load through LevelLoader.
 * The finish-line TimeKeeper and the player's RocketStatus are found lazily and cached. The cached
 * TimeKeeper is cleared whenever a level loads or a restart or exit is chosen, so the next scene
 * looks it up again.
 */
using UnityEngine;

public class GameControllerBehaviour : FindableGameObjectBehaviour<GameControllerBehaviour>
{
    /// <summary>
    /// Cached by getRocketHitPoints after the first successful lookup of the player rocket.
    /// </summary>
    public RocketStatus rocketStatus;
    /*< --- Pausing --- >*/
    public GameObject pauseMenu;
    /// <summary>
    /// Its wasPressed flag is read every paused frame and must be cleared with resetWasPressed
    /// after handling, or the press would fire again on the next pause.
    /// </summary>
    public GuiButtonDrawer continueButton;
    public GuiButtonDrawer mainMenuButton;
    public GuiButtonDrawer restartButton;
    /// <summary>
    /// Optional; when set, it receives the best-time text once per controller lifetime.
    /// </summary>
    public GuiTextureLabelDrawer timeAndRankLabel;


    /*< --- Configurations --- >*/

    public int targetFrameRate;
    public GameObject LaserPrefab;
    public WeaponSettings CannonSettings;
    public GameObject GrenadePrefab;
    public GameObject FragmentPrefab;
    public GameObject GrenadeAppearancePrefab;
    public GameObject CannonAppearancePrefab;
    public GameObject DefaultWeaponAppearancePrefab;
    public GameObject BurstGunAppearancePrefab;
    public GameObject phaserPrefab;
    public GameObject phaserAppearancePrefab;
    public GameObject phaserExplosion;
    public WeaponSettings GrenadeSettings;
    public GUIText guiText, guiTextTime, guiTextLap, guiTextBestTime;
    public GUITexture settingsMenu, restartRace;


    /// <summary>
    /// Set true elsewhere to open the pause menu; Update drives the menu only while this is true.
    /// </summary>
    public bool racePaused = false;
    /// <summary>
    /// True while the mouse press seen on the first paused frame has not yet been released from the
    /// down state, so that press cannot also unpause.
    /// </summary>
    private bool wasAlreadyDown = false;
    /// <summary>
    /// Set after the best-time text is written once; nothing in this class resets it.
    /// </summary>
    private bool doneOnce = false;
    /// <summary>
    /// Set by unPause so the first frame of the next pause session is swallowed by
    /// editorMouseUnpause.
    /// </summary>
    bool firstRunKludge = true;

    /// <summary>
    /// Stores the name "GameController" in the inherited gameObjectName field.
    /// </summary>
    public GameControllerBehaviour()
    {
        gameObjectName = "GameController";
    }

    /// <summary>
    /// Serializable so the inspector shows and saves CannonSettings and GrenadeSettings.
    /// </summary>
    [System.Serializable]
    public class WeaponSettings
    {
        public float noteThatTheseTwoAreNotInUseYet; // For some reason the unity editor did not properly display the settings panel without this. Very odd.
        /// <summary>
        /// Defaults to 1 for both values unless the inspector overrides them.
        /// </summary>
        public float LoadingTime = 1.0f;
        public float MaximumDamage = 1.0f;
    }

    public TimeKeeper timeKeeper;

    /// <summary>
    /// Multiplies every pixelInset component by the resolution multipliers. For example, an inset
    /// of (10, 20, 100, 50) with multipliers 2 and 1.5 becomes (20, 30, 200, 75). A second call
    /// would scale again, so it runs only from Start.
    /// </summary>
    void scaleOnScreenControlInfoImageAccordingToResolution()
    {
        GameObject controlInfoImage = GameObject.Find("ControlInfo_Image_OnSreenAndFade");
        if (controlInfoImage == null) return;
        GUITexture guiTexture = controlInfoImage.GetComponent<GUITexture>();
        Rect rect = guiTexture.pixelInset;
        Rect newRect = new Rect
            (
                rect.x * MenuRenderer.screenResolutionXMultiplier,
                rect.y * MenuRenderer.screenResolutionYMultiplier,
                rect.width * MenuRenderer.screenResolutionXMultiplier,
                rect.height * MenuRenderer.screenResolutionYMultiplier
            );
        guiTexture.pixelInset = newRect;
    }

    /// <summary>
    /// Sets the frame rate from GlobalSettings, not from the targetFrameRate field.
    /// </summary>
    protected virtual void Start()
    {
        useGUILayout = false;
        Application.targetFrameRate = GlobalSettings.targetFrameRate;

        scaleOnScreenControlInfoImageAccordingToResolution();
    }

    protected virtual void LateUpdate()
    {
    }


    /// <summary>
    /// Drops the cached TimeKeeper, then reloads the current scene after 0.2 s. If a load is
    /// already scheduled, LevelLoader ignores the request.
    /// </summary>
    public void restartSameLevel()
    {
        timeKeeper = null;
        LevelLoader.getInstance().StartCoroutineToLoadLevel(Application.loadedLevelName, 0.2f);
    }


    /// <summary>
    /// Restores timeScale to 1 before any delayed load is scheduled. WaitForSeconds counts scaled
    /// time, so at a timeScale of 0 the 0.2 s or 0.35 s delay would not elapse. It also hides the
    /// ad banner if one exists in the scene.
    /// </summary>
    public void unPause()
    {
        racePaused = false;
        Time.timeScale = 1;
        firstRunKludge = true;
        OnGuiOptimizer.disableEvents();
        pauseMenu.SetActive(false);

        GameObject showGoogleAdsBanner = GameObject.Find("ShowGoogleAdsBanner");
        if (showGoogleAdsBanner != null)
        {
            var banner = showGoogleAdsBanner.GetComponent<ShowGoogleAdsBanner>();
            banner.hide();
        }
    }

    /// <summary>
    /// Returns false on the first paused frame and records whether the mouse went down on that
    /// frame. wasAlreadyDown clears on the next frame without a mouse-down, because
    /// GetMouseButtonDown is true only on the press frame. After that it asks PlayerInput whether
    /// the player wants to toggle pause.
    /// </summary>
    bool editorMouseUnpause()
    {
        if (firstRunKludge)
        {
            if (Input.GetMouseButtonDown(0))
            {
                wasAlreadyDown = true;
            }
            firstRunKludge = false;
            return false;
        }
        if (!Input.GetMouseButtonDown(0))
        {
            wasAlreadyDown = false;
        }
        if (wasAlreadyDown) return false;
        // Testing with the PC:
        return PlayerInput.getInstance().wantsToPauseGame();
    }

    /// <summary>
    /// The buttons are checked in a fixed priority: continue, then restart, then main menu. Each
    /// branch calls unPause, plays its sound, clears its pressed flag and returns, so at most one
    /// action runs per frame.
    /// </summary>
    public void doPauseMenu()
    {
        if (!pauseMenu.activeSelf)
        {
            OnGuiOptimizer.enableEvents();
            pauseMenu.SetActive(true);
        }

        if (editorMouseUnpause() || continueButton.wasPressed())
        {
            unPause();
            SfxHandler.getInstance().playSound(continueButton.settings.soundVariant);
            continueButton.resetWasPressed();
            return;
        }
        else
        {
            firstRunKludge = false;
        }
        if (restartButton.wasPressed())
        {
            unPause();

            SfxHandler.getInstance().playSound(restartButton.settings.soundVariant);
            restartSameLevel();
            restartButton.resetWasPressed();
            return;
        }
        else if (mainMenuButton.wasPressed())
        {
            unPause();

            timeKeeper = null;
            SfxHandler.getInstance().playSound(mainMenuButton.settings.soundVariant);
            LevelLoader.getInstance().StartCoroutineToLoadLevel("RacingStartMenuScene", 0.35f);
            
            mainMenuButton.resetWasPressed();
            return;
        }

        
        if (timeAndRankLabel != null)
        {
            setOnceTimeAndRankLabelText();        
        }  
    }

    /// <summary>
    /// Uses noBestTimeIndicator as a sentinel on the training track, and for tracks without a
    /// record, and shows it as "-.--". Other times are formatted to two decimals, for example
    /// 42.567 becomes "42.57".
    /// </summary>
    private void setOnceTimeAndRankLabelText()
    {
        if (doneOnce) return;

        string trackName = GlobalSettings.currentTrack;
        float currentTime;
        if (trackName != "Track_TrainingGrounds")
        {
            currentTime = new RaceEndedBehaviour.HighScoreHandler().getBestTime(trackName, GlobalSettings.getSelectedRocketName());
        }

        else currentTime = RaceEndedBehaviour.HighScoreHandler.noBestTimeIndicator;
        string bestTimeText = currentTime.ToString("0.00");
        if (currentTime == RaceEndedBehaviour.HighScoreHandler.noBestTimeIndicator) bestTimeText = "-.--";

        timeAndRankLabel.setText("Your best: " + bestTimeText);

        doneOnce = true;
    }

    /// <summary>
    /// Drives the pause menu only; gameplay updates live in other scripts.
    /// </summary>
    void Update()
    {
        if (racePaused)
        {
            doPauseMenu();
        }

    }



    /// <summary>
    /// On the first call it scans Player-tagged objects and picks the one owned by the local
    /// network player, stopping at the first match. In single player it keeps the last rocket seen.
    /// Returns an empty string until a rocket is found; otherwise the current health as text.
    /// </summary>
    protected string getRocketHitPoints()
    {
        if (rocketStatus == null)
        {
            GameObject rocket = null;

            GameObject[] rockets = GameObject.FindGameObjectsWithTag("Player");
            foreach (GameObject r in rockets)
            {
                // Try to get the player rocket of my own id only:
                NetworkedAndShootingPlayerRocketBehaviour playerRocket
                    = (NetworkedAndShootingPlayerRocketBehaviour)r.GetComponents<MonoBehaviour>()[0];

                // Network.player identifies this peer, so in multiplayer only the local rocket
                // matches.
                if (playerRocket != null && playerRocket.getOwnerPlayer() == Network.player)
                {
                    rocket = r;
                    break;
                }

                // if it's singleplayer, get the only rocket there is:
                if (isSinglePlayerGame())
                {
                    // No break here, so with several candidates the last one in the array is kept.
                    rocket = r;
                }
            }

            if (rocket != null)
            {
                // Assumes the first MonoBehaviour on the rocket is its PlayerRocketBehavior.
                rocketStatus = ((PlayerRocketBehavior)rocket.GetComponents<MonoBehaviour>()[0]).rocketStatus;
            }
            else
            {
                return string.Empty;
            }
        }

        if (rocketStatus == null) return string.Empty;

        return rocketStatus.getHealth().ToString();
    }

    public bool isSinglePlayerGame()
    {
        return GlobalSettings.isSinglePlayerGame;
    }

    /// <summary>
    /// Unity calls this after each scene load; clearing the cache stops a TimeKeeper from the
    /// previous scene from being reused.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        Debug.Log("resetting the time keeper");
        timeKeeper = null;
    }


    /// <summary>
    /// Cached after the first lookup. The lookup expects an object with this exact name whose first
    /// Behaviour is a FinishLineBehaviour.
    /// </summary>
    protected TimeKeeper getFinishLineTimeKeeper()
    {

        if (timeKeeper != null) return timeKeeper;

        GameObject finishLine = GameObject.Find("Maalilippu");
        FinishLineBehaviour finishLineBehaviour = (FinishLineBehaviour)finishLine.GetComponent<Behaviour>();

        timeKeeper = finishLineBehaviour.getTimeKeeper();
        return timeKeeper;
    }

    /// <summary>
    /// Disables all four autorotation orientations together; allowAutorotation below re-enables all
    /// four.
    /// </summary>
    public static void preventAutorotation()
    {
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
    }

    public static void allowAutorotation()
    {
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
    }
}
