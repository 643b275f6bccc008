/*
 * Drives the end-of-race screen. Awake hides the ship carousel and casts the notifier. Start then
 * saves the last race's best lap as a track-wide best and a ship-specific best in PlayerPrefs,
 * asks the leaderboard manager for a rank and fills the result labels. The lock states of the next
 * track and the next rocket are captured before the times are reported and checked again
 * afterwards; anything locked before and open afterwards gets an "unlocked" notification. A newly
 * opened rocket also starts a camera pan coroutine and switches the saved selection to it.
 * FixedUpdate then polls the buttons to restart, go to the main menu, load the next track or show
 * the leaderboard.
 */
using System.Collections;
using UnityEngine;
public class RaceEndedBehaviour : MonoBehaviour 
{

	// Use this for initialization
	void Awake()
	{
		// The inspector field is typed as Behaviour and cast here. An assigned component that is
		// not a PlayerNotifier throws an InvalidCastException before Start runs.
		eventNotificationSystem = (PlayerNotifier) _notificationSystem;
		// The carousel is looked up by name and hidden only if it exists, so scenes without one
		// still work.
		spaceShipCarousel = GameObject.Find("Spaceship_Carousel");
		if(spaceShipCarousel != null)
		{
			spaceShipCarousel.SetActive(false);
		}
	}

	void Start()
	{
		if(LeaderBoardManager.getInstance() == null || !LeaderBoardManager.getInstance().globalLeaderBoardsEnabled)
		{
			leaderBoardButton.gameObject.SetActive(false);
		}
		highScoreHandler = new HighScoreHandler();

		bool nextTrackIsLocked = false;
		// Finds the first level that unlocks based on the current track's time and records its
		// lock state before this race's time is saved. With no match the value stays false.
		foreach(AccessController.Level currentLevel in AccessController.getInstance().levels)
		{
			if(currentLevel.basedOnTimeOfLevel.Equals(GlobalSettings.currentTrack))
			{
				nextTrackIsLocked = AccessController.getInstance().isLocked(currentLevel.name);
				break;
			}
		}
		// selectedRocket is zero based, so +1 is the following rocket. It is read before reporting
		// so the check at the end of Start can tell whether this race opened it.
		bool wasNextShipClosedBeforeLastRace = AccessController.getInstance().isLocked(GlobalSettings.selectedRocket + 1);

		// Each call stores the time when it is less than or equal to the stored best, so a tie
		// also counts as a best. Both calls always run, whatever the other returns.
		bool wasNewBest = highScoreHandler.reportTime(GlobalSettings.currentTrack, GlobalSettings.bestLapTimeOfLastFinishedRace);
		bool isShipSpecificBest = highScoreHandler.reportShipSpecificTime(GlobalSettings.currentTrack, GlobalSettings.getSelectedRocketName(), GlobalSettings.bestLapTimeOfLastFinishedRace);

		rankLabel.setText(string.Empty);
		LeaderBoardManager manager = LeaderBoardManager.getInstance();
		if(manager != null)
		{
			// A best of either kind is submitted and the rank label is filled asynchronously;
			// otherwise only the current rank is fetched.
			if((isShipSpecificBest || wasNewBest))
			{
				manager.reportTimeAndUpdateRankAsync(GlobalSettings.currentTrack, GlobalSettings.selectedRocket,
												GlobalSettings.bestLapTimeOfLastFinishedRace, rankLabel, "Your rank: ");
			}
			else
			{
				manager.updateRankTo(rankLabel, "Your rank: ",
				GlobalSettings.currentTrack);
			}

		}
		else
		{
			rankLabel.setText("not connected");
		}

		// Example: 83.456 formats as "83.46" and is shown as "83:46".
		string timeMessage = "time: " + GlobalSettings.bestLapTimeOfLastFinishedRace.ToString("0.00").Replace('.',':');
		if(wasNewBest || isShipSpecificBest)
		{
			bonusLabel.setText("Excellent!");
		}
		else
		{
			bonusLabel.setText("Good!");
		}
		timeLabel.setText(timeMessage);
		// This reads the ship-specific best after the report above, so a lower or equal time from
		// this race is already included.
		yourBestLabel.setText("Your best: " + highScoreHandler.getBestTime(GlobalSettings.currentTrack, GlobalSettings.getSelectedRocketName()).ToString("0.00"));
		
		ifNextLevelIsClosedShowTimeImprovementNeedToOpenAndDisableNextTrackButton(wasNewBest, nextTrackIsLocked);
		if(wasNextShipClosedBeforeLastRace)
		{
			checkIfNextShipOpenedAndDoSomeEfect();
		}
	}

