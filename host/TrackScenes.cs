// The host's race scenes: the tracks, TrackCommon (loaded over a track), the race-ended screen and the cave duel.
// A track is a column: the finish line low, the two checkpoints stacked above it, so flying straight up from the
// spawn and falling back through the finish line is a lap.
using System.Globalization;
using System.Text;
using UnityEngine;

public static partial class Scenes
{
    private const float finishLineY = 10f;

    private static void registerTrackScenes()
    {
        float[] gaps = { 7, 8, 9, 10, 11, 8 };
        for (int i = 0; i < GlobalSettings.trackLevelNames.Length; i++)
        {
            string ghostState = "Ghost_" + GlobalSettings.trackNames[i];
            float gap = gaps[i];
            bool teleport = GlobalSettings.trackLevelNames[i] == "Track_Template_Gamma";
            EngineLoop.registerScene(GlobalSettings.trackLevelNames[i], () => track(ghostState, gap, teleport));
        }
        EngineLoop.registerScene("Track_TrainingGrounds", trainingGrounds);
        EngineLoop.registerScene("Track_2_Oval_Inverted", invertedOval);
        EngineLoop.registerScene("TrackCommon", trackCommon);
        EngineLoop.registerScene("AndroidAdditionsToTrackCommon", () =>
        {
            singletons();
            androidLeaderBoardManager();
            add<AndroidButtonsHandler>(obj("AndroidButtonsHandler"));
        });
        EngineLoop.registerScene("RaceEndedScene", raceEndedScene);
        EngineLoop.registerScene("DuelCaveScene", duelCaveScene);
        EngineLoop.describeScene = describeRockets;
    }

    // A leaderboard mapping for each track and ship.
    public static AndroidLeaderBoardManager androidLeaderBoardManager()
    {
        AndroidLeaderBoardManager android = add<AndroidLeaderBoardManager>(obj("AndroidLeaderBoardManager"));
        string[] ships = { "beginner", "skilled", "expert" };
        android.leaderBoardNamesMapping = new LeaderBoardNameMapping[GlobalSettings.trackNames.Length * ships.Length];
        int m = 0;
        foreach (string track in GlobalSettings.trackNames)
            foreach (string ship in ships)
                android.leaderBoardNamesMapping[m++] = new LeaderBoardNameMapping
                {
                    gameCenterName = "cava." + track.ToLower() + "." + ship,
                    playServicesName = "board_" + track.ToLower() + "_" + ship
                };
        return android;
    }

    // --- tracks ---

    // A track: the floor ("World", the collider the rocket steers by) under a space 200 high. The cave duel: a box 80
    // wide and 30 high whose inside comes first ("World", the collider the AI and the rocket steer by). Boxes collide;
    // an inside stands for the level's mesh seen from within, where rays (the phaser's, the AI's) end.
    private static void world(bool cave)
    {
        if (!cave)
        {
            wall("World", 0, -5, 400, 10);
            inside("TrackSpace", 100, 400, 200);
            return;
        }
        inside("World", 15, 80, 30);
        wall("CaveFloor", 0, -5, 400, 10);
        wall("CaveCeiling", 0, 35, 400, 10);
        wall("CaveWallLeft", -45, 15, 10, 30);
        wall("CaveWallRight", 45, 15, 10, 30);
    }

    private static void inside(string name, float y, float width, float height)
    {
        GameObject go = obj(name, null, 0, y, 0);
        go.tag = "World";
        CaveInside inside = add<CaveInside>(go);
        inside.isTrigger = true;
        inside.size = new Vector3(width, height, 40);
    }

    private static void wall(string name, float x, float y, float width, float height)
    {
        GameObject go = obj(name, null, x, y, 0);
        go.tag = "World";
        add<BoxCollider>(go).size = new Vector3(width, height, 40);
    }

