using UnityEngine;

public class SpecialGameEvents :MonoBehaviour {

	public Behaviour _notificationSystem;
	private PlayerNotifier eventNotificationSystem;

	public bool firstRoundStartedNotification = false;
	public bool boostLoadedNotification = false;
	public bool bestLapEverNotification = false;
	public bool lastLapStartedNotification = false;
	public bool disqualifiedByDeathNotification = false;
	
	private RaceEndedBehaviour.HighScoreHandler highScoreHandler;
	
	private float newLapTime = float.MaxValue;
	private bool checkForUnlockedEvent = false;
	private bool alreadyNotifiedTrackUnlocked = false;
	private bool alreadyNotifiedRocketUnlocked = false;

	// Use this for initialization
	void Start () {
		// The inspector field is typed Behaviour; this cast throws if the assigned component is
		// not a PlayerNotifier.
		eventNotificationSystem = (PlayerNotifier) _notificationSystem;
		if (firstRoundStartedNotification) {
			setupFirstRoundStartedEvent();
		}
		if (boostLoadedNotification) {
			TurboBooster booster = GameObject.FindGameObjectWithTag("Player").GetComponent<TurboBooster>();
			booster.OnBoostLoaded += OnBoostLoaded;
		}
		if (bestLapEverNotification) {
			highScoreHandler = new RaceEndedBehaviour.HighScoreHandler();
			// MaxValue means any finished lap counts as faster on the training ground.
			float bestTime = float.MaxValue;
			// there is no highscore storing for training ground
			if (GlobalSettings.currentTrack != "Track_TrainingGrounds") {
				bestTime = highScoreHandler.getBestTime(GlobalSettings.currentTrack);
			}
			// bestTime is captured once and never updated, so every lap faster than the best
			// stored at start sets the flag, not only a new record.
			getFinishLine().OnRoundEnded += delegate(float lapTime) {
				if (lapTime < bestTime) {
				    newLapTime = lapTime;
					checkForUnlockedEvent = true;
				}
			};
		}
		if (lastLapStartedNotification) {
			setupLastLapStartedEvent();
		}
		if (disqualifiedByDeathNotification) {
			GameObject ship = GameObject.FindGameObjectWithTag("Player");
			ship.GetComponent<PlayerRocketBehavior>().OnDied += delegate() {
				eventNotificationSystem.notifyPlayer("Disqualified");
			};
		}
	}

	/// <summary>
	/// The flag set by the lap handler is consumed here, so several laps between checks collapse
	/// into one check against the last qualifying time.
	/// </summary>
	private void doEvery32ndFrame() {
		if (bestLapEverNotification && checkForUnlockedEvent) {
			AccessController accessController = (AccessController) AccessController.instance;
			// Only the first level based on the current track is considered; the break stops after
			// it whether or not it was locked.
			foreach (AccessController.Level level in accessController.levels) {
				if (level.basedOnTimeOfLevel.Equals(GlobalSettings.currentTrack)) {
					if (accessController.isLocked(level.name) && level.timeLimit >= newLapTime) {
						if (!alreadyNotifiedTrackUnlocked) {
							eventNotificationSystem.notifyPlayer("Track unlocked");
							alreadyNotifiedTrackUnlocked = true;
						}
					}
					break;
				}
			}
			// Only the rocket after the selected one is checked, and only while that index is at
			// most 2, so rockets needs at least three entries.
			if (GlobalSettings.selectedRocket < 2) {
				int nextRocket = GlobalSettings.selectedRocket + 1;
				if (accessController.isLocked(nextRocket) && accessController.rockets[nextRocket].basedOnTimeOfLevel == GlobalSettings.currentTrack
				    					&& accessController.rockets[nextRocket].timeLimit >= newLapTime) {
					if (!alreadyNotifiedRocketUnlocked) {
						eventNotificationSystem.notifyPlayer("Rocket unlocked");
						alreadyNotifiedRocketUnlocked = true;
					}
				}
			}
			checkForUnlockedEvent = false;
		}
	}

	void Update() {
		// only check every 32nd frame that any true events have been ligged. no need to check all the time
		if (Time.frameCount % 32 == 0) {
			doEvery32ndFrame();
		}
	}

	private void setupFirstRoundStartedEvent() {
		getFinishLine().OnFirstRoundStarted += OnFirstRoundStartedEvent;
	}

	private void OnFirstRoundStartedEvent(string s) {
		eventNotificationSystem.notifyPlayer("Race started");
	}

	private void setupLastLapStartedEvent() {
		getFinishLine().OnLastRoundStarted += OnLastRoundStartedEvent;
	}

	private void OnLastRoundStartedEvent() {
		eventNotificationSystem.notifyPlayer("Final lap");
	}

	private void OnBoostLoaded() {
		SfxHandler.getInstance().playSound(SfxHandler.getInstance().boostLoaded);
	}

	private FinishLineBehaviour getFinishLine() {
		// Finds the finish line by object name and takes its first Behaviour, which must be a
		// FinishLineBehaviour or the cast throws.
		GameObject finishLine = GameObject.Find("Maalilippu");
		FinishLineBehaviour finishLineBehaviour = (FinishLineBehaviour)finishLine.GetComponent<Behaviour>();
		return finishLineBehaviour;
	}
}
