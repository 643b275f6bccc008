/*
 * Shows the player rocket's health as the width of a child GUITexture bar. The width is the health
 * ratio scaled by the X resolution multiplier and a 362-pixel base. The inset is written only when
 * the integer width changes.
 */
using UnityEngine;

public class HealthIndicator : MonoBehaviour
{
	private Transform background;
	private Rect backGroundPixelInset;
	private RocketStatus rocketStatus;
	/// <summary>
	/// Starts at 0 so the first non-zero width is always applied.
	/// </summary>
	private int previousWidth = 0;
	private GUITexture backgroundGuiTexture;

	// Use this for initialization
	void Awake ()
	{
		// Requires a child named "BackGround"; its scaled inset keeps its x, y and height while
		// Update changes only the width.
		background = transform.FindChild("BackGround");
        backGroundPixelInset = MenuRenderer.newRectScaled(background.guiTexture.pixelInset);
		
	}

	private float getRocketHitPointsPerMaxHitPoints()
	{
		// The first call only caches the RocketStatus of the Player-tagged object and reports full
		// health.
		if (rocketStatus == null) 
		{
			rocketStatus = 
                GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerRocketBehavior>().rocketStatus;
			return 1.0f;
		}
        return (rocketStatus.getHealth() / rocketStatus.maxHitPoints) ;
	}
	
	// Update is called once per frame
	void Update ()
	{
		float rocketHealth = getRocketHitPointsPerMaxHitPoints();
		// For example a ratio of 0.5 with multiplier 1 gives 181 pixels; a full bar gives 362
		// times the multiplier.
		int newWidth = (int)(rocketHealth * MenuRenderer.screenResolutionXMultiplier * 362);
		if (newWidth != previousWidth)
		{		
			backGroundPixelInset.Set(
				backGroundPixelInset.x,
				backGroundPixelInset.y,
				newWidth,
				backGroundPixelInset.height);
		
			// Component fetched lazily on the first width change and then reused.
			if (backgroundGuiTexture == null)
			{
				backgroundGuiTexture = background.GetComponent<GUITexture>();
			}
			backgroundGuiTexture.pixelInset = backGroundPixelInset;
			previousWidth = newWidth;
		}	
	}
}