    private static T gate<T>(string name, float y) where T : MonoBehaviour
    {
        GameObject go = obj(name, null, 0, y, 0);
        T behaviour = add<T>(go);
        BoxCollider trigger = add<BoxCollider>(go);
        trigger.isTrigger = true;
        trigger.size = new Vector3(30, 1, 10);
        return behaviour;
    }

    // The game opens a race or the duel from the menu, which has read the player's control settings. Started by name
    // (all sensitivities still 0), read them as the menu does; a fresh install gets the game's defaults.
    private static void readControlSettingsIfStartedByName()
    {
        if (GlobalSettings.tiltSensitivity != 0 || GlobalSettings.joystickSensitivity != 0 || GlobalSettings.buttonsSensitivity != 0) return;
        GlobalSettings.inputMode = PlayerPrefs.HasKey("inputMode") ? PlayerInput.inputModeFromString(PlayerPrefs.GetString("inputMode")) : GlobalSettings.inputModeAfterFreshInstall;
        GlobalSettings.tiltSensitivity = PlayerPrefs.GetFloat("tiltSensitivity", GlobalSettings.tiltSensitivityAfterFreshInstall);
        GlobalSettings.joystickSensitivity = PlayerPrefs.GetFloat("joystickSensitivity", GlobalSettings.joystickSensitivityAfterFreshInstall);
        GlobalSettings.buttonsSensitivity = PlayerPrefs.GetFloat("buttonsSensitivity", GlobalSettings.buttonsSensitivityAfterFreshInstall);
    }

    private static void track(string ghostState, float gap, bool teleport)
    {
        singletons();
        readControlSettingsIfStartedByName();
        // Started by name, with no game mode chosen in the menu: a single player race, as the menu starts it.
        if (!GlobalSettings.isSinglePlayerGame && !GlobalSettings.isServerGame && !GlobalSettings.isClientGame)
            GlobalSettings.isSinglePlayerGame = GlobalSettings.isRacingGame = true;
        world(false);
        obj("PlayerSpawn", null, 0, 0.62f, 0);
        gate<FinishLineBehaviour>("Maalilippu", finishLineY);
        gate<CheckPointNotifierBehaviour>("CheckPoint1", finishLineY + gap);
        gate<CheckPointNotifierBehaviour>("CheckPoint2", finishLineY + 2 * gap);
        obj("FlagPoleStructure", null, 16, finishLineY, 0);
        GameObject ghost = obj("GhostObject", null, 0, 0.6f, 2);
        add<Animator>(ghost);
        add<GhostFlyer>(ghost).animatorStateNameForThisTrack = ghostState;
        if (!teleport) return;
        // Keep thrusting past CheckPoint2 into the portal: it puts you under the finish line, still flying up.
        GameObject portal = obj("Teleport", null, 0, finishLineY + 2 * gap + 8, 0);
        BoxCollider trigger = add<BoxCollider>(portal);
        trigger.isTrigger = true;
        trigger.size = new Vector3(6, 1, 10);
        add<TeleportBehaviour>(portal).targetLocation = obj("TeleportTarget", null, 0, 4, 0).transform;
        add<TeleportTurning>(obj("TeleportVisual", portal, 0, finishLineY + 2 * gap + 8, 0));
    }

    private static void trainingGrounds()
    {
        track("Ghost_TrainingGrounds", 7, false);
        add<ModifyStuffForTutorial>(obj("TutorialModifier"));
        add<GuiTextScroller>(obj("Credits")).texts = new string[0];
    }

    private static void invertedOval()
    {
        singletons();
        TrackInverter inverter = add<TrackInverter>(obj("TrackInverter"));
        inverter.trackSceneToInvert = "Track_2_Oval";
        inverter.invertCheckPoints = true;
        inverter.destroyGhost = true;
    }

    // --- what the race and the duel share ---

