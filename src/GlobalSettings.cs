/*
 * Holds process-wide game settings in static members that survive scene changes. It also maps
 * between track scene names, track display names and rocket names. trackLevelNames and trackNames
 * are parallel arrays indexed by track id. getTrackId gives that id for a scene name, and other
 * scripts use it to index trackNames. The "AfterFreshInstall" fields hold the default values for a
 * first run.
 */
using System;
using UnityEngine;

public static class GlobalSettings
{

    public static bool isSinglePlayerGame
    { get; set; }

    public static bool isClientGame
    { get; set; }

    public static bool isServerGame
    { get; set; }

    public static bool isRacingGame
    { get; set; }

    public static float bestLapTimeOfLastFinishedRace
    { get; set; }

    public static string currentTrack
    { get; set; }

    /// <summary>
    /// Matches the three names getSelectedRocketName knows for ids 0, 1 and 2.
    /// </summary>
    public const int numRocketModels = 3;
    public const int targetFrameRate = 60;

    /// <summary>
    /// Ordinal, case-sensitive comparison. For example "Track_Template_Beta" gives 1, which indexes
    /// "Nudge" in trackNames, and "Track_TrainingGrounds" gives -1.
    /// </summary>
    public static int getTrackId(string levelName)
    {
        for (int i = 0; i < trackLevelNames.Length; i++)
        {
            if (levelName.Equals(trackLevelNames[i], StringComparison.Ordinal))
            {
                return i; 
            }
        }
        return -1;
    }
	/// <summary>
	/// Display names; entry i belongs to trackLevelNames[i], so both arrays must keep the same
	/// order and length.
	/// </summary>
	public static string[] trackNames = 
	{
		"Oval", 
		"Nudge", 
		"Loop", 
		"Leap",
		"A_Ring",
		"Portal"
	};

	/// <summary>
	/// Scene names; LevelSettings checks its menu entries against this order at start.
	/// </summary>
	public static string[] trackLevelNames = 
	{
		"Track_2_Oval",
		"Track_Template_Beta", 
		"Track_Template_Alpha",
		"Track_Template_Delta",
		"CaveScene", 
        "Track_Template_Gamma"
	};

    /// <summary>
    /// Returns an empty string for any selectedRocket outside 0 to 2.
    /// </summary>
    public static string getSelectedRocketName()
    {
        string rocketName = string.Empty;
        if (selectedRocket == 0)
        {
            rocketName = "beginner";
        }
        else if (selectedRocket == 1)
        {
            rocketName = "skilled";
        }
        else if (selectedRocket == 2)
        {
            rocketName = "expert";
        }
        return rocketName;
    }

    public static PlayerInput.InputMode inputMode;
    public static float tiltSensitivity;
    public static float joystickSensitivity;
    public static float buttonsSensitivity;
    public static bool musicIsOn = true;
    public static bool audioIsOn = true;
    public static bool ghostIsOn = true;

    /// <summary>
    /// Index into the rocket models, 0 to numRocketModels - 1.
    /// </summary>
    public static int selectedRocket = 0;


    /// <summary>
    /// Read-only defaults for a first run; they are readonly fields, not const.
    /// </summary>
    public static readonly bool musicIsOnAfterFreshInstall = true;
    public static readonly bool audioIsOnAfterFreshInstall = true;
    public static readonly bool ghostIsOnAfterFreshInstall = true;
    public static readonly int selectedRocketAfterFreshInstall = 0;
    public static readonly string currentTrackAfterFreshInstall = "Track_2_Oval";
    public static readonly PlayerInput.InputMode inputModeAfterFreshInstall = PlayerInput.InputMode.onScreenJoystick;
    public static readonly float tiltSensitivityAfterFreshInstall = 1;
    public static readonly float joystickSensitivityAfterFreshInstall = 0.8f;
    public static readonly float buttonsSensitivityAfterFreshInstall = 0.9f;
}
