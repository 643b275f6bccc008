/*
 * Shows, hides and places the four on-screen control buttons (left, right, forward, boost). In
 * Start, if the input mode is not buttons, all four objects are destroyed; otherwise each object's
 * pressed-state selector is cached. PlayerRocketBehavior then calls repositionButtons and
 * setPressed on this component. Both methods need the buttons mode, because in any other mode the
 * objects are gone and the selectors were never fetched.
 */
using UnityEngine;

public class PositionButtonControls : MonoBehaviour {

	public GameObject left;
	public GameObject right;
	public GameObject forward;
	public GameObject boost;
	
	public ButtonSpritePressedSelector leftSelector;
	public ButtonSpritePressedSelector rightSelector;
	public ButtonSpritePressedSelector forwardSelector;
	public ButtonSpritePressedSelector boostSelector;
	
	void Start () {
		if(GlobalSettings.inputMode != PlayerInput.InputMode.buttons)
		{
			Destroy(left);
			Destroy(right);
			Destroy(forward);
			Destroy(boost);
		}
		else
		{
			// These lookups replace any selectors assigned in the Inspector, and this is the only
			// place they are fetched, so setPressed works only after Start has run in buttons
			// mode.
			leftSelector = left.GetComponent<ButtonSpritePressedSelector>();
			rightSelector = right.GetComponent<ButtonSpritePressedSelector>();
			forwardSelector = forward.GetComponent<ButtonSpritePressedSelector>();
			boostSelector = boost.GetComponent<ButtonSpritePressedSelector>();
		}
	}
	
	public void repositionButtons(Vector3 newLeftPosition, 
	                              Vector3 newRightPosition, 
	                              Vector3 newForwardPosition, 
	                              Vector3 newBoostPosition, 
	                              Quaternion newRotation)
	{
		// All four buttons get the same rotation, which the caller passes in as the camera's
		// rotation, so the buttons stay flat to the view.
		left.transform.position = new Vector3(newLeftPosition.x , newLeftPosition.y, newLeftPosition.z );
		left.transform.rotation = newRotation;
		
		right.transform.position = new Vector3(newRightPosition.x , newRightPosition.y, newRightPosition.z );
		right.transform.rotation = newRotation;
		
		forward.transform.position = new Vector3(newForwardPosition.x , newForwardPosition.y, newForwardPosition.z );
		forward.transform.rotation = newRotation;
		
		boost.transform.position = new Vector3(newBoostPosition.x , newBoostPosition.y, newBoostPosition.z );
		boost.transform.rotation = newRotation;
	}
	
	public void setPressed(bool leftDown, bool rightDown, bool forwardDown, bool boostDown)
	{
		leftSelector.setIsPressed(leftDown);
		rightSelector.setIsPressed(rightDown);
		forwardSelector.setIsPressed(forwardDown);
		boostSelector.setIsPressed(boostDown);
	}

}