	/// <summary>
	/// Waits until the spaceman's layer-0 animation reaches normalizedTime 0.75, then moves the
	/// menu camera's x toward the target once per frame. It steps 0.2 units while farther than 0.3,
	/// then a twentieth of the remaining gap. The loop ends only when x equals the target exactly.
	/// Example: from 1.0 away, four 0.2 steps leave 0.2, and the next step is 0.01.
	/// </summary>
	private IEnumerator waitForSpacemanToFinishJumpAndThenMoveCameraXSmoothlyTo(float x)
	{
		//one could use an animation event to trigger the movement
		//but this is simpler for now
		
		GameObject spaceMan = GameObject.Find("SpacemanModel");
		Animator spaceManAnimator = spaceMan.GetComponent<Animator>();
		while(spaceManAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.75f)
		{
			yield return null;
		}

		GameObject camera = GameObject.Find("MenuCamera");
		float cameraX = camera.transform.position.x;
		while(cameraX != x)
		{
			float distance = Mathf.Abs(x - camera.transform.position.x);
			float direction = (x > camera.transform.position.x ? 1.0f : -1.0f);
			if(distance < 0.0001f)
			{
				camera.transform.position = new Vector3(x, camera.transform.position.y, camera.transform.position.z);
			}
			
			if(distance > 0.3f)
			{
				camera.transform.position = new Vector3(camera.transform.position.x + (direction) * (0.2f), camera.transform.position.y, camera.transform.position.z);
			}
			else
			{
				camera.transform.position = new Vector3(camera.transform.position.x + (direction) * (distance/20f), camera.transform.position.y, camera.transform.position.z);
			}
			
			cameraX = camera.transform.position.x;
			yield return null;
		}
	}

	private void increaseButtonsSensitivityForFasterRocket()
	{
		// Each unlocked rocket adds 0.1. selectNextShip persists the new value.
		GlobalSettings.buttonsSensitivity += 0.1f;
	}

	private void checkIfNextShipOpenedAndDoSomeEfect()
	{
		AccessController accessController = (AccessController) AccessController.instance;
		if(!accessController.isLocked(GlobalSettings.selectedRocket + 1)) //since indexing is zero based, rocket 1 indicates following rocket
		{
			eventNotificationSystem.notifyPlayer("Rocket unlocked");
			// repositioning between ships
			string spaceshipPositionerName = GlobalSettings.selectedRocket + 1 == 1 ? "Spaceship_Positioner_Skilled" : "Spaceship_Positioner_Expert";
			GameObject SpaceshipPositioner = GameObject.Find(spaceshipPositionerName);
			// The pan runs across later frames, while selectNextShip below changes the selection
			// immediately.
			StartCoroutine(waitForSpacemanToFinishJumpAndThenMoveCameraXSmoothlyTo(SpaceshipPositioner.transform.position.x));
			
			selectNextShip();
		}
	}

	private void selectNextShip()
	{
		if(GlobalSettings.selectedRocket >= 2) //tri is the last possible ship, no next ship possible
		{
			return; //do nothing, no further ship to unlock
		}

		// Sensitivity is raised before it is written, and Save flushes both keys to disk.
		GlobalSettings.selectedRocket++;
		increaseButtonsSensitivityForFasterRocket();
		PlayerPrefs.SetFloat("buttonsSensitivity", GlobalSettings.buttonsSensitivity);
		PlayerPrefs.SetInt("selectedRocket", GlobalSettings.selectedRocket);
		PlayerPrefs.Save(); 
	}	

