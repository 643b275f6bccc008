/*
 * Runs the in-race HUD on top of GameControllerBehaviour. Start sizes the GUI bar, the restart and
 * pause-settings textures and the lap, time and best-time text offsets by the MenuRenderer
 * resolution multipliers, scales the fonts and hides the pause menu. LateUpdate replaces the base
 * class's version. Each frame it asks the finish-line TimeKeeper for the race state and shows a
 * start message before the race, staggered updates during it, and "Finished!" with the best lap
 * afterwards.
 */
using UnityEngine;

public class RacingGameControllerBehaviour : GameControllerBehaviour
{
	protected override void Start()
	{
		base.Start();
		menuRenderer = MenuRenderer.getInstance();
		adjustFontSizesAccordingToResolution();
		GameObject backgroundContainingGameGUI = GameObject.Find("GUI_bar");
		// The layout uses a 2048 by 198 bar. Example: with both multipliers at 0.5 the inset is
		// 1024 by 99, offset downward by the negative y.
		Rect pixelInset = new Rect(0, -198*MenuRenderer.screenResolutionYMultiplier, 2048*MenuRenderer.screenResolutionXMultiplier, 198*MenuRenderer.screenResolutionYMultiplier);
		backgroundContainingGameGUI.GetComponent<GUITexture>().pixelInset = pixelInset;
		
		GameObject restartRaceButton = GameObject.Find("GUI texture: Restart");
		pixelInset = new Rect(0, -198*MenuRenderer.screenResolutionYMultiplier, 180*MenuRenderer.screenResolutionXMultiplier, 198*MenuRenderer.screenResolutionYMultiplier);
		restartRaceButton.GetComponent<GUITexture>().pixelInset = pixelInset;
		
		GameObject settingsButton = GameObject.Find("GUI texture: PauseSettings");
		pixelInset = new Rect(-180*MenuRenderer.screenResolutionXMultiplier, -198*MenuRenderer.screenResolutionYMultiplier, 180*MenuRenderer.screenResolutionXMultiplier, 198*MenuRenderer.screenResolutionYMultiplier);
		settingsButton.GetComponent<GUITexture>().pixelInset = pixelInset;
		
		guiTextLap.pixelOffset = MenuRenderer.newVector2Scaled(324, -14);
		guiTextTime.pixelOffset = MenuRenderer.newVector2Scaled(890, -20);
		guiTextBestTime.pixelOffset = MenuRenderer.newVector2Scaled(1482, -14);

		OnGuiOptimizer.disableEvents();

		pauseMenu.SetActive(false);

		optimizeGuiTextFontTextures();
	}

	void optimizeGuiTextFontTextures()
	{
		// Fills the lap and best-time texts with long digit strings at start; LateUpdate
		// overwrites them from the race state.
		showMessage("1234567890123456789012",guiTextLap);
		showMessage("1234567890123",guiTextBestTime);
	}

	public bool showFPS = true;

	/// <summary>
	/// These are static so the first sizes seen survive scene reloads. -1 marks "not stored yet",
	/// so scaling always starts from the unscaled sizes instead of compounding on every load.
	/// </summary>
	static private float originalLapFontSize = -1.0f;
	static private float originalBestTimeFontSize = -1.0f;
	static private float originalTimeFontSize = -1.0f;

	private void storeOriginalFontSizesOnce()
	{
		if (originalLapFontSize < 0.0f)
		{
			originalLapFontSize = guiTextLap.fontSize;
		}

		if (originalBestTimeFontSize < 0.0f)
		{
			originalBestTimeFontSize = guiTextBestTime.fontSize;
		}

		if (originalTimeFontSize < 0.0f)
		{
			originalTimeFontSize = guiTextTime.fontSize;
		}
	}

	private void adjustFontSizesAccordingToResolution()
	{
		storeOriginalFontSizesOnce();
		if (guiTextLap != null)
		{
			guiTextLap.fontSize = menuRenderer.calculateFontSize(originalLapFontSize);
		}

		if (guiTextBestTime != null)
		{
			guiTextBestTime.fontSize = menuRenderer.calculateFontSize(originalBestTimeFontSize);
		}

		if (guiTextTime != null)
		{
			guiTextTime.fontSize = menuRenderer.calculateFontSize(originalTimeFontSize);
		}
	}

	protected override void LateUpdate()
	{
		showRacingGui();	
	}

	void showRacingGui()
	{
		TimeKeeper finishLineTimeKeeper = getFinishLineTimeKeeper();
		if (!finishLineTimeKeeper.hasRaceStarted())
		{
			showMessage(getRaceHasntStartedMessage(),guiTextTime);
			
			showMessage(string.Empty,guiTextLap); 
			showMessage(string.Empty,guiTextBestTime);
		}
		else if (!finishLineTimeKeeper.isRaceFinished())
		{
			// Updates are spread over frames: the time text on odd frames, the lap text on frames
			// divisible by 30, and the best time five frames later. Example: lap on frames 30 and
			// 60, best on 35 and 65.
			if (Time.frameCount % 2 == 1)
			{
				showMessage(getCurrentRaceTimeMessage(),guiTextTime);
			}
			
			if (Time.frameCount % 30 == 0)
			{
				string lapString = "Lap: " + finishLineTimeKeeper.getCurrentLap() + "/" + finishLineTimeKeeper.getTotalLaps();
				showMessage(lapString,guiTextLap);
			}
			
			if (Time.frameCount % 30 == 5)
			{			
				showMessage(getBestLapTimeMessage(),guiTextBestTime);
			}
		}
		else
		{
			showMessage("Finished!",guiTextTime);
			
			showMessage(string.Empty,guiTextLap); 
			showMessage(getBestLapTimeMessage(),guiTextBestTime);
		}
	}
	
	private void showMessage(string message, GUIText guiText)
	{
		if(guiText != null)
		{
			guiText.text = message;
		}
	}
	
	private string getCurrentRaceTimeMessage()
	{
		// Measures from the time keeper's lap start time, not from the start of the race.
		return "Time: " + (Time.time - getFinishLineTimeKeeper().getLapStartTime()).ToString("0.00");
	}
	
	private string getBestLapTimeMessage()
	{
		// Shows nothing while the time keeper reports the first lap.
		if(getFinishLineTimeKeeper().isFirstLap()) 
		{
			return string.Empty;
		}
		return "Best: " + getFinishLineTimeKeeper().getBestLapTime().ToString("0.00");
	}
	
	private string getRaceHasntStartedMessage()
	{
		return "     Go!";
	}

	MenuRenderer menuRenderer;
}
