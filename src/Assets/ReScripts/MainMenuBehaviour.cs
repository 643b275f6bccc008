/*
 * Runs the main menu and keeps it in step with the persistent settings. Awake loads saved
 * preferences into GlobalSettings, filling in defaults for missing keys (and picking a random
 * input mode if none is stored), then sets the audio and music toggles to match. Start marks level
 * locks, writes best times and later leaderboard ranks, and turns the carousel to the selected
 * ship. FixedUpdate turns vertical swipes on carousel targets into simulated clicks on the next
 * and previous ship buttons. LateUpdate handles those clicks along with the toggles and other
 * buttons, saving preferences after changes. OnGUI draws a modal message window while one is
 * requested and otherwise draws the IMGUI menu for the current context.
 */
using UnityEngine;
using System.Collections;

public class MainMenuBehaviour : MonoBehaviour {
	
	/// <summary>
	/// Decides which levels and rockets are locked and removes rocket locks.
	/// </summary>
	public AccessController levelAccessController;
	
	public GuiButtonDrawer settingsButton;
	public GuiToggleDrawer musicToggle;
	public GuiToggleDrawer audioToggle;
	public GuiToggleDrawer ghostToggle;
	public GuiButtonDrawer leaderBoardButton;
	public GuiButtonDrawer helpCreditsButton;
	public LockableGuiButtonDrawer nextShipButton;
	public LockableGuiButtonDrawer previousShipButton;
	
	public SpaceShipCarousel spaceShipCarousel;
	public GameObject[] CarouselSwipeTargets;
	/// <summary>
	/// True from a touch that began on a swipe target until a swipe triggers or every touch lifts.
	/// </summary>
	private bool isSwipingShip = false;
	private Vector2 startSwipingPosition;
	
	
	/// <summary>
	/// Set by openWindowWithText and cleared by the window's OK button; while true, OnGUI draws
	/// only the modal window.
	/// </summary>
	private bool doTextWindowInOnGui = false;
	private string textWindowContent;
	
	//GUI helper vars
	bool guiWindowSetupDone = false;
	/// <summary>
	/// These rects, textures and style are copied once from the ModalWindow scene objects in
	/// onGuiWindow; guiWindowSetupDone records that the copy has been made.
	/// </summary>
	private Rect modalWindowRect;
	private Texture modalWindowTexture;
	
	private Rect modalButtonRect;
	private Texture modalButtonTexture;
	
	private Rect modalTextRect;
	private GUIStyle modalTextGuiStyle;
	//GUI end
	
	void Awake(){
		// Preferences load first because the toggles read GlobalSettings. A null reference, for
		// example from an unassigned toggle, is logged so the menu still starts.
		try
		{
			loadPlayerPreferences();
			
			// A toggle starts off exactly when its setting is off.
			audioToggle.settings.startOff = GlobalSettings.audioIsOn == false;
			musicToggle.settings.startOff = GlobalSettings.musicIsOn == false;
		}
		catch(System.NullReferenceException e)
		{
			Debug.Log(e.Message);
		}
	}
		