	/// <summary>
	/// Only the first level whose unlock is based on the current track is handled. If no level
	/// matches, the label and the button are left unchanged.
	/// </summary>
	private void ifNextLevelIsClosedShowTimeImprovementNeedToOpenAndDisableNextTrackButton(bool wasNewBest, bool nextTrackWasNotOpenBeforeLastRace)
	{
		string currentTrack = GlobalSettings.currentTrack;
		AccessController accessController = (AccessController) AccessController.instance; 
		foreach(AccessController.Level currentLevel in accessController.levels)
		{
			if(currentLevel.basedOnTimeOfLevel.Equals(currentTrack))
			{
				if(accessController.isLocked(currentLevel.name))
				{
					// Shows the gap between this race's best lap and the level's time limit.
					// Example: a best of 65.30 against a limit of 60.00 gives "5:30 to open next
					// track".
					nextAchievementLabel.setText((GlobalSettings.bestLapTimeOfLastFinishedRace - currentLevel.timeLimit).ToString("0.00").Replace('.',':') + " to open next track");
					nextTrackButton.setLocked(true); 					
				}
				else //level was not locked
				{
					// The parameter is the lock state read in Start before the time was saved.
					// Locked then and open now, together with a new best, marks a track opened by
					// this race.
					bool wasTrackNotOpenBeforeNewBest = (wasNewBest && nextTrackWasNotOpenBeforeLastRace);
					if(wasTrackNotOpenBeforeNewBest) 
					{		
						nextAchievementLabel.setText("Next track is now open!");
						eventNotificationSystem.notifyPlayer("Track unlocked");
					}
					else if(wasNewBest)
					{
						nextAchievementLabel.setText("New record!");
					}
					else
					{
						nextAchievementLabel.setText(string.Empty);
					}

				}
				break;
			}
		}
	}

	/// <summary>
	/// Each press flag is reset after it is handled, so a press acts once. A press on the locked
	/// next-track button is not handled, and its flag is not reset.
	/// </summary>
	void FixedUpdate()
	{
		if (restartButton.wasPressed())
		{
			string currentTrack = GlobalSettings.currentTrack;
			LevelLoader.getInstance().StartCoroutineToLoadLevel(currentTrack,0.2f);
			restartButton.resetWasPressed();
		}

		if (mainMenuButton.wasPressed())
		{
			LevelLoader.getInstance().StartCoroutineToLoadLevel("RacingStartMenuScene",0.35f);
			mainMenuButton.resetWasPressed();
		}
		
		if (nextTrackButton.wasPressed() && !nextTrackButton.isLocked())
		{
			loadNextLevel();
			nextTrackButton.resetWasPressed();
		}
		
		if(leaderBoardButton != null && leaderBoardButton.wasPressed())
		{
			LeaderBoardManager.getInstance().showLeaderBoardForCurrentTrack();
			leaderBoardButton.resetWasPressed();
		}
	}
	
	/// <summary>
	/// Advances to the next entry of trackLevelNames and wraps after the last one. Example: with 4
	/// tracks, id 3 becomes 4 and wraps to 0. The track and rocket are written to PlayerPrefs
	/// before loading starts.
	/// </summary>
	private void loadNextLevel()
	{
		int trackID = GlobalSettings.getTrackId(GlobalSettings.currentTrack);
		trackID++;
		if(trackID >= GlobalSettings.trackLevelNames.Length)
		{
			trackID = 0;
		}
		

		string nextLevel = GlobalSettings.trackLevelNames[trackID];
		GlobalSettings.currentTrack = nextLevel;
		PlayerPrefs.SetString("currentTrack", GlobalSettings.currentTrack);
		PlayerPrefs.SetInt("selectedRocket", GlobalSettings.selectedRocket);
		LevelLoader.getInstance().StartCoroutineToLoadLevel(nextLevel, 0.25f);
	}
	
	
	/// <summary>
	/// Stores best lap times in PlayerPrefs under keys built from the track name: "_besttime" for
	/// the track-wide best and "_&lt;rocket&gt;_besttime" per ship. A missing or non-positive
	/// stored value is treated as noBestTimeIndicator, so any first real time beats it.
	/// </summary>
	public class HighScoreHandler : LeaderBoard
	{
		/// <summary>
		/// A sentinel far above any lap time, used both as "no best yet" and as the comparison
		/// baseline.
		/// </summary>
		public const float noBestTimeIndicator = 100000000000f; 
		
