// The host's scenes: each builds, in code, the objects that the game's scripts look up or hold, wired as the scene's
// inspector would. Art is blank named textures and clips, so the screen shows which element is which.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Set on the first call, so a second registerAll returns at once and registers nothing twice.
    /// </summary>
    private static bool registered;

    /// <summary>
    /// The font resource and the prefabs are registered before any scene; SettingsMenu and
    /// FreshInstallSelections share one builder that differs only in its leave button.
    /// </summary>
    public static void registerAll()
    {
        if (registered) return;
        registered = true;
        EngineLoop.registerResource("Fonts/Coluna_Rounded", new Font { name = "Coluna_Rounded" });
        Prefabs.registerAll();
        EngineLoop.registerScene("SplashScene", splashScene);
        EngineLoop.registerScene("RacingStartMenuScene", racingStartMenuScene);
        EngineLoop.registerScene("SettingsMenu", () => settingsScene("MainMenuButton"));
        EngineLoop.registerScene("FreshInstallSelections", () => settingsScene("ContinueButton"));
        EngineLoop.registerScene("ExitGameScene", exitGameScene);
        registerTrackScenes();
    }

    // --- building blocks ---

    public static GameObject obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        // The parent is set before the position, and position is the world position, so x, y and z
        // are world coordinates, not offsets from the parent.
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    public static T add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    public static Texture2D tex(string name) { return new Texture2D(1, 1) { name = name }; }

    public static AudioClip clip(string name) { return new AudioClip { name = name }; }

    // A rect in the 2048 x 1536 design space, the same for every aspect.
    public static MultiResolutionRect rects(float x, float y, float width, float height)
    {
        MultiResolutionRect r = new MultiResolutionRect();
        // All three rects hold the same Rect value, so each aspect gets the same placement.
        r.rect = r.rect_16by9_iphone56 = r.rect_3by2_iphone4 = new Rect(x, y, width, height);
        return r;
    }

    public static T button<T>(string name, GameObject parent, MultiResolutionRect at, string texture, string text = null) where T : GuiButtonDrawer
    {
        T b = add<T>(obj(name, parent));
        b.settings = new GuiButtonDrawer.Settings();
        b.settings.rects = at;
        // A null texture leaves both textures unset; otherwise the pressed look is the name plus
        // _Down, for example Btn_Settings and Btn_Settings_Down.
        if (texture != null)
        {
            b.settings.texture = tex(texture);
            b.settings.optionalTextureDown = tex(texture + "_Down");
        }
        b.settings.optionalText = text;
        return b;
    }

    public static GuiTextureLabelDrawer label(string name, GameObject parent, MultiResolutionRect at, string text)
    {
        GuiTextureLabelDrawer l = add<GuiTextureLabelDrawer>(obj(name, parent));
        l.settings = new GuiTextureLabelDrawer.Settings();
        l.settings.rects = at;
        // The text is laid out in the same rect as the label.
        l.settings.textRects = at;
        l.settings.text = text;
        return l;
    }

    public static GUITexture guiTexture(string name, GameObject parent, string texture, Rect pixelInset)
    {
        GUITexture t = add<GUITexture>(obj(name, parent));
        t.texture = tex(texture);
        t.pixelInset = pixelInset;
        return t;
    }

    public static GUIText guiText(string name, GameObject parent, float x, float y, int fontSize)
    {
        GUIText t = add<GUIText>(obj(name, parent));
        t.pixelOffset = new Vector2(x, y);
        t.fontSize = fontSize;
        return t;
    }

    // Every field of type TClip gets a clip named after the field.
    private static void fillClips<TClip>(object owner, Func<AudioClip, TClip> make)
    {
        // GetFields with no arguments returns public fields only, and the type must match exactly,
        // so a field declared as a base or derived type is skipped.
        foreach (FieldInfo f in owner.GetType().GetFields())
            if (f.FieldType == typeof(TClip)) f.SetValue(owner, make(clip(f.Name)));
    }

    // --- the singletons every scene starts with, so any scene can be the first ---

    // The splash has no music player or audio listener: the menu, loaded over it, holds them.
    public static void singletons(bool music = true)
    {
        add<LevelLoader>(obj("LevelLoader"));

        SfxHandler sfx = add<SfxHandler>(obj("SfxHandler"));
        // Every public AudioClipWithVolume field is filled first; shipDestroyed is then set by
        // hand to two clips, and shipDestroyedMaxRandomDelay to an array of the same length.
        fillClips<SfxHandler.AudioClipWithVolume>(sfx, c => new SfxHandler.AudioClipWithVolume { clip = c });
        sfx.shipDestroyed = new[] { new SfxHandler.AudioClipWithVolume { clip = clip("shipDestroyed_explosion") },
            new SfxHandler.AudioClipWithVolume { clip = clip("shipDestroyed_debris") } };
        sfx.shipDestroyedMaxRandomDelay = new[] { 0.1f, 0.5f };

        if (music)
        {
            GameObject musicObject = obj("MusicPlayer");
            MusicPlayer player = add<MusicPlayer>(musicObject);
            player.musicPlayerAudioSource = add<AudioSource>(musicObject);
            // Music clips are built with volume 0.8; the sound effects keep the type's default
            // volume.
            fillClips<MusicPlayer.AudioClipWithVolume>(player, c => new MusicPlayer.AudioClipWithVolume { clip = c, volume = 0.8f });
            // All four names match scenes registered in registerAll and registerTrackScenes.
            player.splashScene = "SplashScene";
            player.mainMenuScene = "RacingStartMenuScene";
            player.trackCommonScene = "TrackCommon";
            player.endMenuScene = "RaceEndedScene";
        }

        // The prefix matches the cava. start of each gameCenterName in androidLeaderBoardManager.
        add<LeaderBoardManager>(obj("LeaderBoardManager")).iosLeaderBoardPrefix = "cava";

        AccessController access = add<AccessController>(obj("AccessController"));
        string[] tracks = GlobalSettings.trackLevelNames;
        // One level per track but the first: track i gets basedOnTimeOfLevel tracks[i - 1] and
        // timeLimit 8, so tracks[1] depends on tracks[0] and tracks[0] gets no entry.
        access.levels = new AccessController.Level[tracks.Length - 1];
        for (int i = 1; i < tracks.Length; i++)
            access.levels[i - 1] = new AccessController.Level { name = tracks[i], basedOnTimeOfLevel = tracks[i - 1], timeLimit = 8 };
        // The first rocket keeps every field at its default and has no lock name; the other two
        // name Track_Template_Beta and CaveScene as basedOnTimeOfLevel.
        access.rockets = new[] {
            new AccessController.Rocket(),
            new AccessController.Rocket { basedOnTimeOfLevel = "Track_Template_Beta", timeLimit = 8, lockName = "Lock_Skilled" },
            new AccessController.Rocket { basedOnTimeOfLevel = "CaveScene", timeLimit = 8, lockName = "Lock_Expert" } };

        // The pause and restart textures follow the same _Down naming as button.
        OnScreenGuiSettings onScreen = add<OnScreenGuiSettings>(obj("OnScreenGuiSettings"));
        onScreen.pauseUp = tex("Btn_Pause");
        onScreen.pauseDown = tex("Btn_Pause_Down");
        onScreen.restartUp = tex("Btn_Restart");
        onScreen.restartDown = tex("Btn_Restart_Down");

        if (!music) return;
        GameObject listener = obj("AudioListener");
        add<AudioListener>(listener);
        add<AudioListenerHandler>(listener);
        add<EnableDisableListenerBasedOnAudioSettings>(listener);
    }

    // --- scenes ---

    private static void splashScene()
    {
        singletons(false);
        // The logo sits at depth 1 and the black fade at 2, both 1024 x 768, and the logo fades
        // from 0 to 1 without waiting for a touch.
        GUITexture logo = guiTexture("Logo", null, "Logo_NorthwindStudio", new Rect(0, 0, 1024, 768));
        logo.transform.position = new Vector3(0, 0, 1);
        GuiTextureFader fader = add<GuiTextureFader>(logo.gameObject);
        fader.guiTextureToFade = logo;
        fader.startOpacity = 0f;
        fader.endOpacity = 1f;
        fader.fadeOnFirstTouch = false;
        add<PlayLogoSfx>(logo.gameObject);
        GUITexture black = guiTexture("BlackFade", null, "Black", new Rect(0, 0, 1024, 768));
        black.transform.position = new Vector3(0, 0, 2);
        SceneLoader loader = add<SceneLoader>(obj("SceneLoader"));
        loader.sceneToLoad = "RacingStartMenuScene";
        loader.blackFade = black.gameObject;
        loader.destroyTheseAfterLoad = new[] { logo.gameObject, black.gameObject };
        loader.waitBeforeLoading = 3f;
    }

    private static void racingStartMenuScene()
    {
        singletons();
        GameObject camera = obj("Main Camera", null, 0, 0, -10);
        camera.tag = "MainCamera";
        add<Camera>(camera);
        add<OnGuiOptimizer>(obj("OnGuiOptimizer"));
        add<AndroidButtonsHandler>(obj("AndroidButtonsHandler"));

        GameObject menuObject = obj("MainMenu");
        MainMenuBehaviour menu = add<MainMenuBehaviour>(menuObject);
        // Found by name, which works because singletons, called first, has already made the
        // AccessController object in this scene.
        menu.levelAccessController = GameObject.Find("AccessController").GetComponent<AccessController>();
        menu.leaderBoardButton = button<GuiButtonDrawer>("LeaderBoardButton", menuObject, rects(60, 60, 200, 200), "Btn_LeaderBoard");
        menu.helpCreditsButton = button<GuiButtonDrawer>("HelpCreditsButton", menuObject, rects(300, 60, 200, 200), "Btn_HelpCredits");
        menu.ghostToggle = toggle("GhostToggle", menuObject, rects(1060, 60, 200, 200), "Tgl_Ghost");
        menu.musicToggle = toggle("MusicToggle", menuObject, rects(1300, 60, 200, 200), "Tgl_Music");
        menu.audioToggle = toggle("AudioToggle", menuObject, rects(1540, 60, 200, 200), "Tgl_Audio");
        menu.settingsButton = button<GuiButtonDrawer>("SettingsButton", menuObject, rects(1780, 60, 200, 200), "Btn_Settings");
        menu.previousShipButton = button<LockableGuiButtonDrawer>("PreviousShipButton", menuObject, rects(400, 440, 200, 200), "Btn_PreviousShip");
        menu.nextShipButton = button<LockableGuiButtonDrawer>("NextShipButton", menuObject, rects(1440, 440, 200, 200), "Btn_NextShip");

        LevelSettings levelSettings = add<LevelSettings>(obj("LevelSettings"));
        string[] tracks = GlobalSettings.trackLevelNames;
        // One LevelSetting per track, in trackLevelNames order, each with a lockable button and a
        // time-rank label below it.
        levelSettings.levels = new LevelSettings.LevelSetting[tracks.Length];
        for (int i = 0; i < tracks.Length; i++)
        {
            // Three buttons per row, 620 apart across and 330 down: i = 4 gives x = 140 + 620 =
            // 760 and y = 860 + 330 = 1190, and its label 210 lower at 1400.
            float x = 140 + (i % 3) * 620, y = 860 + (i / 3) * 330;
            LockableGuiButtonDrawer trackButton = button<LockableGuiButtonDrawer>("TrackButton_" + GlobalSettings.trackNames[i], levelSettings.gameObject, rects(x, y, 520, 200), "Btn_Track_" + GlobalSettings.trackNames[i]);
            trackButton.lockTexture = tex("Lock");
            levelSettings.levels[i] = new LevelSettings.LevelSetting
            {
                menuButton = trackButton,
                menuTimeRankLabel = label("TrackLabel_" + GlobalSettings.trackNames[i], levelSettings.gameObject, rects(x, y + 210, 520, 90), ""),
                sceneName = tracks[i]
            };
        }

        GameObject carousel = obj("Spaceship_Carousel", null, 0, 0, 0);
        menu.spaceShipCarousel = add<SpaceShipCarousel>(carousel);
        // The three rockets sit on a circle of radius about 1 in the YZ plane, 120 degrees apart,
        // each lock at the same spot as the rocket it covers.
        obj("Rocket_Beginner", carousel, 0, 1, 0);
        obj("Rocket_Skilled", carousel, 0, -0.5f, 0.87f);
        obj("Lock_Skilled", carousel, 0, -0.5f, 0.87f);
        obj("Rocket_Expert", carousel, 0, -0.5f, -0.87f);
        obj("Lock_Expert", carousel, 0, -0.5f, -0.87f);
        GameObject swipeTarget = obj("Spaceship_SwipeTarget", null, 0, 2, 0);
        // The swipe target is a 6 x 2 box centred 2 above the carousel's centre.
        add<BoxCollider>(swipeTarget).size = new Vector3(6, 2, 1);
        menu.CarouselSwipeTargets = new[] { swipeTarget };
        menu.buttonsConfig = new MainMenuBehaviour.ButtonsConfig();

        // The modal window's background, OK button and text all hang under one ModalWindow object.
        GameObject modal = obj("ModalWindow");
        guiTexture("ModalWindows_Background", modal, "ModalWindow_Background", new Rect(212, 0, 600, 380));
        guiTexture("ModalWIndows_OkButton", modal, "ModalWindow_OkButton", new Rect(432, 260, 160, 90));
        guiText("ModalWindow_Text", modal, 0, 420, 28).anchor = TextAnchor.UpperCenter;

        add<MenuMoonsTurningSlowly>(obj("Moon", null, 4, 3, 5));

        androidLeaderBoardManager();
    }

    /// <summary>
    /// The off and on looks take the texture name plus _Off and _On.
    /// </summary>
    private static GuiToggleDrawer toggle(string name, GameObject parent, MultiResolutionRect at, string texture)
    {
        GuiToggleDrawer t = add<GuiToggleDrawer>(obj(name, parent));
        t.settings = new GuiToggleDrawer.Settings();
        t.settings.rects = at;
        t.settings.offTexture = tex(texture + "_Off");
        t.settings.onTexture = tex(texture + "_On");
        return t;
    }

    private static void settingsScene(string leaveButton)
    {
        singletons();
        add<Camera>(obj("Main Camera", null, 0, 0, -10)).tag = "MainCamera";
        add<AndroidButtonsHandler>(obj("AndroidButtonsHandler"));
        SettingsMenuEventHandler handler = add<SettingsMenuEventHandler>(obj("SettingsMenu"));
        // The tilt and joystick toggles stay local; only buttonsToggle is kept on the handler.
        Toggle tilt = add<Toggle>(obj("TiltToggle"));
        Toggle joystick = add<Toggle>(obj("OnScreenJoystickToggle"));
        handler.buttonsToggle = add<Toggle>(obj("ButtonsToggle"));
        // The three control modes are one toggle group.
        tilt.group = joystick.group = handler.buttonsToggle.group = add<ToggleGroup>(handler.gameObject);
        // Only the settings menu has sliders: the first-install selections save no sensitivity.
        if (leaveButton == "MainMenuButton")
        {
            handler.tiltSensitivitySlider = add<Slider>(obj("TiltSensitivitySlider"));
            handler.joystickSensitivitySlider = add<Slider>(obj("JoystickSensitivitySlider"));
            handler.buttonsSensitivitySlider = add<Slider>(obj("ButtonsSensitivitySlider"));
            handler.tiltSensitivitySlider.onValueChanged.AddListener(handler.SliderUpdated);
            handler.joystickSensitivitySlider.onValueChanged.AddListener(handler.JoystickSliderUpdated);
            handler.buttonsSensitivitySlider.onValueChanged.AddListener(handler.ButtonsSliderUpdated);
        }
        // The leaderboard toggle and the four toggle listeners are wired in both variants; only
        // the sliders depend on leaveButton.
        handler.globalLeaderBoardsToggle = add<Toggle>(obj("LeaderBoardsToggle"));
        tilt.onValueChanged.AddListener(handler.TiltClicked);
        joystick.onValueChanged.AddListener(handler.OnScreenJoystickClicked);
        handler.buttonsToggle.onValueChanged.AddListener(handler.ButtonsClicked);
        handler.globalLeaderBoardsToggle.onValueChanged.AddListener(handler.LeaderBoardClicked);
        Button leave = add<Button>(obj(leaveButton));
        // Any name other than MainMenuButton gets the continue handler.
        if (leaveButton == "MainMenuButton") leave.onClick.AddListener(handler.MainMenuButtonClicked);
        else leave.onClick.AddListener(handler.ContinueButtonClicked);
    }

    private static void exitGameScene()
    {
        singletons();
        add<ShowGoogleAdsInterstitial>(obj("ShowGoogleAdsInterstitial"));
        add<GameExitingBehaviour>(obj("GameExiting"));
    }
}
