/*
 * Turns touch, tilt, keyboard and mouse input into per-frame answers about steering, throttle,
 * brake, nitro, shooting, weapon change, restart and pause, through one lazily created instance.
 * The current InputMode picks the path for each query: buttons mode hands steering, forward and
 * nitro to a RocketInputHandler, tilt reads the accelerometer, and on-screen joystick mode splits
 * the screen into a left steering half and a right throttle half. Touches on any of the four
 * tagged GUI buttons are left out of steering, throttle, brake and nitro. Joystick queries share
 * start points: wantsToRotateLeft stores steerStartingPosition and playerWantsToMoveForward stores
 * gasStartingPosition when a touch begins, and the steering, brake and nitro checks measure
 * distances from those points, so the storing calls need to run first for a new touch to be
 * measured correctly.
 */
using UnityEngine;

public class PlayerInput
{
    public enum InputMode {
        tilt,
        buttons,
        onScreenJoystick
    }

    /// <summary>
    /// The default handler matches the default mode; setInputMode always replaces both together,
    /// and in these methods the handler is only consulted in buttons mode.
    /// </summary>
    private RocketInputHandler inputHandler = new OnScreenJoystickInputHandler();
    private InputMode currentInputMode = InputMode.onScreenJoystick;

    private const float minimumAccelerometerTresholdForStartingToTurn = 0.001f; // decreased by a lot to allow turning within tunnels
    private const float minimumTouchJoystickTresholdForStartingToTurn = 0.0002f;
    /// <summary>
    /// A steering value must exceed this in magnitude before wantsToRotateLeft or
    /// wantsToRotateRight reports a turn.
    /// </summary>
    private float turningTreshold = minimumTouchJoystickTresholdForStartingToTurn; // will be adjusted whether tilt or not
    /// <summary>
    /// Caps the steering value before it is squared in
    /// getModifiedRotationSpeedBasedOnDeviceAccelerometer.
    /// </summary>
    private float maximumAngleToUse = maximumAngleToUseForJoystick; // will be adjusted whether tilt or not
    private const float maximumAngleToUseForTilt = 0.95f;
    private const float maximumAngleToUseForJoystick = 0.85f;

    public Vector3 steerStartingPosition;					// where we first touched the screen for drawing steering joystick
    /// <summary>
    /// In joystick mode the same distance is used upward from gasStartingPosition to trigger nitro.
    /// </summary>
    public float boostJoystickDistance = 80;   				// how much the touch has to move in Y to be counted as braking (while on right size of the screen) 
    public float steerJoystickDistance = 200;				// how much the touch has to move in X, from the initial point, for steering joystick
    public Vector3 gasCurrentPos;							// current X, Y of the touch of the gas joystick
    public Vector3 steerCurrentPos;							// current X, Y of the touch of the steering joystick
    public Vector3 gasStartingPosition;						// where we first touched the screen for drawing gas joystick

    static PlayerInput instance;

    private readonly Vector3 hidingPosition = new Vector3(float.MaxValue, float.MaxValue);

    public static string inputModeAsString(InputMode inputMode)
    {
        if (inputMode == InputMode.tilt)
            return "tilt";
        else if (inputMode == InputMode.buttons)
            return "buttons";
        return "onscreenjoystick";
    }

    /// <summary>
    /// Any string other than the two named ones falls back to onScreenJoystick, so converting each
    /// mode to a string and back returns the same mode.
    /// </summary>
    public static InputMode inputModeFromString(string inputMode)
    {
        if (inputMode == "tilt")
            return InputMode.tilt;
        else if (inputMode == "buttons")
            return InputMode.buttons;
        return InputMode.onScreenJoystick;
    }

    public void setInputMode(InputMode inputMode)
    {
        currentInputMode = inputMode;

		// Tilt gets a larger threshold and a higher cap than the touch modes.
		if (inputMode == InputMode.tilt)
		{
	        turningTreshold = minimumAccelerometerTresholdForStartingToTurn;
	        maximumAngleToUse = maximumAngleToUseForTilt;
		}
		else
		{
	        turningTreshold = minimumTouchJoystickTresholdForStartingToTurn;
	        maximumAngleToUse = maximumAngleToUseForJoystick;			
		}
		        

        if (inputMode == InputMode.tilt)
            inputHandler = new TiltInputHandler();
        else if (inputMode == InputMode.onScreenJoystick)
            inputHandler = new OnScreenJoystickInputHandler();
        else if (inputMode == InputMode.buttons)
            inputHandler = new ButtonsInputHandler();
        else
            throw new UnityException("unknown input mode selected!!");
    }