	/// <summary>
	/// Booleans are stored as 1 or 0 and the input mode in its string form; Save writes all keys to
	/// disk.
	/// </summary>
	void savePlayerPreferences() {
		PlayerPrefs.SetInt("audioIsOn", GlobalSettings.audioIsOn ? 1 : 0);
		PlayerPrefs.SetInt("musicIsOn", GlobalSettings.musicIsOn ? 1 : 0);
		PlayerPrefs.SetString("currentTrack", GlobalSettings.currentTrack);
		PlayerPrefs.SetInt("selectedRocket", GlobalSettings.selectedRocket);
		
		PlayerPrefs.SetString("inputMode", PlayerInput.inputModeAsString(GlobalSettings.inputMode));
		
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Set when no input mode was stored; loadRacingLevel then opens FreshInstallSelections instead
	/// of the chosen track.
	/// </summary>
	bool isFreshInstall = false;
	
	/// <summary>
	/// For each key, the stored value is used if present, otherwise the matching AfterFreshInstall
	/// default. A stored boolean counts as on only when the int is exactly 1. Ghost is always
	/// switched on.
	/// </summary>
	void loadPlayerPreferences() {
		if (PlayerPrefs.HasKey("audioIsOn")) {
			GlobalSettings.audioIsOn = PlayerPrefs.GetInt("audioIsOn") == 1;
		} else {
			GlobalSettings.audioIsOn = GlobalSettings.audioIsOnAfterFreshInstall;
		}
		if (PlayerPrefs.HasKey("musicIsOn")) {
			GlobalSettings.musicIsOn = PlayerPrefs.GetInt("musicIsOn") == 1;
		} else {
			GlobalSettings.musicIsOn = GlobalSettings.musicIsOnAfterFreshInstall;
		}
		if (PlayerPrefs.HasKey("musicIsOn")) {
			GlobalSettings.musicIsOn = PlayerPrefs.GetInt("musicIsOn") == 1;
		} else {
			GlobalSettings.musicIsOn = GlobalSettings.musicIsOnAfterFreshInstall;
		}
		
		GlobalSettings.ghostIsOn = true;
		
		if (PlayerPrefs.HasKey("selectedRocket")) {
			GlobalSettings.selectedRocket = PlayerPrefs.GetInt("selectedRocket");
		} else {
			GlobalSettings.selectedRocket = GlobalSettings.selectedRocketAfterFreshInstall;
		}
		if (PlayerPrefs.HasKey("currentTrack")) {
			GlobalSettings.currentTrack = PlayerPrefs.GetString("currentTrack");
		} else {
			GlobalSettings.currentTrack = GlobalSettings.currentTrackAfterFreshInstall;
		}
		
		if(PlayerPrefs.HasKey("inputMode")){
			GlobalSettings.inputMode = PlayerInput.inputModeFromString(
					PlayerPrefs.GetString("inputMode"));
		}
		else{
			// The integer overload of Random.Range excludes the upper bound, so randVal is 0, 1 or
			// 2, one value for each input mode.
			int randVal = Random.Range(0, 3);
			if(randVal == 0){
				GlobalSettings.inputMode = PlayerInput.InputMode.buttons;				
			}
			else if(randVal == 1){
				GlobalSettings.inputMode = PlayerInput.InputMode.onScreenJoystick;
			}
			else{
				GlobalSettings.inputMode = PlayerInput.InputMode.tilt;
			}
			isFreshInstall = true;
		}
		
		if(PlayerPrefs.HasKey("tiltSensitivity")){
			GlobalSettings.tiltSensitivity = PlayerPrefs.GetFloat("tiltSensitivity");			
		}
		else{
			GlobalSettings.tiltSensitivity = GlobalSettings.tiltSensitivityAfterFreshInstall;
		}
		
		if(PlayerPrefs.HasKey("joystickSensitivity")){
			GlobalSettings.joystickSensitivity = PlayerPrefs.GetFloat("joystickSensitivity");			
		}
		else{
			GlobalSettings.joystickSensitivity = GlobalSettings.joystickSensitivityAfterFreshInstall;
		}
		
		if(PlayerPrefs.HasKey("buttonsSensitivity")){
			GlobalSettings.buttonsSensitivity = PlayerPrefs.GetFloat("buttonsSensitivity");			
		}
		else{
			GlobalSettings.buttonsSensitivity = GlobalSettings.buttonsSensitivityAfterFreshInstall;
		}
	}
	
	/// <summary>
	/// Sets up level labels and locks, then rocket locks and the carousel, then the frame rate,
	/// hides the design-time window objects, and finally starts the leaderboard check.
	/// </summary>
	void Start () {
		updateTimesAndRanksToLevels();
		
		removeLocksFromOpenRockets();
		
		rotateToSelectedShip();
	
		Application.targetFrameRate = GlobalSettings.targetFrameRate;
		
		hideModalWindowLayoutDesignGameObjects();
	
		StartCoroutine(hideLeaderBoardButtonIfNotInUse());
	}
	
    IEnumerator hideLeaderBoardButtonIfNotInUse() {
		// The leaderboard check runs one frame after Start.
		yield return null;
		if(LeaderBoardManager.getInstance().globalLeaderBoardsEnabled == false){
			// The button is moved offscreen in every layout variant rather than disabled.
			Rect hidingRect = new Rect(-1000,-1000,0,0);
			leaderBoardButton.settings.rects.rect = hidingRect;
			leaderBoardButton.settings.rects.rect_16by9_iphone56 = hidingRect;
			leaderBoardButton.settings.rects.rect_3by2_iphone4 = hidingRect;
		}
	}
		
	/// <summary>
	/// Sets each level button's lock and writes the best time for the selected ship. After the
	/// leaderboard manager's cancel request and wait, the callback rewrites each label with a rank
	/// prefix.
	/// </summary>
	private void updateTimesAndRanksToLevels(){
		LevelSettings levelSettings = getLevelSettings();
		if(levelSettings == null){
			Debug.Log("failed to load level settings!!!");
		}
		
		LevelSettings.LevelSetting[] levels = getLevelSettings().levels;
		
		RaceEndedBehaviour.HighScoreHandler highScoreHandler = new RaceEndedBehaviour.HighScoreHandler();
		LeaderBoardManager leaderBoardManager = LeaderBoardManager.getInstance();
		string shipName = GlobalSettings.getSelectedRocketName();
		
		foreach(LevelSettings.LevelSetting level in levels){
			level.menuButton.setLocked(levelAccessController.isLocked(level.sceneName));
			
			if(level.menuTimeRankLabel != null){
				string sceneName = level.sceneName;
				
				float time = highScoreHandler.getBestTime(sceneName, shipName);
				// Two decimals, so 42.5 shows as "42.50"; the noBestTimeIndicator value shows as
				// "-.--".
				string timeFormatted = time.ToString("0.00");
				if(time == RaceEndedBehaviour.HighScoreHandler.noBestTimeIndicator){
					timeFormatted = "-.--";
				}
				
				level.menuTimeRankLabel.setText("Time: "+timeFormatted+" Rank: ..");
				
				// Only this time-only text remains until the delayed callback below runs.
				level.menuTimeRankLabel.setText("Time: "+timeFormatted);
			}
		}
		
		// The callback uses the levels, high score handler and ship name captured from this call,
		// and passes each label, its prefix and the scene name to updateRankTo.
		StartCoroutine(LeaderBoardManager.getInstance().sendCancelRequestToLoadsWaitAndThen(delegate(){
			foreach(LevelSettings.LevelSetting level in levels){
				if(level.menuTimeRankLabel != null){
					string sceneName = level.sceneName;
					
					float time = highScoreHandler.getBestTime(sceneName, shipName);
					string timeFormatted = time.ToString("0.00");
					if(time == RaceEndedBehaviour.HighScoreHandler.noBestTimeIndicator){
						timeFormatted = "-.--";
					}
					
					leaderBoardManager.updateRankTo( level.menuTimeRankLabel,"Time: "+timeFormatted +" Rank: ", level.sceneName );
				}
			}
		} ));
	}
	
	/// <summary>
	/// Moves every transform under ModalWindow, including the root, to (10000, 10000) at unit
	/// scale, which takes the layout objects off screen. onGuiWindow later reads their insets,
	/// textures and text settings. Throws if the root object is missing.
	/// </summary>
	void hideModalWindowLayoutDesignGameObjects(){
		GameObject gameObject = GameObject.Find ("ModalWindow");
		if (gameObject == null)
			throw new UnityException("ModalWindow gameobject not found, did you remove or rename it?!?");
					
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
		
		foreach(Transform transform in transforms){
			transform.position = new Vector3 (10000, 10000, 0);
			transform.localScale = new Vector3 (1, 1, 1);
		}
	}
	
	private void removeLocksFromOpenRockets(){
		AccessController levelAccess = levelAccessController;
	
		levelAccess.destroyRocketLocksForOpenRockets();		
	}
	
	private void rotateToSelectedShip(){
		spaceShipCarousel.rotateToShip(GlobalSettings.selectedRocket);
	}
	
	private void doChooseCircuitMenu(){	
	}

	private void modalWindowGui() {
	}
	
	/// <summary>
	/// Returns the positions of all current touches in index order, or an empty array when there
	/// are none.
	/// </summary>
	private Vector2[] getTouchedScreenPoints(){
		if(Input.touchCount == 0){
			return new Vector2[0];
		}
		
		Vector2[] touchedPositions = new Vector2[Input.touchCount];
		
		for(int i = 0; i < Input.touchCount; i++) {
			Touch touch = Input.GetTouch(i);
			
			touchedPositions[i] = touch.position;
		}
		
		return touchedPositions;
	}
	
	/// <summary>
	/// Packs positions of touches in the Began phase into the front of a full-size buffer, then
	/// copies them into an array of exact size. For example, three touches where only the third
	/// began give one element.
	/// </summary>
	private Vector2[] getStartedTouchScreenPoints(){
		if(Input.touchCount == 0){
			return new Vector2[0];
		}
		
		int startedTouchCount = 0;
		
		Vector2[] touchedPositions = new Vector2[Input.touchCount];
		
		for(int i = 0; i < Input.touchCount; i++) {
			Touch touch = Input.GetTouch(i);
			
			if(touch.phase == TouchPhase.Began){
				touchedPositions[startedTouchCount] = touch.position;
				startedTouchCount++;
			}
		}
		
		Vector2[] startedTouchedPositions = new Vector2[startedTouchCount];
		
		for(int i = 0; i < startedTouchedPositions.Length; i++) {
			startedTouchedPositions[i] = touchedPositions[i];
		}
		
		return startedTouchedPositions;
	}
	
	/// <summary>
	/// A swipe starts when a newly begun touch raycasts onto any CarouselSwipeTargets object,
	/// recording where that touch began. While any touch stays down, a vertical move of more than
	/// 25 pixels from that start clicks a ship button and ends the swipe; lifting every touch
	/// cancels it.
	/// </summary>
	private void FixedUpdate() {
		if(isSwipingShip == false){
			// touch almost beginning
			Vector2[] touches = getStartedTouchScreenPoints();
			if(touches.Length > 0){
				// set up rays
				foreach(Vector2 screenTouch in touches){
					RaycastHit hitInfo = new RaycastHit();
					
					// The main camera is looked up by tag for each started touch.
					Camera gameCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
					Ray ray = gameCamera.ScreenPointToRay(screenTouch);
					
		      		if (Physics.Raycast(ray, out hitInfo)){
						// raycast hit! let's see if it hit a swipe target
						foreach(GameObject target in CarouselSwipeTargets){
							if(target.Equals(hitInfo.transform.gameObject)){
								isSwipingShip = true;
								startSwipingPosition = screenTouch;
							}			
						}
					}
				}
			}		
		}
		
		if(isSwipingShip){
			// touch still down?
			Vector2[] touches = getTouchedScreenPoints();
			if(touches.Length > 0){
				// figure out distance
				foreach(Vector2 screenTouch in touches){
					Vector2 distance = (screenTouch-startSwipingPosition);
					
					// Screen y grows upward, so a start at y 300 and a touch at 330 give 30, which
					// is over 25 and selects the next ship.
					if(distance.y > 25.0f){
						nextShipButton.simulateClick();						
						isSwipingShip = false;
					}
					else if(distance.y < -25.0f){
						previousShipButton.simulateClick();						
						isSwipingShip = false;
					}
				}
			}
			else{
				isSwipingShip = false;
			}
		}
	}
	
	/// <summary>
	/// A setting is written and saved only when its toggle actually changes state, so each flip
	/// saves once. Switching audio off also switches the music toggle off.
	/// </summary>
	void LateUpdate () {
		try {
			if (audioToggle.isOff()) {
				if(GlobalSettings.audioIsOn){
					GlobalSettings.audioIsOn = false;
					musicToggle.turnOff();
					savePlayerPreferences();
				}
			} else {
				if(!GlobalSettings.audioIsOn){
					GlobalSettings.audioIsOn = true;
					savePlayerPreferences();
				}
			}
			
			if (musicToggle.isOff()) {
				if(GlobalSettings.musicIsOn){
					fadeOutMusic();
					GlobalSettings.musicIsOn = false;
					savePlayerPreferences();
				}
			} else {
				if(!GlobalSettings.musicIsOn){
					GlobalSettings.musicIsOn = true;
					startMusic();
					savePlayerPreferences();
				}
			}
			
			//make sure GameObjects has certain script in same object as LevelSettings
			LevelSettings levelSettings = getLevelSettings();
			
			// For each pressed level button: a locked level shows a message; otherwise a locked
			// selected rocket shows its time-limit message; otherwise the level loads. The press
			// is reset in every branch.
			foreach(LevelSettings.LevelSetting level in levelSettings.levels){
				if(level.menuButton.wasPressed()){
					if(level.menuButton.isLocked())
					{
						openWindowWithText("You need a better time\non previous track\nto access this level.");
						level.menuButton.resetWasPressed();
					}
					else if(levelAccessController.isLocked(GlobalSettings.selectedRocket) ) {

						// Rocket 1's message uses rockets[1]'s limit and Nudge; any other locked
						// rocket uses rockets[2]'s limit and A-Ring.
						if( GlobalSettings.selectedRocket == 1 ) {	
							openWindowWithText("You need to fly under\n" + AccessController.getInstance().rockets[1].timeLimit + 
								" seconds on Nudge\nto prove you can\nhandle this ship.");
						}
						else {
							openWindowWithText("You need to fly under\n" + AccessController.getInstance().rockets[2].timeLimit + 
								" seconds on A-Ring\nto prove you can\nhandle this ship.");
						}
						
						level.menuButton.resetWasPressed();
					}		
					else {
						
						loadRacingLevel(level.sceneName);
						level.menuButton.resetWasPressed();
					}
				}
			}
		} catch (System.NullReferenceException e) {
			Debug.Log(e.Message);
		}
		
		if(leaderBoardButton != null && leaderBoardButton.wasPressed()){
			LeaderBoardManager.getInstance().showLeaderboard();
			leaderBoardButton.resetWasPressed();
		}
		
		// Best times depend on the ship, so after a change preferences are saved and the level
		// labels are rebuilt.
		if(nextShipButton.wasPressed()){
			rotateCarouselAndSelectNextShip();
						
			nextShipButton.resetWasPressed();
			savePlayerPreferences();
			updateTimesAndRanksToLevels();
		}		
		if(previousShipButton.wasPressed()){
			rotateCarouselAndSelectPreviousShip();
						
			previousShipButton.resetWasPressed();
			savePlayerPreferences();
			updateTimesAndRanksToLevels();
		}
		
		if(helpCreditsButton.wasPressed()){			
			loadRacingLevel("Track_TrainingGrounds");
			helpCreditsButton.resetWasPressed();
		}
		
		if(settingsButton.wasPressed()){
			LevelLoader.getInstance().StartCoroutineToLoadLevel("SettingsMenu", 0.25f);
		}
	}
	
	private void openWindowWithText(string text){
		textWindowContent = text;
		doTextWindowInOnGui = true;
	}
	
	/// <summary>
	/// On first use, copies the window, button and text layout from the hidden scene objects and
	/// disables those objects. Each call then draws a full-screen modal window whose OK button
	/// clears doTextWindowInOnGui.
	/// </summary>
	private void onGuiWindow(){
		if(guiWindowSetupDone == false){
			GameObject.Find("ModalWindows_Background").transform.position = Vector3.zero;
			modalWindowRect = GameObject.Find("ModalWindows_Background").GetComponent<GUITexture>().pixelInset;
			//set relative to button height placement
			modalWindowRect.y = Screen.height/4 + modalWindowRect.y;
			modalWindowTexture = GameObject.Find("ModalWindows_Background").GetComponent<GUITexture>().texture;
			GameObject.Find("ModalWindows_Background").GetComponent<GUITexture>().enabled = false;
			
			modalButtonRect = GameObject.Find("ModalWIndows_OkButton").GetComponent<GUITexture>().pixelInset;
			modalButtonRect.y = Screen.height/4 +modalButtonRect.y;
			modalButtonTexture = GameObject.Find("ModalWIndows_OkButton").GetComponent<GUITexture>().texture;
			GameObject.Find("ModalWIndows_OkButton").GetComponent<GUITexture>().enabled = false;
		
			GUIText guiText = GameObject.Find("ModalWindow_Text").GetComponent<GUIText>();
			Vector2 pixelOffset = guiText.pixelOffset;
			
			// The text area spans the window width at a fixed height of 200, placed using the
			// GUIText's pixel offset less the window's y.
			modalTextRect = new Rect(modalWindowRect.x, pixelOffset.y - modalWindowRect.y, modalWindowRect.width, 200);
			
			modalTextGuiStyle = new GUIStyle(GUIStyle.none);
			modalTextGuiStyle.font = guiText.font;
			modalTextGuiStyle.fontSize = guiText.fontSize;
			modalTextGuiStyle.normal.textColor = guiText.color;
			modalTextGuiStyle.alignment = guiText.anchor;
			modalTextGuiStyle.wordWrap = true;
			
			guiWindowSetupDone = true;
			
			GameObject.Find("ModalWindow_Text").GetComponent<GUIText>().enabled = false;
		}
		
		
		// The window id is 0; the delegate ignores the id it is passed.
		GUI.ModalWindow(0, new Rect(0, 0, Screen.width, Screen.height), delegate(int _uselessId) {
			GUI.DrawTexture(modalWindowRect, modalWindowTexture);
			
			GUI.Label(modalTextRect, textWindowContent, modalTextGuiStyle);
			
			if(GUI.Button(modalButtonRect,
				modalButtonTexture,
				GUIStyle.none))
			{
				doTextWindowInOnGui = false;
					
			}
		}, string.Empty);
	}
	
	/// <summary>
	/// The index wraps past numRocketModels - 1 back to 0; the previous-ship method wraps below 0
	/// to 2.
	/// </summary>
	private void rotateCarouselAndSelectNextShip(){
		spaceShipCarousel.rotateToNextShip();
		GlobalSettings.selectedRocket++;
		
		if(GlobalSettings.selectedRocket >= GlobalSettings.numRocketModels){
			GlobalSettings.selectedRocket = 0;
		}
	}
	private void rotateCarouselAndSelectPreviousShip(){
		spaceShipCarousel.rotateToPreviousShip();
		GlobalSettings.selectedRocket--;
		
		if(GlobalSettings.selectedRocket < 0){
			GlobalSettings.selectedRocket = 2;
		}
	}
	
	private void fadeOutMusic() {
		MusicPlayer.getInstance().fadeOutMusicQuickly();
	}
	
	private void startMusic() {
		MusicPlayer.getInstance().startMainMenuMusic();
	}
	
	[System.Serializable]
	public class ButtonsConfig {
		/// <summary>
		/// Sizes used by the IMGUI buttons in OnGUI.
		/// </summary>
		public int width = 250;
		public int height = 100;
		
		public Vector2 startServerPos = new Vector2(100, 100);
		public Vector2 refreshHostsPos = new Vector2(100, 250);
	}
	
	public ButtonsConfig buttonsConfig;
	
	private enum MenuContext {
		main,
		weaponSelection,
		joinExisting
	}
	public bool ShowRacingGameOption = false;
	public bool ShowCaveDuelGameOption = false;
	
	private MenuContext context;
	
	/// <summary>
	/// While a message is flagged, only the modal window is drawn. In the main context the
	/// multiplayer buttons appear only when both show flags are set: Start sets server-game flags,
	/// two buttons switch context, and the single player and racing buttons load DuelCaveScene and
	/// CaveScene.
	/// </summary>
	void OnGUI () {
		if(doTextWindowInOnGui){
			onGuiWindow();
			return;
		}
		
		if(context == MenuContext.main) {
			if(ShowCaveDuelGameOption && ShowRacingGameOption){
				if(startServerButton()) {
					GlobalSettings.isSinglePlayerGame = false;
					GlobalSettings.isServerGame = true;
					GlobalSettings.isClientGame = false;
					GlobalSettings.isRacingGame = false;
				}
				if(goToWeaponSelectionButton()) {
					context = MenuContext.weaponSelection;
				}
				
				if(joinExistingGameButton()) {
					context = MenuContext.joinExisting;
				}
				
				// Rows are 110 pixels apart from y = 100, so row 0 sits at 100 and row 1 at 210.
				int lineIndex = 0;
				if (GUI.Button(new Rect(400,100+110*(lineIndex),300,100), "Single player")) {
					GlobalSettings.isClientGame = false;
					GlobalSettings.isServerGame = false;
					GlobalSettings.isSinglePlayerGame = true;
					
					GlobalSettings.isRacingGame = false;
					
					LevelLoader.getInstance().loadLevelNow("DuelCaveScene");
				}
				lineIndex++;
				if (GUI.Button(new Rect(400,100+110*(lineIndex),300,100), "Racing game")) {
					GlobalSettings.isClientGame = false;
					GlobalSettings.isServerGame = false;
					GlobalSettings.isSinglePlayerGame = true;
					
					GlobalSettings.isRacingGame = true;
					
					LevelLoader.getInstance().loadLevelNow("CaveScene");
				}
			}
			else if(ShowRacingGameOption && ShowCaveDuelGameOption == false){
				
			}
		}
		else if(context == MenuContext.weaponSelection) {
			if(GUI.Button(new Rect(100,100, buttonsConfig.width, buttonsConfig.height), "Done selecting my weapons")) {
				context = MenuContext.main;
			}
		}
		else if(context == MenuContext.joinExisting) {
			
			int lineIndex = 0;
			
			
			lineIndex++;
			if (GUI.Button(new Rect(400,100+110*(lineIndex),300,100), "Return to main menu")) {
				context = MenuContext.main;
			}
		}
	}
	
	/// <summary>
	/// Marks a single-player racing game, stores and saves the track, then loads
	/// FreshInstallSelections if no input mode was stored, otherwise the track itself.
	/// </summary>
	void loadRacingLevel(string level){
		GlobalSettings.isClientGame = false;
		GlobalSettings.isServerGame = false;
		GlobalSettings.isSinglePlayerGame = true;
		
		GlobalSettings.isRacingGame = true;
		
		GlobalSettings.currentTrack = level;
		
		savePlayerPreferences();
		
		if(isFreshInstall){
			LevelLoader.getInstance().StartCoroutineToLoadLevel("FreshInstallSelections", 0.25f);
		}
		else{
			LevelLoader.getInstance().StartCoroutineToLoadLevel(level, 0.25f);
		}
	}
	
	private bool startServerButton() {
		return GUI.Button(new Rect(100,100, buttonsConfig.width, buttonsConfig.height), "Start a game");
	}
	
	private bool joinExistingGameButton() {
		return GUI.Button(new Rect(100,250, buttonsConfig.width, buttonsConfig.height), "Join a game");
	}
	
	private bool goToWeaponSelectionButton() {
		return GUI.Button(new Rect(100,400, buttonsConfig.width, buttonsConfig.height), "Choose your weapons");
	}
	
	private LevelSettings _levelSettings;
	/// <summary>
	/// Finds the LevelSettings object on the first call and caches its component; later calls
	/// return the cached value.
	/// </summary>
	private LevelSettings getLevelSettings() {
		if(_levelSettings == null) {
			GameObject go = GameObject.Find("LevelSettings");
			
			_levelSettings = go.GetComponent<LevelSettings>();
		}
		
		return _levelSettings;
	}
}