    private static Camera followCamera()
    {
        GameObject go = obj("Main Camera", null, 0, 6, -35);
        go.tag = "MainCamera";
        add<CameraFollowsPlayerRotationBehaviour>(go);
        Camera camera = add<Camera>(go);
        add<CameraShakeToCameraTransform>(go).cameraToShake = camera;
        add<CameraShakerBehaviour>(go).cameraToShake = camera;
        add<RotateCameraAccordingToAccelerometerBehaviour>(go).transformsToTilt = new Transform[0];
        return camera;
    }

    private static RocketFactory rocketFactory(bool spawnOnStart)
    {
        RocketFactory factory = add<RocketFactory>(obj("RocketFactory"));
        factory.spawnSinglePlayerRocketOnStart = spawnOnStart;
        factory.rocketPrefabs = new[] { Prefabs.get("Rocket_Beginner"), Prefabs.get("Rocket_Skilled"), Prefabs.get("Rocket_Expert") };
        factory.damagedRocketPrefabs = new[] { Prefabs.get("Rocket_Beginner_Damaged"), Prefabs.get("Rocket_Skilled_Damaged"), Prefabs.get("Rocket_Expert_Damaged") };
        factory.AIRocketPrefab = Prefabs.get("AIRocket");
        return factory;
    }

    private static T gameController<T>() where T : GameControllerBehaviour
    {
        T c = add<T>(obj("GameController"));
        c.targetFrameRate = 60;
        c.LaserPrefab = Prefabs.get("Laser");
        c.GrenadePrefab = Prefabs.get("Grenade");
        c.FragmentPrefab = Prefabs.get("Fragment");
        c.GrenadeAppearancePrefab = Prefabs.get("GrenadeAppearance");
        c.CannonAppearancePrefab = Prefabs.get("CannonAppearance");
        c.DefaultWeaponAppearancePrefab = Prefabs.get("DefaultWeaponAppearance");
        c.BurstGunAppearancePrefab = Prefabs.get("BurstGunAppearance");
        c.phaserPrefab = Prefabs.get("Phaser");
        c.phaserAppearancePrefab = Prefabs.get("PhaserAppearance");
        c.phaserExplosion = Prefabs.get("PhaserExplosion");
        c.CannonSettings = new GameControllerBehaviour.WeaponSettings();
        c.GrenadeSettings = new GameControllerBehaviour.WeaponSettings();
        return c;
    }

    private static Sprite sprite(string name) { return new Sprite { name = name }; }

    private static T spriteButton<T>(string name, GameObject parent, string look) where T : ButtonSpritePressedSelector
    {
        GameObject go = obj(name, parent, 0, 0, -25);
        add<SpriteRenderer>(go);
        T selector = add<T>(go);
        selector.normal = sprite(look);
        selector.pressed = sprite(look + "_Pressed");
        return selector;
    }

    // The on-screen joystick sprites, the four button controls, the nitro bar and the touch buttons of the rocket.
    private static void rocketControls()
    {
        spriteButton<ButtonSpritePressedSelector>("SteerButtonSprite", null, "Joystick_Steer");
        spriteButton<SlideableButtonSpritePressedSelector>("GasButtonSprite", null, "Joystick_Gas").SlidingForwardAfterPress = sprite("Joystick_Gas_Sliding");

        GameObject controls = obj("ButtonControls");
        PositionButtonControls position = add<PositionButtonControls>(controls);
        position.left = controlButton("ButtonControlLeft", controls, "Btn_Left");
        position.right = controlButton("ButtonControlRight", controls, "Btn_Right");
        position.forward = controlButton("ButtonControlForward", controls, "Btn_Forward");
        position.boost = controlButton("ButtonControlBoost", controls, "Btn_Boost");

        bar("NitroLoadingIndicator", "Nitro_Bar", -80).AddComponent<NitroLoadingIndicator>();
        // Fire in the lower right corner, change weapon in the lower left.
        hudTexture("TouchButton1", "TouchButton1", "Btn_Fire", 1, 0, new Rect(-80, 0, 80, 80));
        hudTexture("TouchButton2", "TouchButton2", "Btn_ChangeWeapon", 0, 0, new Rect(0, 0, 80, 80));
    }