    public static PlayerInput getInstance()
    {
        if (instance == null)
            instance = new PlayerInput();
        return instance;
    }

	private float getXAcceleration()
	{
		// Returns a value in -1..1 for every mode; for example a tilt of 0.4 with a sensitivity of
		// 3 gives 1.2, clamped to 1.
		if (currentInputMode == InputMode.tilt)
		{
			float accelX = Input.acceleration.x;
        	accelX = Mathf.Clamp(accelX * GlobalSettings.tiltSensitivity, -1f, 1f);
        	return accelX;
		}
		else if (currentInputMode == InputMode.onScreenJoystick)
		{
			if (Input.touchCount > 0) {
				// The first left-side, non-button touch that is moving or held decides the result;
				// a touch in the Began phase yields nothing here, so the first frame of a touch
				// steers by 0.
				for (int i=0; i<Input.touchCount; i++)
				{
					// discard touches that are inside buttons
					if (isInsideSomeButton(Input.GetTouch(i)))
						continue;
					
					// discard touches that are not on the left size
					if (!isOnLeftSideOfScreen(Input.GetTouch(i).position))
						continue;
					
					if (Input.GetTouch(i).phase == TouchPhase.Moved || Input.GetTouch(i).phase == TouchPhase.Stationary)
					{	
						float steerCurrentPosX = Input.GetTouch(i).position.x;
						
						// implementing a maximum distance-from-center
						float steerCurrentPosXMinimum = steerStartingPosition.x - steerJoystickDistance;
						// Limits the knob to steerJoystickDistance either side of the start; with
						// a start x of 500, a touch at 750 is held to 700.
						float steerCurrentPosXMaximum = steerStartingPosition.x + steerJoystickDistance;
						
						if (steerCurrentPosX < steerCurrentPosXMinimum)
							steerCurrentPosX = steerCurrentPosXMinimum;
						else if (steerCurrentPosX > steerCurrentPosXMaximum)
							steerCurrentPosX = steerCurrentPosXMaximum;
						
						float steerCurrentPosXDistance = steerCurrentPosX - steerStartingPosition.x;
						
						steerCurrentPos = new Vector3(steerCurrentPosX, steerStartingPosition.y, 10f); 
						
						// With distance 200, a touch 100 pixels right of the start gives 0.5
						// before sensitivity, and the clamped 700 from the example gives 1.0.
						float accelDueToClick = steerCurrentPosXDistance / steerJoystickDistance;
						accelDueToClick = Mathf.Clamp(accelDueToClick * GlobalSettings.joystickSensitivity, -1f, 1f);
			        	return accelDueToClick;
					}
					else if (Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled)
					{
						// A lifted or cancelled touch puts the knob back at the start, but the
						// loop goes on to check the other touches.
						steerCurrentPos = new Vector3(steerStartingPosition.x, steerStartingPosition.y, 10f); 
					}
				}
			}
			// No qualifying moving or held touch means no steering.
			return 0;
		}
		else if (currentInputMode == InputMode.buttons)
		{
        	return Mathf.Clamp(GlobalSettings.buttonsSensitivity  * inputHandler.getXAcceleration(), -1f, 1f);
		}
		else
			throw new UnityException("unimplemented control method");
	}
	
    public float adjustAccordingToAcceloremeter(float rotationSpeed)
    {

        // The squared value has no sign, so this only scales the size of the rotation and the
        // direction comes from wantsToRotateLeft/Right; a steering value of 0.5 gives 2 × 0.25 =
        // 0.5 times rotationSpeed, and a full tilt capped at 0.95 gives about 1.8 times.
        return 2f * getModifiedRotationSpeedBasedOnDeviceAccelerometer() * rotationSpeed;
    }

	public bool wantsToRotateLeft()
	{		
		if (currentInputMode == InputMode.onScreenJoystick)
		{
			if (Input.touchCount > 0) {
				for (int i=0; i<Input.touchCount; i++)
				{
					// discard touches that are inside buttons
					if (isInsideSomeButton(Input.GetTouch(i)))
						continue;
					
					// discard touches that are not on the left size
					if (!isOnLeftSideOfScreen(Input.GetTouch(i).position))
						continue;
					
					// Storing the start point here, before getXAcceleration runs below, makes
					// steering within the same frame measure from the new touch.
					if (Input.GetTouch(i).phase == TouchPhase.Began)
					{	
						steerStartingPosition = Input.GetTouch(i).position;
						steerCurrentPos = new Vector3(steerStartingPosition.x, steerStartingPosition.y, 10f);
					}		
				}
			}
		}
		
		if (currentInputMode == InputMode.buttons)
		{
			return inputHandler.wantsToRotateLeft();
		}
		else {
			// getXAcceleration reads the touches again on each call; in joystick mode a value of
			// -0.0001 does not count as a left turn because the threshold is 0.0002.
			if (getXAcceleration() != 0)
				return getXAcceleration() < -turningTreshold;
			else
				return false;
		}
	}

