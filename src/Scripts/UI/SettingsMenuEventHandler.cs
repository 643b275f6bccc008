/*
 * Drives the settings screen. Start copies the stored input mode, sensitivities and leaderboard
 * flag into the controls; the toggle and slider callbacks write straight into GlobalSettings; and
 * the two exit buttons save to PlayerPrefs before loading the next scene. Only the slider of the
 * chosen input mode stays interactable. The leaderboard flag read at Start is kept so that leaving
 * can tell whether it changed and, when it was switched on, destroy the LeaderBoardManager
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SettingsMenuEventHandler : MonoBehaviour {

	public Toggle tiltToggle;
	public Toggle joystickToggle;
	public Toggle buttonsToggle;
	public Slider tiltSensitivitySlider;
	public Slider joystickSensitivitySlider;
	public Slider buttonsSensitivitySlider;
	public Toggle globalLeaderBoardsToggle;
	
	/// <summary>
	/// Leaderboard flag as read in Start; compared with the toggle on exit to decide whether to
	/// save or reset the manager.
	/// </summary>
	private bool originalLeaderBoardState;
	// Use this for initialization
	void Start () {
		// settings
		tiltToggle = GameObject.Find("TiltToggle").GetComponent<Toggle>();
		// Like the tilt toggle above, the joystick toggle is found by object name, overriding any
		// Inspector value; buttonsToggle must come from the Inspector.
		joystickToggle = GameObject.Find("OnScreenJoystickToggle").GetComponent<Toggle>();
		if (GlobalSettings.inputMode == PlayerInput.InputMode.tilt) {
			tiltToggle.isOn = true;
			joystickToggle.isOn = false;
			buttonsToggle.isOn = false;
			disableAllSlidersButEnable(tiltSensitivitySlider);
		} else if (GlobalSettings.inputMode == PlayerInput.InputMode.onScreenJoystick) {
			tiltToggle.isOn = false;
			joystickToggle.isOn = true;
			buttonsToggle.isOn = false;
			disableAllSlidersButEnable(joystickSensitivitySlider);
		} else {
			tiltToggle.isOn = false;
			joystickToggle.isOn = false;
			buttonsToggle.isOn = true;
			disableAllSlidersButEnable(buttonsSensitivitySlider);
		}
		if (tiltSensitivitySlider != null) {
			tiltSensitivitySlider.value = GlobalSettings.tiltSensitivity;
		}
		if (joystickSensitivitySlider != null) {
			joystickSensitivitySlider.value = GlobalSettings.joystickSensitivity;
		}
		if (buttonsSensitivitySlider != null) {
			buttonsSensitivitySlider.value = GlobalSettings.buttonsSensitivity;
		}
		if (globalLeaderBoardsToggle != null) {
			globalLeaderBoardsToggle.isOn = LeaderBoardManager.getInstance().globalLeaderBoardsEnabled;
			originalLeaderBoardState = LeaderBoardManager.getInstance().globalLeaderBoardsEnabled;
		}
	}
	
	private void disableAllSlidersButEnable(Slider sliderToEnable) {
		if (sliderToEnable == null) {
			return;
		}
		// Each of the three sliders is compared with the target and only the match is left
		// interactable, e.g. passing the joystick slider disables tilt and buttons.
		List<Slider> thisSliders = new List<Slider>{tiltSensitivitySlider, joystickSensitivitySlider, buttonsSensitivitySlider};
		foreach (Slider thisSlider in thisSliders) {
			if (thisSlider.Equals(sliderToEnable)) {
				thisSlider.interactable = true;
			} else {
				thisSlider.interactable = false;
			}
		}
	}
	
	public void TiltClicked(bool on) {
		// Acts only when this toggle became on, so the call made when it is switched off leaves
		// the mode alone.
		if (tiltToggle.isOn) {
			GlobalSettings.inputMode = PlayerInput.InputMode.tilt;
			disableAllSlidersButEnable(tiltSensitivitySlider);
		}
	}
	
	public void OnScreenJoystickClicked(bool on) {
		if (joystickToggle.isOn) {
			GlobalSettings.inputMode = PlayerInput.InputMode.onScreenJoystick;
			disableAllSlidersButEnable(joystickSensitivitySlider);
		}
	}

	public void ButtonsClicked(bool on) {
		if (buttonsToggle.isOn) {
			GlobalSettings.inputMode = PlayerInput.InputMode.buttons;
			disableAllSlidersButEnable(buttonsSensitivitySlider);
		}
	}
	
	public void SliderUpdated(float tiltSensitivityMultiplier) {
		GlobalSettings.tiltSensitivity = tiltSensitivityMultiplier;
	}
	
	public void JoystickSliderUpdated(float joystickSensitivityMultiplier) {
		GlobalSettings.joystickSensitivity = joystickSensitivityMultiplier;
	}
	
	public void ButtonsSliderUpdated(float buttonsSensitivityMultiplier) {
		GlobalSettings.buttonsSensitivity = buttonsSensitivityMultiplier;
	}

	
	/// <summary>
	/// Changes the manager at once; whether it is saved is decided on leaving the screen.
	/// </summary>
	public void LeaderBoardClicked(bool on) {
		LeaderBoardManager.getInstance().globalLeaderBoardsEnabled = on;
	}
	
	public void MainMenuButtonClicked() {
		// save leaderboard changes only if changed. destroy the leaderboard instance, so changes are used from now on
		if (globalLeaderBoardsToggle != null && globalLeaderBoardsToggle.isOn != originalLeaderBoardState) {
			PlayerPrefs.SetInt("globalLeaderBoardsEnabled", LeaderBoardManager.getInstance().globalLeaderBoardsEnabled ? 1 : 0);
			if (LeaderBoardManager.getInstance().globalLeaderBoardsEnabled && !originalLeaderBoardState) {
				// removing leaderboards instance, so that it will be created again after startmenu is loaded
				DestroyImmediate(LeaderBoardManager.instance);
			}
		}
		// The main menu path saves the input mode and all three sensitivities, then calls Save
		// before loading the start menu.
		PlayerPrefs.SetString("inputMode", PlayerInput.inputModeAsString(GlobalSettings.inputMode));
		PlayerPrefs.SetFloat("tiltSensitivity", GlobalSettings.tiltSensitivity);
		PlayerPrefs.SetFloat("joystickSensitivity", GlobalSettings.joystickSensitivity);
		PlayerPrefs.SetFloat("buttonsSensitivity", GlobalSettings.buttonsSensitivity);
		PlayerPrefs.Save();
		LevelLoader.getInstance().loadLevelNow("RacingStartMenuScene");
	}
	
	public void ContinueButtonClicked() {
		// save leaderboard changes only if changed. if leaderboards is added, destroy. if removed, keep.
		if (globalLeaderBoardsToggle != null && globalLeaderBoardsToggle.isOn != originalLeaderBoardState) {
			if (LeaderBoardManager.getInstance().globalLeaderBoardsEnabled && !originalLeaderBoardState) {
				PlayerPrefs.SetInt("globalLeaderBoardsEnabled", LeaderBoardManager.getInstance().globalLeaderBoardsEnabled ? 1 : 0);
				DestroyImmediate(LeaderBoardManager.instance);
			} else if (!LeaderBoardManager.getInstance().globalLeaderBoardsEnabled && originalLeaderBoardState) {
				PlayerPrefs.SetInt("globalLeaderBoardsEnabled", LeaderBoardManager.getInstance().globalLeaderBoardsEnabled ? 1 : 0);
			}
		}
		// Only the input mode is saved here; sensitivity changes stay only in GlobalSettings and
		// are not written to PlayerPrefs.
		PlayerPrefs.SetString("inputMode", PlayerInput.inputModeAsString(GlobalSettings.inputMode));
		PlayerPrefs.Save();
		LevelLoader.getInstance().loadLevelNow(GlobalSettings.currentTrack);
	}
}