    // A control button: the rocket puts it 10 units in front of the camera, where a 1.4 box is about 93 pixels.
    private static GameObject controlButton(string tag, GameObject parent, string look)
    {
        GameObject go = spriteButton<ButtonSpritePressedSelector>(tag, parent, look).gameObject;
        go.tag = tag;
        add<BoxCollider>(go).size = new Vector3(1.4f, 1.4f, 0.2f);
        return go;
    }

    // An indicator bar in the top strip; its "BackGround" child's inset is in the 2048 x 1536 design space.
    private static GameObject bar(string name, string texture, float y)
    {
        GameObject go = obj(name, null, 0, 1, 0);
        GUITexture background = guiTexture("BackGround", go, texture, new Rect(1150, y, 362, 50));
        background.transform.localPosition = Vector3.zero;
        return go;
    }

    // A GUITexture placed at viewport (x, y) with a pixel inset.
    private static GUITexture hudTexture(string name, string tag, string texture, float x, float y, Rect inset)
    {
        GUITexture t = guiTexture(name, null, texture, inset);
        t.transform.position = new Vector3(x, y, 1);
        t.tag = tag;
        return t;
    }

    // --- TrackCommon: everything a race needs on top of a track ---

    private static void trackCommon()
    {
        singletons();
        if (GameObject.Find("Maalilippu") == null)
        {
            // Started by name with no track under it: load the track, which brings TrackCommon over itself.
            Application.LoadLevel(GlobalSettings.currentTrackAfterFreshInstall);
            return;
        }
        Camera camera = followCamera();
        add<OnGuiOptimizer>(obj("OnGuiOptimizer"));
        // Before everything whose Start looks for the Player rocket: RocketFactory makes it in its Start.
        rocketFactory(true).howManyAIsToSpawn = 0;

        RacingGameControllerBehaviour controller = gameController<RacingGameControllerBehaviour>();
        GameObject pause = obj("PauseMenu", controller.gameObject);
        controller.pauseMenu = pause;
        controller.continueButton = button<GuiButtonDrawer>("ContinueButton", pause, rects(724, 400, 600, 200), "Btn_Continue");
        controller.restartButton = button<GuiButtonDrawer>("PauseRestartButton", pause, rects(724, 650, 600, 200), "Btn_Restart_Race");
        controller.mainMenuButton = button<GuiButtonDrawer>("PauseMainMenuButton", pause, rects(724, 900, 600, 200), "Btn_MainMenu");
        controller.timeAndRankLabel = label("TimeAndRankLabel", pause, rects(524, 1150, 1000, 150), "");
        controller.guiTextTime = guiText("GuiTextTime", null, 0, 0, 48);
        controller.guiTextLap = guiText("GuiTextLap", null, 0, 0, 40);
        controller.guiTextBestTime = guiText("GuiTextBestTime", null, 0, 0, 40);
        foreach (GUIText text in new[] { controller.guiTextTime, controller.guiTextLap, controller.guiTextBestTime })
            text.transform.position = new Vector3(0, 1, 2);

        // RacingGameControllerBehaviour sets the insets of these three: a strip along the top, buttons at its ends.
        hudTexture("GUI_bar", "Untagged", "GUI_bar", 0, 1, new Rect());
        controller.restartRace = hudTexture("GUI texture: Restart", "RestartButton", "Btn_Restart", 0, 1, new Rect());
        controller.settingsMenu = hudTexture("GUI texture: PauseSettings", "PauseMenuButton", "Btn_Pause", 1, 1, new Rect());
        rocketControls();
        bar("HealthIndicator", "Health_Bar", -150).AddComponent<HealthIndicator>();

        GUITexture info = hudTexture("ControlInfo_Image_OnSreenAndFade", "Untagged", "ControlInfo", 0.5f, 0.5f, new Rect(-512, -256, 1024, 512));
        GuiTextureFader fader = add<GuiTextureFader>(info.gameObject);
        fader.guiTextureToFade = info;
        fader.startOpacity = 0.5f;
        fader.fadeOnStart = false;

        FlyingTextMeshWithLining flyingText = flyingTextMesh(camera.gameObject);
        SpecialGameEvents events = add<SpecialGameEvents>(obj("SpecialGameEvents"));
        events._notificationSystem = flyingText;
        events.firstRoundStartedNotification = events.boostLoadedNotification = events.bestLapEverNotification = true;
        events.lastLapStartedNotification = events.disqualifiedByDeathNotification = true;

        add<WireOtherScenesToControllerBehaviour>(obj("WireOtherScenesToController"));
        add<ShowGoogleAdsBanner>(obj("ShowGoogleAdsBanner")).showOnStart = false;
        add<AndroidSpecificsLoader>(obj("AndroidSpecificsLoader"));
    }