	public bool wantsToRotateRight()
	{
		if (currentInputMode == InputMode.buttons)
		{
			return inputHandler.wantsToRotateRight();
		}
		else {
			if (getXAcceleration() != 0)
				return getXAcceleration() > turningTreshold;
			else
				return false;
		}
	}

    private bool isInsideSomeButton(Touch touch)
    {
        // Each check searches for a tagged object on every call, and a tag with no object in the
        // scene counts as not hit.
        return isInsideFireButton(touch) || isInsideWeaponSelectionButton(touch) || isInsideRestartButton(touch) || isInsidePauseButton(touch);
    }

    public bool playerWantsToMoveForward()
    {
		if (currentInputMode == InputMode.buttons)
		{
			return inputHandler.playerWantsToMoveForward();
		}

		if (Input.touchCount > 0) {
			// Any right-side, non-button touch means forward in every phase, so holding still
			// keeps the throttle on; the method returns at the first such touch.
			for (int i=0; i<Input.touchCount; i++)
			{
				// discard touches that are inside buttons
				if (isInsideSomeButton(Input.GetTouch(i)))
					continue;
				
				// discard touches that are on the left size
				if (isOnLeftSideOfScreen(Input.GetTouch(i).position))
					continue;
				
				if (currentInputMode ==  InputMode.tilt) // tilt
				{
					return true;
				}
				else if (currentInputMode ==  InputMode.onScreenJoystick) // on screen joystick
				{
					if (Input.GetTouch(i).phase == TouchPhase.Began)
					{	
						// Only the touch that returns here can set the gas start point that brake
						// and nitro measure from.
						gasStartingPosition = Input.GetTouch(i).position;
					}		
					return true;
				}
				else
					throw new UnityException("Unknown input method");
			}
		}
        return false;
    }
	
    bool isOnLeftSideOfScreen(Vector2 position) {
		// Screen.width/2 is integer division, so with a width of 1081 the split is at 540 and a
		// touch at exactly 540 counts as right.
		if (position.x < Screen.width/2)
			return true;
		return false; //is on right side		
	}

    public bool playerWantsToUseBrake()
    {
		if (Input.touchCount > 0) {
			// Tilt mode never brakes; buttons mode has no separate branch and runs the touch loop
			// below.
			if (currentInputMode == InputMode.tilt) // tilt
				return false;
										
			for (int i = 0; i < Input.touchCount; i++) {
				// discard touches that are inside buttons
				if (isInsideSomeButton(Input.GetTouch(i)))
					continue;

				// discard touches that are on the left size
				if (isOnLeftSideOfScreen(Input.GetTouch(i).position))
					continue;

				if (Input.GetTouch(i).phase == TouchPhase.Moved || Input.GetTouch(i).phase == TouchPhase.Stationary) {
					// For example, with the gas start at y 300, a touch at y 210 is 90 below it,
					// past the 80 limit, so it brakes.
					if (Input.GetTouch(i).position.y - gasStartingPosition.y < -boostJoystickDistance) {
						return true;
					}
				}
			}
		}
        
        return false;
    }
	