		public HighScoreHandler()
		{}
		
		public bool reportTime(string currentTrack, float time)
		{
			float highScore = noBestTimeIndicator;
			int trackID = GlobalSettings.getTrackId(currentTrack);
			if(PlayerPrefs.HasKey(GlobalSettings.trackNames[trackID] + "_besttime"))
			{
				highScore = PlayerPrefs.GetFloat(GlobalSettings.trackNames[trackID]+"_besttime");
			}
			
			if(highScore <= 0.0f)
			{
				highScore = noBestTimeIndicator;
			}
			
			// An equal time also counts and is rewritten, so reporting the same time twice returns
			// true both times.
			if(time <= highScore)
			{
				PlayerPrefs.SetFloat(GlobalSettings.trackNames[trackID] + "_besttime", time);
				PlayerPrefs.Save();
				return true;
			}
			
			return false;
		}

		public bool reportShipSpecificTime(string currentTrack, string rocket, float time)
		{
			float highScore = noBestTimeIndicator;
			int trackID = GlobalSettings.getTrackId(currentTrack);
			if(PlayerPrefs.HasKey(GlobalSettings.trackNames[trackID] + "_" + rocket + "_besttime"))
			{
				highScore = PlayerPrefs.GetFloat(GlobalSettings.trackNames[trackID] + "_" + rocket + "_besttime");
			}
			
			if(highScore <= 0.0f)
			{
				highScore = noBestTimeIndicator;
			}
			
			if(time <= highScore)
			{
				PlayerPrefs.SetFloat(GlobalSettings.trackNames[trackID] + "_" + rocket + "_besttime", time);
				PlayerPrefs.Save();
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Returns noBestTimeIndicator when no positive value is stored for the track.
		/// </summary>
		public float getBestTime(string currentTrack)
		{
			float bestTime = noBestTimeIndicator;
			int trackID = GlobalSettings.getTrackId(currentTrack);
			if(PlayerPrefs.HasKey(GlobalSettings.trackNames[trackID] + "_besttime"))
			{
				bestTime = PlayerPrefs.GetFloat(GlobalSettings.trackNames[trackID] + "_besttime");
			}
			if(bestTime <= 0)
			{
				bestTime = noBestTimeIndicator;
			}
			return bestTime;
		}

		public float getBestTime(string currentTrack, string ship)
		{
			float bestTime = noBestTimeIndicator;
			int trackID = GlobalSettings.getTrackId(currentTrack);
			if(PlayerPrefs.HasKey(GlobalSettings.trackNames[trackID] + "_" + ship + "_besttime"))
			{
				bestTime = PlayerPrefs.GetFloat(GlobalSettings.trackNames[trackID] + "_" + ship + "_besttime");
			}
			if(bestTime <= 0)
			{
				bestTime = noBestTimeIndicator;
			}
			return bestTime;
		}
		
	}	


	public GuiButtonDrawer restartButton; 
	public GuiButtonDrawer mainMenuButton;
	public LockableGuiButtonDrawer nextTrackButton;
	public GuiTextureLabelDrawer timeLabel;
	public GuiTextureLabelDrawer yourBestLabel;
	public GuiTextureLabelDrawer nextAchievementLabel;
	public GuiTextureLabelDrawer rankLabel;
	public GuiTextureLabelDrawer bonusLabel;
	public GuiButtonDrawer leaderBoardButton;

	/// <summary>
	/// Assigned in the inspector; Awake casts it to PlayerNotifier.
	/// </summary>
	public Behaviour _notificationSystem;
	private PlayerNotifier eventNotificationSystem;
	private HighScoreHandler highScoreHandler;
	private GameObject spaceShipCarousel;
}