    // "FlyingText": a TextMesh with a lining (a child TextMesh), flown across in front of the camera.
    private static FlyingTextMeshWithLining flyingTextMesh(GameObject camera)
    {
        GameObject go = obj("FlyingText", camera, 0, 0, 0);
        go.transform.localPosition = new Vector3(0, 4, 20);
        add<TextMesh>(go);
        add<TextMesh>(obj("FlyingText_Lining", go, go.transform.position.x, go.transform.position.y, go.transform.position.z + 0.1f));
        return add<FlyingTextMeshWithLining>(go);
    }

    // --- race ended ---

    private static void raceEndedScene()
    {
        singletons();
        // Started by name with no race behind it: the track a fresh install starts on, and its best lap (if any) as the
        // race's, so that reporting it keeps the stored best.
        if (GlobalSettings.currentTrack == null)
        {
            GlobalSettings.currentTrack = GlobalSettings.currentTrackAfterFreshInstall;
            float best = new RaceEndedBehaviour.HighScoreHandler().getBestTime(GlobalSettings.currentTrack, GlobalSettings.getSelectedRocketName());
            if (best < RaceEndedBehaviour.HighScoreHandler.noBestTimeIndicator) GlobalSettings.bestLapTimeOfLastFinishedRace = best;
        }
        GameObject camera = obj("MenuCamera", null, 0, 0, -10);
        camera.tag = "MainCamera";
        add<Camera>(camera);
        add<OnGuiOptimizer>(obj("OnGuiOptimizer"));
        add<AndroidButtonsHandler>(obj("AndroidButtonsHandler"));
        androidLeaderBoardManager();

        obj("Spaceship_Carousel", null, 0, 0, 0);
        add<Animator>(obj("SpacemanModel", null, 0, -1, 0));
        obj("Spaceship_Positioner_Skilled", null, 8, 0, 0);
        obj("Spaceship_Positioner_Expert", null, 16, 0, 0);

        GameObject screen = obj("RaceEnded");
        RaceEndedBehaviour ended = add<RaceEndedBehaviour>(screen);
        ended.bonusLabel = label("BonusLabel", screen, rects(1100, 150, 800, 200), "");
        ended.timeLabel = label("TimeLabel", screen, rects(200, 150, 900, 120), "");
        ended.yourBestLabel = label("YourBestLabel", screen, rects(200, 300, 900, 120), "");
        ended.nextAchievementLabel = label("NextAchievementLabel", screen, rects(200, 450, 1600, 120), "");
        ended.rankLabel = label("RankLabel", screen, rects(200, 600, 900, 120), "");
        ended.restartButton = button<GuiButtonDrawer>("RestartButton", screen, rects(200, 1200, 400, 200), "Btn_Restart_Race");
        ended.mainMenuButton = button<GuiButtonDrawer>("MainMenuButton", screen, rects(650, 1200, 400, 200), "Btn_MainMenu");
        ended.nextTrackButton = button<LockableGuiButtonDrawer>("NextTrackButton", screen, rects(1100, 1200, 400, 200), "Btn_NextTrack");
        ended.nextTrackButton.lockTexture = tex("Lock");
        ended.leaderBoardButton = button<GuiButtonDrawer>("LeaderBoardButton", screen, rects(1550, 1200, 300, 200), "Btn_LeaderBoard");
        ended._notificationSystem = flyingTextMesh(camera);
    }