	public bool playerWantsToUseNitro()
	{
		if (currentInputMode == InputMode.buttons)
		{
			return inputHandler.playerWantsToUseNitro();
		}

		if (Input.touchCount > 0) {
			if (currentInputMode == InputMode.tilt) // tilt
			{
				// In tilt mode the left half is free of steering, so any left-side touch outside
				// the buttons means nitro.
				for (int i=0; i<Input.touchCount; i++)
				{
					// discard touches that are inside buttons
					if (isInsideSomeButton(Input.GetTouch(i)))
						continue;
					
					// touches on the left side use nitro
					if (isOnLeftSideOfScreen(Input.GetTouch(i).position))
						return true;
				}
			}
			else // on-screen joystick
			{
				for (int i=0; i<Input.touchCount; i++)
				{
					// discard touches that are inside buttons
					if (isInsideSomeButton(Input.GetTouch(i)))
						continue;
					
					// only touches on the right side count
					if (!isOnLeftSideOfScreen(Input.GetTouch(i).position))
					{
						if (Input.GetTouch(i).phase == TouchPhase.Moved || Input.GetTouch(i).phase == TouchPhase.Stationary)
						{	
							// Mirrors the brake test upward: a start at y 300 and a touch at y 390
							// is 90 above it, past 80, so nitro fires.
							if (Input.GetTouch(i).position.y - gasStartingPosition.y > boostJoystickDistance)
							{
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}

    public float getModifiedRotationSpeedBasedOnDeviceAccelerometer()
    {
        Vector3 dir = Vector3.zero;

        // Carries the steering value through the z component only; x and y stay zero.
        dir.z = getXAcceleration();
        // we assume that device is updated each frame because we're in an Update

        if (dir.z > maximumAngleToUse)
            dir.z = maximumAngleToUse;
        else if (dir.z < -maximumAngleToUse)
            dir.z = -maximumAngleToUse;

        // Squaring drops the sign and shrinks small inputs, so 0.1 becomes 0.01 while 0.85 becomes
        // about 0.72.
        return dir.z * dir.z;
    }
	
	private bool isInsideButton(Vector2 position, string gameObjectTagThatContainsTheGuiTexture)
	{
		// HitTest is given screen coordinates taken directly from the touch or mouse position.
		GameObject guiObject = GameObject.FindGameObjectWithTag(gameObjectTagThatContainsTheGuiTexture);

	    if (guiObject == null)
		{
			return false;
		}

		GUITexture touchTexture = guiObject.GetComponent<GUITexture>();

		if (touchTexture.HitTest(position))
			return true;
		else
			return false;
	}
	
	private bool isInsideButton(Touch touch, string gameObjectTagThatContainsTheGuiTexture)
	{
		return isInsideButton( touch.position, gameObjectTagThatContainsTheGuiTexture);
	}
	
	private bool isInsideFireButton(Touch touch)
	{
		return isInsideButton(touch, "TouchButton1");
	}

	private bool isInsideWeaponSelectionButton(Touch touch)
	{
		return isInsideButton(touch, "TouchButton2");
	}
	
	public bool shootsMainWeapon()
	{
        // Reports a held state: any touch phase inside the fire button, or Space held down, gives
        // true on every frame it lasts.
        if (Input.touchCount > 0) {
    		for (int i = 0; i < Input.touchCount; i++) {
    			Touch touch = Input.GetTouch(i);
    			
    			if (isInsideFireButton(touch)) {
    				return true;
    			}
    		}
    	}
		if (Input.GetKey(KeyCode.Space))
			return true;
		
		return false;
	}

	// returns true if the weapon change key or button was just pressed
	public bool wantsToChangeWeapon()
	{
		// Unlike firing, only the first frame of a key press or of a new touch counts, so holding
		// does not cycle weapons repeatedly.
		if (Input.GetKeyDown(KeyCode.C))
			return true;
		
		if (Input.touchCount > 0) {
			for (int i = 0; i < Input.touchCount; i++) {
				Touch touch = Input.GetTouch(i);

				if (touch.phase == TouchPhase.Began && isInsideWeaponSelectionButton(touch)) {
					return true;
				}
			}
		}
		return false;
	}
	
	public bool wantsToRestartRace()
	{
        // on iOS the restart button is checked with touches, elsewhere with the mouse
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch touch = Input.GetTouch(i);

                    if (touch.phase == TouchPhase.Began && isInsideRestartButton(touch))
                    {
                        return true;
                    }
                }
            }
        }
        else
        {
            // Off iPhone only a left mouse click in the frame it is pressed is checked against the
            // restart button.
            if (Input.GetMouseButtonDown(0))
            {
                Vector2 clickPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                if (isInsideRestartButton(clickPosition))
                {
                    return true;
                }
            }
        }
		return false;
	}
	
	private bool isInsideRestartButton(Touch touch) {
		return isInsideButton(touch, "RestartButton");
	}

	private bool isInsideRestartButton(Vector2 position) {
		return isInsideButton(position, "RestartButton");
	}

	public bool wantsToPauseGame ()
	{
		// Only a touch that begins inside the pause button counts; there is no mouse or keyboard
		// path here.
		if (Input.touchCount > 0) {
			for (int i = 0; i < Input.touchCount; i++) {
				Touch touch = Input.GetTouch(i);
				
				if (touch.phase == TouchPhase.Began && isInsidePauseButton(touch)) {
					return true;
				}
			}
		}
		return false;
	}
	
	private bool isInsidePauseButton(Touch touch)
	{
		return isInsideButton(touch, "PauseMenuButton");
	}
	
	private bool isInsidePauseButton(Vector2 position)
	{
		return isInsideButton(position, "PauseMenuButton");
	}
	
	public class TouchInput
	{
	}



}
