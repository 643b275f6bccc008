/*
 * Checks at start that the menu's level list matches GlobalSettings.trackLevelNames entry by entry
 * and throws a UnityException on the first mismatch.
 */
using UnityEngine;

public class LevelSettings : MonoBehaviour
{
	/// <summary>
	/// One menu entry: its button, its time and rank label and its scene name.
	/// </summary>
	[System.Serializable]
	public class LevelSetting
	{
		public LockableGuiButtonDrawer menuButton;
        public GuiTextureLabelDrawer menuTimeRankLabel;
		public string sceneName;
	}

	public LevelSetting[] levels;

	void Start ()
	{
        // levels may be shorter than trackLevelNames; more than six entries would run past that
        // array.
        for (int i = 0; i < levels.Length; i++)
        {
            if (GlobalSettings.trackLevelNames[i] != levels[i].sceneName)
            {
                throw new UnityException("ERROR: tell Alex to update the scene names in global settings!");
            }
        }
	}
}
