using UnityEngine;

public class NitroLoadingIndicator : MonoBehaviour
{
	
	public bool startFull = true;				// start empty or full
	public bool circleIndicator = false;		// circle as opposed to full from left to right
	[Range(0,30)]
	public float fillTime = 10f;

	private Transform background;				// background transform, we will change its width
	 												//(which is an image with green at top and yellow at bottom)
	private float lastEmptyTime;				// when did the indicator be at 0?
	private int previousWidth = -1;				// our actual screen width can change, so we need to adapt our pixel inset time
	private Rect backGroundPixelInset;			// viewport, just like we define in our preview "viewport X/Y/W/H"
	private GUITexture backgroundGuiTexture;	// defines what our background image is
	private Color originalBackgroundColor;
	private float timeBecameFull;				// in this moment when background became full, start controlling alpha flash to indicate it

	void Start ()
	{
		// Initialization
		if (startFull)
			lastEmptyTime = -fillTime;				// start with full indicator
		else
			lastEmptyTime = Time.time;				// start with empty indicator
			
		background = transform.FindChild("BackGround");

		backGroundPixelInset = MenuRenderer.newRectScaled(background.guiTexture.pixelInset);
		
		backgroundGuiTexture = background.GetComponent<GUITexture>();
		originalBackgroundColor = backgroundGuiTexture.color;
	}
		
	void Update ()
	{ 
		float levelInPercentage = (Time.time - lastEmptyTime) / fillTime;
		
		if (levelInPercentage>1)
			levelInPercentage= 1;
			
		int actualPixels;

		if (circleIndicator)
		{
			if (levelInPercentage>0.124f)
				levelInPercentage = 0.124f;

			if (background.localScale.x!=levelInPercentage)				// don't update changes if there's no need to update
				background.localScale = new Vector3(levelInPercentage, levelInPercentage, 1.0f);
		}
		else
		{
 	        actualPixels = (int)(levelInPercentage * MenuRenderer.screenResolutionXMultiplier * 362); //362 is the max width of the indicator
			
			if (previousWidth!=actualPixels)						// don't update changes if there's no need to update
			{
				checkShouldWeDoColorFlashToIndicateBecomingFull(levelInPercentage);
				
			    backGroundPixelInset.Set(backGroundPixelInset.x, backGroundPixelInset.y, actualPixels, backGroundPixelInset.height);	        				
    	        backgroundGuiTexture.pixelInset = backGroundPixelInset;
			}
		}
	}
	
	// if the bar just became full, try to animate a blinking effect on it	
	private void checkShouldWeDoColorFlashToIndicateBecomingFull(float level)
	{
	     if (level >=1) 
	     {
		     // first we need to define a time where this thing went full, and then begin blinking effect
		   	if (timeBecameFull ==0)
		   	{
    	        backgroundGuiTexture.color = Color.white;
		    	timeBecameFull = Time.time;
		   	}
		   	else if (Time.time - timeBecameFull <= 1.5f)
		    {
		   	  if (Time.time - timeBecameFull>0.9f)
		   	  {
    	          backgroundGuiTexture.color = originalBackgroundColor;
		   	  }
		   	  else if (Time.time - timeBecameFull>0.6f)
		   	  {
    	          backgroundGuiTexture.color = Color.white;
		   	  }
		   	  else if (Time.time - timeBecameFull>0.3f)
		   	  {
    	          backgroundGuiTexture.color = originalBackgroundColor;
		   	  }
		    }
	     }
	     else
	     {
	        backgroundGuiTexture.color = originalBackgroundColor;
		    timeBecameFull = 0;
	     }
	}		

	
	public void useNitro()
	{
	    lastEmptyTime = Time.time;
	}
}