    // --- the cave duel: single player against the AI, or two hosts over the network ---

    private static void duelCaveScene()
    {
        singletons();
        readControlSettingsIfStartedByName();
        followCamera();
        add<OnGuiOptimizer>(obj("OnGuiOptimizer"));
        world(true);
        // The server places its own rocket up to 10 units off the spawn.
        GameObject spawn = obj("PlayerSpawn", null, 0, 11, 0);
        // Before NetworkManagerGui: its Start may ask the factory for a rocket.
        rocketFactory(false).howManyAIsToSpawn = 0;
        gameController<GameControllerBehaviour>();
        rocketControls();
        // A dead rocket's restart asks the finish line whether a race had started: here it never has.
        add<FinishLineBehaviour>(obj("Maalilippu"));
        add<CheckPointNotifierBehaviour>(obj("CheckPoint1"));
        add<CheckPointNotifierBehaviour>(obj("CheckPoint2"));

        GameObject manager = obj("NetworkManager");
        add<NetworkView>(manager);
        ServerNetworkManager server = add<ServerNetworkManager>(manager);
        server.playerSpawnTransform = spawn.transform;
        server.playerRocketPrefab = Prefabs.get("Rocket_Beginner");
        server.masterServerHostIP = "127.0.0.1";
        ClientNetworkManager client = add<ClientNetworkManager>(manager);
        client.playerSpawnTransform = spawn.transform;
        client.playerRocketPrefab = server.playerRocketPrefab;
        NetworkManagerGui gui = add<NetworkManagerGui>(manager);
        gui.masterServerHostIP = "127.0.0.1";
        gui.AIRocketPrefab = Prefabs.get("AIRocket");
    }

    // The screen shows each rocket as this process has it: owner, place, heading and its status.
    private static void describeRockets(StringBuilder sb)
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Player"))
        {
            NetworkedAndShootingPlayerRocketBehaviour r = go.GetComponent<NetworkedAndShootingPlayerRocketBehaviour>();
            if (r == null) continue;
            RocketStatus s = r.rocketStatus;
            sb.Append(string.Format(CultureInfo.InvariantCulture, "rocket of player {0}{1} at ({2:0.0}, {3:0.0}) heading {4:0}",
                r.getOwnerPlayer(), r.getOwnerPlayer() == Network.player ? " (you)" : "", go.transform.position.x,
                go.transform.position.y, go.transform.eulerAngles.z));
            if (s != null) sb.Append(" hp " + s.getHealth().ToString("0.#", CultureInfo.InvariantCulture) + " weapon " + s.getWeaponDescription() + " ammo " + s.getRemainingAmmunition());
            sb.Append('\n');
        }
    }
}

// A level's mesh collider as seen from within: a box whose faces point inwards, so a ray from inside hits the face it
// leaves through. A trigger, as the boxes around it do the colliding.
public class CaveInside : Collider
{
    public Vector3 size;

    public override Bounds bounds { get { return new Bounds(transform.position, size); } }

    internal override bool cast(Ray ray, out float distance, out Vector3 normal)
    {
        Bounds b = bounds;
        distance = float.PositiveInfinity;
        normal = Vector3.zero;
        if (!b.Contains(ray.origin)) return false;
        for (int i = 0; i < 3; i++)
        {
            float d = Physics.at(ray.direction, i);
            if (Mathf.Abs(d) < 1e-8f) continue;
            float t = (Physics.at(d > 0 ? b.max : b.min, i) - Physics.at(ray.origin, i)) / d;
            if (t < distance)
            {
                distance = t;
                normal = Physics.axis(i, d > 0 ? -1f : 1f);
            }
        }
        return distance < float.PositiveInfinity;
    }
}
