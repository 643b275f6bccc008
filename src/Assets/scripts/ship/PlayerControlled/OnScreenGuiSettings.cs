/*
 * Gives static access to the pressed and released pause and restart textures. Each getter reads
 * them from the singleton instance held by the base class, so that object must already exist.
 */
using UnityEngine;

public class OnScreenGuiSettings : SingletonGameObjectMonoBehaviour<OnScreenGuiSettings>
{
	public Texture pauseDown;
	public Texture pauseUp;
	public Texture restartDown;
	public Texture restartUp;

	public static Texture getPauseDown()
	{
		return ((OnScreenGuiSettings)instance).pauseDown;
	}

	public static Texture getPauseUp()
	{
		return ((OnScreenGuiSettings)instance).pauseUp;
	}

	public static Texture getRestartDown()
	{
		return ((OnScreenGuiSettings)instance).restartDown;
	}

	public static Texture getRestartUp()
	{
		return ((OnScreenGuiSettings)instance).restartUp;
	}
}
