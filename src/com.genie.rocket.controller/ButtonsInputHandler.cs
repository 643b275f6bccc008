/*
 * Turns touches on four on-screen button objects, found by tag, into rocket input: steering,
 * forward thrust and nitro. A touch presses a button when a ray from the main camera through the
 * touch point hits that button's collider within 100 units. Each query caches its answer under
 * Time.time, so repeated calls in one frame reuse the first result instead of raycasting again.
 * Colliders are looked up lazily, and the lookup is retried until all four tagged objects exist;
 * until then every query reports no input.
 */
using UnityEngine;

public class ButtonsInputHandler : RocketInputHandler
{
	private float timeTurningStarted = float.MaxValue;
	private bool isTurningLeft;
	private bool isTurningRight;
	/// <summary>
	/// Any nonzero steering value (±0.5) exceeds this, so it only separates zero from nonzero.
	/// </summary>
	private float turningTreshold = 0.0002f;

	private GameObject leftButton;
	private GameObject rightButton;
	private GameObject forwardButton;
	private GameObject boostButton;
	
	private Collider leftCollider;
	private Collider rightCollider;
	private Collider forwardCollider;
	private Collider boostCollider;

	/// <summary>
	/// float.MaxValue never equals Time.time, so the first call always computes.
	/// </summary>
	private float previousTimeStamp = float.MaxValue;
	private float previousAnswer;

	private Camera mainCamera;

	private float forward_previousTimeStamp = float.MaxValue;
	private bool forward_previousAnswer;

	private float nitro_previousTimeStamp = float.MaxValue;
	private bool nitro_previousAnswer;

	private bool initializeColliders(){
		GameObject leftGameObject = GameObject.FindGameObjectWithTag("ButtonControlLeft");
		GameObject rightGameObject = GameObject.FindGameObjectWithTag("ButtonControlRight");
		GameObject forwardGameObject = GameObject.FindGameObjectWithTag("ButtonControlForward");
		GameObject boostGameObject = GameObject.FindGameObjectWithTag("ButtonControlBoost");
		if(leftGameObject==null || rightGameObject == null || forwardGameObject == null || boostGameObject == null){
			return false;
		}else{
			leftCollider = leftGameObject.collider;
			rightCollider = rightGameObject.collider;
			forwardCollider = forwardGameObject.collider;
			boostCollider = boostGameObject.collider;
			return true;
		}
	}

	public float getXAcceleration()
	{	
		float answer = 0;
		
		if(previousTimeStamp == Time.time ){
			return previousAnswer;
		}else if(leftCollider == null){
			if(!this.initializeColliders()){
				// The timestamp is not updated on this path, so each call retries the lookup.
				return 0;
			}
		}
		
		
		
		if(Input.touchCount > 0){
			for(int i=0;i<Input.touchCount;i++){
				Touch touch = Input.GetTouch(i);
				Vector2 position = touch.position;
				// The first touch that hits either button decides; left is checked before right
				// for each touch.
				if(isInsideCollider(position, leftCollider)){
					answer = -1;
					break;
					
				}else if(isInsideCollider(position, rightCollider)){
					answer = 1;
					break;
				}
			}
		}
		
		
		// Halving gives steering values of -0.5, 0 or 0.5.
		answer/=2;
		previousAnswer = answer;
		previousTimeStamp = Time.time;
		return answer;
	}

	public bool wantsToRotateLeft()
	{
		// Both calls in one frame get the cached value, so only one raycast pass happens.
		if(getXAcceleration() != 0){
			return getXAcceleration() < -this.turningTreshold;
		}else{
			this.isTurningLeft = false;
			return false;
		}

	}

	public bool wantsToRotateRight()
	{
		if(getXAcceleration() != 0){
			return getXAcceleration() > this.turningTreshold;
		}else{
			this.isTurningRight = false;
			return false;
		}

	}
	
	private bool isInsideCollider(Vector2 position, Collider collider){
		if(mainCamera == null){
			// Found once by the name "Main Camera" and then cached.
			mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		}
		Ray ray = mainCamera.ScreenPointToRay(new Vector3(position.x, position.y, 0));
		RaycastHit hit;
		
		if (collider.Raycast(ray, out hit, 100.0f)){
			return true;
		}
		return false;
	}



	public bool playerWantsToMoveForward()
	{
		// In the same frame, control falls through to the cached answer at the end.
		if(forward_previousTimeStamp == Time.time){
		} else {
			// The timestamp is stored before the collider lookup, so a failed lookup is also
			// cached as false for the rest of the frame.
			forward_previousTimeStamp = Time.time;	
			if(forwardCollider == null){
				if(!this.initializeColliders()){
					forward_previousAnswer = false;
					return false;
				}
			}
		
			if (Input.touchCount > 0) {			
				for (int i = 0; i < Input.touchCount; i++) {
					Touch touch = Input.GetTouch (i);

					if(isInsideCollider(touch.position, this.forwardCollider)){
						forward_previousAnswer = true;
						return true;
					}
				}
			}
			forward_previousAnswer = false;
			return false;
		}
		
		return forward_previousAnswer;
	}

	

	public bool playerWantsToUseNitro()
	{
		if(nitro_previousTimeStamp == Time.time){
			return nitro_previousAnswer;
		}else {
			// As with forward, a failed lookup here is cached for the rest of the frame.
			nitro_previousTimeStamp = Time.time;
			if(boostCollider == null){
				if(!this.initializeColliders()){
					nitro_previousAnswer = false;
					return false;
				}
			}

			if (Input.touchCount > 0) {			
				for (int i = 0; i < Input.touchCount; i++) {
					Touch touch = Input.GetTouch (i);

					if(isInsideCollider(touch.position, this.boostCollider)){
						nitro_previousAnswer = true;
						return true;
					}
				}
			}
			nitro_previousAnswer = false;
			return false;
		}
	}
}
