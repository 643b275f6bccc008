/*
 * Drives the player's rocket from PlayerInput on each physics step. It applies turning torque,
 * forward thrust that is pushed back once speed passes shipMaxSpeed, and nitro boosts, and on
 * every eighth step it casts a ray along the velocity and pushes the rocket away from the world
 * collider before it hits. After the camera moves, AfterCameraLateUpdate places the on-screen
 * joystick sprites or the button controls in world space. Hitting the world plays effects and
 * takes hit points by a speed-banded amount. At zero health a one-time death sequence swaps in the
 * damaged mesh, raises OnDied and after five seconds reloads the level or ends the race.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PlayerRocketBehavior : MonoBehaviour 
{
	public delegate void SimpleFunction ();
	public delegate void OnDiedEvent ();

	public event OnDiedEvent OnDied;

	/// <summary>
	/// Seconds the restart or pause GUI texture shows its pressed image before buttonDelaydRestorer
	/// puts the normal image back.
	/// </summary>
	private const float buttonPressLength = 0.05f;

	public RocketStatus rocketStatus;
	protected PlayerInput playerInput;

	public float rotationSpeed;
	public float shipAccelerationSpeed;
	public float shipMaxSpeed;

	public GUIText debugGUIText;

	public ParticleSystem EngineFumes;
	public ParticleSystem EngineFlame;
	public ParticleSystem Sparkles;

	protected TurboBooster turboBooster; 
	private NitroLoadingIndicator nitroLoadingIndicator;

	protected NetworkPlayer playerWhoOwnsThisRocket;

	private SfxHandler sfxHandler;
	private ThrusterSoundEffect thrusterSoundEffect;

	GameObject steerSprite ;
	GameObject gasSprite ;
	Camera  mainCamera ;
	PositionButtonControls positionButtonControls = null;
	ButtonSpritePressedSelector steerPressedSelector = null;
	SlideableButtonSpritePressedSelector gasPressedSelector = null;

	/// <summary>
	/// Guards the damaged-mesh swap inside the death sequence, so the RocketFactory replaces this
	/// rocket only once.
	/// </summary>
	private bool isUsingDamagedMesh = false;

	/// <summary>
	/// Set by doOnce after its first run and never cleared, so the death sequence runs at most once
	/// for each instance.
	/// </summary>
	private bool doneOnce = false;

	private Collider worldCollider;
	private ParticleSystem collisionSparkles;

	/// <summary>
	/// Static, so every instance of this class shares one counter; FixedUpdate uses it to run the
	/// wall probe on every eighth step.
	/// </summary>
	static int frame = 0;

	protected virtual void Start() 
	{
		steerSprite = GameObject.Find("SteerButtonSprite");
		gasSprite = GameObject.Find("GasButtonSprite");
		mainCamera = GameObject.Find ("Main Camera").camera;

		playerInput = PlayerInput.getInstance();
		playerInput.setInputMode(GlobalSettings.inputMode);

		if (GlobalSettings.inputMode == PlayerInput.InputMode.buttons)
		{
			Destroy (GameObject.Find("ControlInfo_Image_OnSreenAndFade"));
		}

		if (GlobalSettings.inputMode != PlayerInput.InputMode.onScreenJoystick)
		{
			steerSprite.SetActive(false);
			gasSprite.SetActive(false);
		}
		else
		{
			Destroy (GameObject.Find("ControlInfo_Image_OnSreenAndFade"));

			// Caps the joystick travel so that travel plus a 10 pixel margin fits in a quarter of
			// the screen width; with a width of 320 the limit is 80, so a distance of 75 becomes
			// 70.
			if(Screen.width/4f < playerInput.steerJoystickDistance + 10)
			{
				playerInput.steerJoystickDistance = Screen.width/4f - 10;
			}
			
			
			// Each sprite sits one eighth of the width in from its edge, but never closer than the
			// travel plus 10, so the whole joystick stays on screen. For example, a width of 800
			// gives 100, and a travel of 120 moves it to 130.
			float spriteXendPos = Screen.width/8f;
			
			if(spriteXendPos < playerInput.steerJoystickDistance + 10)
			{
				spriteXendPos = playerInput.steerJoystickDistance + 10;
			}
			
			// The z of 10 is the depth that ScreenToWorldPoint uses later. The gas sprite mirrors
			// the steer sprite at the same distance from the right edge, a fifth of the height up.
			playerInput.steerCurrentPos = new Vector3 (spriteXendPos, Screen.height/5f, 10);
			playerInput.steerStartingPosition = playerInput.steerCurrentPos;
			
			playerInput.gasCurrentPos = new Vector3 (Screen.width - spriteXendPos, Screen.height/5f, 10);
			playerInput.gasStartingPosition = playerInput.gasCurrentPos;
		}
		
		turboBooster = GetComponent<TurboBooster>();

		GameObject indicator = GameObject.Find("NitroLoadingIndicator");
		if(indicator != null)
		{
			nitroLoadingIndicator = indicator.GetComponent<NitroLoadingIndicator>();
		}
		else
		{
			Debug.Log("no nitro indicator found");
		}

		turboBooster.resetNitroAmount();

		// One sparkle system is made here and reused for every wall hit. Turning off playOnAwake
		// means it only emits when OnCollisionEnter calls Emit.
		collisionSparkles = Instantiate (Sparkles,transform.position , transform.rotation) as ParticleSystem;
		collisionSparkles.playOnAwake = false;
		DestroyObject(collisionSparkles.transform.gameObject.GetComponent<MonoBehaviour>());

		sfxHandler = SfxHandler.getInstance ();
		thrusterSoundEffect = new ThrusterSoundEffect (sfxHandler);

		// Start needs an object tagged World that has a collider, because aboutToHitTheWorld casts
		// its ray against that collider only.
		GameObject world = GameObject.FindGameObjectWithTag ("World");
		worldCollider = world.collider;
	}

	private void OnDestroy()
	{
		// The thruster sound plays on a separate GameObject made by ThrusterSoundEffect, so it is
		// stopped here at once, with no fade tail.
		thrusterSoundEffect.stopPlayingThrusterSoundImmediately ();
	}

	/// <summary>
	/// Runs after the camera has moved, so the controls follow the camera's final position and
	/// rotation; only the controls for the current input mode are updated.
	/// </summary>
	public void AfterCameraLateUpdate()
	{
		if(GlobalSettings.inputMode == PlayerInput.InputMode.onScreenJoystick)
		{
			adjustOnScreenJoystickControlsAfterCameraRotation();
		}

		if(GlobalSettings.inputMode == PlayerInput.InputMode.buttons)
		{
			adjustButtonControlsAfterCameraRotation();
		}
	}

	private void adjustButtonControlsAfterCameraRotation()
	{
		// The ButtonControls object is looked up lazily, and the lookup repeats on every call
		// until it is found; until then nothing is placed.
		if(positionButtonControls == null)
		{
			GameObject buttonControls = GameObject.Find("ButtonControls");
			
			if(buttonControls != null)
			{
				positionButtonControls = buttonControls.GetComponent<PositionButtonControls>();
			}

			
			if(positionButtonControls == null)
			{
				return;
			}
		}


		// Pixel positions are scaled from a 1024x576 reference. At 2048x1152 the left button is at
		// (204.8,192), the right at (464.8,192), forward at (1843.2,192) and nitro 200 pixels
		// higher at (1843.2,392).
		float leftButtonCenterOffset = Screen.width/10f;
		Vector3 leftButtonPosition = new Vector3(leftButtonCenterOffset, Screen.height/6f, 10);
		
		float RightButtonCenterOffset = 130 * Screen.width/1024f;
		Vector3 rightButtonPosition = new Vector3(leftButtonCenterOffset + RightButtonCenterOffset, leftButtonPosition.y, 10);
		
		Vector3 forwardButtonPosition = new Vector3(Screen.width-leftButtonCenterOffset, Screen.height/6f, 10);

		float nitroHeight = 100 * Screen.height/576f;
		Vector3 nitroPosition = new Vector3(forwardButtonPosition.x , forwardButtonPosition.y + nitroHeight, 10);



		// Each screen point becomes a world point 10 units in front of the camera and takes the
		// camera's rotation, so the buttons stay fixed on screen while the camera turns.
		positionButtonControls.repositionButtons(mainCamera.ScreenToWorldPoint(leftButtonPosition), 
		                                         mainCamera.ScreenToWorldPoint(rightButtonPosition),
		                                         mainCamera.ScreenToWorldPoint(forwardButtonPosition),
		                                         mainCamera.ScreenToWorldPoint(nitroPosition),
		                                         mainCamera.transform.rotation);


		positionButtonControls.setPressed(playerInput.wantsToRotateLeft(), playerInput.wantsToRotateRight () ,
		                                  playerInput.playerWantsToMoveForward() , playerInput.playerWantsToUseNitro()); 
		                                          
	}

	private void adjustOnScreenJoystickControlsAfterCameraRotation()
	{
		// The steer sprite follows steerCurrentPos, while the gas sprite always stays at its
		// starting position.
		steerSprite.transform.position  = mainCamera.ScreenToWorldPoint(playerInput.steerCurrentPos);
		steerSprite.transform.rotation = mainCamera.transform.rotation;
		gasSprite.transform.position  = mainCamera.ScreenToWorldPoint(new Vector3 (playerInput.gasStartingPosition.x,  playerInput.gasStartingPosition.y, 10));
		gasSprite.transform.rotation = mainCamera.transform.rotation;

		// Both selectors are fetched together on the first call and then reused.
		if(steerPressedSelector == null)
		{
			steerPressedSelector = steerSprite.GetComponent<ButtonSpritePressedSelector>();
			gasPressedSelector = gasSprite.GetComponent<SlideableButtonSpritePressedSelector>();

		}

		steerPressedSelector.setIsPressed(playerInput.wantsToRotateLeft() || playerInput.wantsToRotateRight());
		gasPressedSelector.setIsPressed(playerInput.playerWantsToMoveForward(), playerInput.playerWantsToUseNitro()); 
	}

	private GameControllerBehaviour getController()
	{
		return GameControllerBehaviour.getInstance();
	}
	
	/// <summary>
	/// FixedUpdate calls this on every step while health is zero, so doOnce keeps the camera
	/// switch, mesh swap, restart timer and OnDied event to a single run.
	/// </summary>
	protected void gotoAfterLifeCamera()
	{
		
		doOnce(delegate(){
			Destroy (steerSprite);
			Destroy (gasSprite);
			((CameraFollowsPlayerRotationBehaviour)GameObject.FindWithTag("MainCamera").GetComponents<MonoBehaviour>()[0]).deathCam = true;
			// Releasing every constraint lets the wreck tumble freely.
			rigidbody.constraints = RigidbodyConstraints.None;

			if(isUsingDamagedMesh == false)
			{
				GameObject.Find("RocketFactory").GetComponent<RocketFactory>().replaceWithDamagedRocket(gameObject);
				isUsingDamagedMesh = true;
			}
			
			StartCoroutine(delayedRestarter());
			
			if(OnDied != null)
			{
				OnDied();
			}});
	}

	private void doOnce(SimpleFunction function)
	{
		if(doneOnce)
			return;
		
		function();
		doneOnce = true;
	}
	
	/// <summary>
	/// After five seconds it reloads the current level if wasFirstRound is true; otherwise it loads
	/// RaceEndedScene.
	/// </summary>
	private IEnumerator delayedRestarter() 
	{
		float timeToWaitBeforeRestart = 5f;
		
		yield return new WaitForSeconds(timeToWaitBeforeRestart);

		if(wasFirstRound())
		{
			LevelLoader.getInstance().loadLevelNow(Application.loadedLevel);
		}
		else
		{
			LevelLoader.getInstance().loadLevelNow("RaceEndedScene");
		}
	}
	
	/// <summary>
	/// Counts as the first round if the time keeper reports the first lap or the race has not
	/// started. It needs an object named Maalilippu whose first Behaviour is a FinishLineBehaviour.
	/// </summary>
	private bool wasFirstRound()
	{
		GameObject maaliLippu = GameObject.Find("Maalilippu");
		FinishLineBehaviour finish = (FinishLineBehaviour) maaliLippu.GetComponent<Behaviour>();
		
		if(finish.getTimeKeeper().isFirstLap())
		{
			return true;
		}
		
		if(!finish.getTimeKeeper().hasRaceStarted())
		{
			return true;
		}
		
		return false;
	}
	 
	protected virtual void FixedUpdate()
	{
		// Restart and pause input are handled first, before the health check, so they still work
		// after death.
		if(playerInput.wantsToRestartRace())
		{
			animateRestartButton();
			getController().restartSameLevel();
		}

		if(playerInput.wantsToPauseGame())
		{
			animatePauseButton();
			CameraShakeToCameraTransform.stopShaking();

			GameObject googleAds = GameObject.Find("ShowGoogleAdsBanner");
			if(googleAds!=null)
			{
				ShowGoogleAdsBanner script = googleAds.GetComponent<ShowGoogleAdsBanner>();
				script.show();
			}

			// A timeScale of 0 freezes physics and scaled time until something resets it.
			Time.timeScale = 0;
			getController().racePaused = true;
		}
		
		// The return skips the drag reset and the wall probe below.
		if(rocketStatus != null && rocketStatus.getHealth() <= 0)
		{	
			thrusterSoundEffect.stopPlayingThrusterSound();
			gotoAfterLifeCamera();
			return;
		}
		else
		{
			// Left takes priority, so holding both directions turns left.
			if(playerInput.wantsToRotateLeft())
			{
				rotateShipLeft(playerInput.adjustAccordingToAcceloremeter(rotationSpeed));
			}
			else if(playerInput.wantsToRotateRight())
			{
				rotateShipRight(playerInput.adjustAccordingToAcceloremeter(rotationSpeed));
			}
			
			if(playerInput.playerWantsToMoveForward())
			{
				thrusterSoundEffect.startPlayingThrusterSound();

				moveShipForward(shipAccelerationSpeed);
				EngineFlame.Play();
			}
			else
			{
				thrusterSoundEffect.stopPlayingThrusterSound();
			}
			
			if(playerInput.playerWantsToUseNitro())
			{
				turboBoost();
			}
		}

		// Drag goes back to 0 on every step, so the 1.6 the probe adds lasts only until the next
		// step.
		rigidbody.drag = 0;
		frame++;

		if(frame >= 8)
		{
			frame = 0;
			Vector3 normal;
			if(aboutToHitTheWorld(30f, out normal))
			{
				// Pushes along the surface normal with a force of 3200, steering the rocket away
				// from the wall it is heading for.
				rigidbody.AddForce(normal * 8f * 400f);
				rigidbody.drag += 1.6f;
			}
		}
	}

	private Ray velocityDirectionRay = new Ray();
	
	/// <summary>
	/// Returns false with a zero normal when the summed absolute x and y velocity is below 0.001,
	/// when the ray misses within the distance, or when the hit has no transform. Otherwise it
	/// returns the surface normal at the hit point.
	/// </summary>
	private bool aboutToHitTheWorld(float distance, out Vector3 normal )
	{
		if(Mathf.Abs(rigidbody.velocity.x) + Mathf.Abs(rigidbody.velocity.y) < 0.001f)
		{
			normal = Vector3.zero;
			return false;
		}

		Vector3 direction = rigidbody.velocity;

		direction.Normalize();

		velocityDirectionRay.origin = rigidbody.position;
		velocityDirectionRay.direction = direction;

		RaycastHit hit;

		if(!worldCollider.Raycast(velocityDirectionRay, out hit, distance))
		{
			normal = Vector3.zero;
			return false;
		}

		if(hit.transform == null || hit.transform.gameObject == null)
		{
			normal = Vector3.zero;
			return false;
		}
		
		normal = hit.normal;
		return true;
	}

	private void rotateShip(float rotationSpeed)
	{
		// Torque about the local z axis, scaled by deltaTime; a positive value turns left and
		// rotateShipRight negates it to turn right.
		rigidbody.AddRelativeTorque(Vector3.forward * Time.deltaTime * rotationSpeed, ForceMode.Acceleration);
	}
	
	protected void rotateShipLeft(float rotationSpeed)
	{
		rotateShip(rotationSpeed);
	}
	
	protected void rotateShipRight(float rotationsSpeed)
	{
		rotateShip(-rotationsSpeed);
	}
	
	protected void moveShipForward(float shipSpeed)
	{
		// Thrust acts along the local up axis. Above shipMaxSpeed (squared values are compared to
		// skip a square root), an equal push against the velocity is added, which cancels the
		// thrust when the rocket moves straight ahead.
		rigidbody.AddRelativeForce(Vector3.up * shipSpeed * Time.deltaTime, ForceMode.Acceleration);
		
		if(rigidbody.velocity.sqrMagnitude > shipMaxSpeed * shipMaxSpeed)
		{
			Vector3 dir = rigidbody.velocity.normalized;
			rigidbody.AddForce(-1 * dir * shipSpeed * Time.deltaTime, ForceMode.Acceleration);
		}
	}
	
	protected void airBrake(float speed)
	{
		rigidbody.AddRelativeForce(-1 * rigidbody.velocity * 10 * Time.deltaTime, ForceMode.Acceleration);
	}
	
	protected virtual void turboBoost()
	{
		// A boost happens only while nitro is left; the loading indicator is optional and is
		// updated only when Start found one.
		if(turboBooster.nitroAvailable())
		{
			EngineFumes.Play();
			
			sfxHandler.playSound(sfxHandler.turboBoost.clip, sfxHandler.turboBoost.volume);
			turboBooster.doBoostingTo(rigidbody);
			
			if(nitroLoadingIndicator != null)
			{
				nitroLoadingIndicator.useNitro();
			}
		}
	}
	
	protected void setCameraToFollow(Transform transform)
	{
		((CameraFollowsPlayerRotationBehaviour)GameObject.FindWithTag("MainCamera").GetComponents<MonoBehaviour>()[0]).playerShip = transform;
	}

	private void OnCollisionEnter(Collision collision) {
		
		if (collision.gameObject.CompareTag("World"))
		{
			sfxHandler.playSound(sfxHandler.rocketHitsTrack);
			
			// Only the first contact point places the sparkles.
			ContactPoint contact = collision.contacts[0];
			
			collisionSparkles.transform.position = contact.point;
			collisionSparkles.transform.rotation = transform.rotation;
			collisionSparkles.Emit(collisionSparkles.maxParticles);
			
			// Each wall hit cuts 10% of the speed before damage is worked out.
			rigidbody.velocity = rigidbody.velocity * 0.9f; // add a bit of slowdown for rocket
			
			CameraShakeToCameraTransform.startShaking ();
			
			calculateAndApplyCollisionDamage(collision);
		}
	}

	/// <summary>
	/// Damage is relative speed times a band factor divided by 65: below 15 the factor is 7, below
	/// 47 it is 13, otherwise 20. Speeds of 10, 30 and 50 cost about 1.08, 6 and 15.4 hit points.
	/// </summary>
	private void calculateAndApplyCollisionDamage(Collision collision)
	{
		if(collision.relativeVelocity.magnitude < 15)
		{
			rocketStatus.reduceHitpoints(collision.relativeVelocity.magnitude* 7 / 65);
		}
		else if(collision.relativeVelocity.magnitude < 47)
		{
			rocketStatus.reduceHitpoints(collision.relativeVelocity.magnitude * 13 / 65);
		}
		else
		{
			rocketStatus.reduceHitpoints(collision.relativeVelocity.magnitude * 20 / 65);
		}
	}
	
	/// <summary>
	/// Shows the pressed texture now, and a coroutine restores the normal one after
	/// buttonPressLength.
	/// </summary>
	private void animateButton(string guiTextureName, UnityEngine.Texture down, Texture up)
	{
		GameObject buttonGui = GameObject.Find(guiTextureName);
		GUITexture guiTexture = buttonGui.GetComponent<GUITexture>();
		
		guiTexture.texture = down;
		StartCoroutine(buttonDelaydRestorer(guiTexture, up));
	}

	private void animatePauseButton()
	{
		sfxHandler.playSound(SfxHandler.ButtonVariant.Fast);
		animateButton ("GUI texture: PauseSettings", OnScreenGuiSettings.getPauseDown(), OnScreenGuiSettings.getPauseUp ());
	}

	private void animateRestartButton()
	{
		sfxHandler.playSound(SfxHandler.ButtonVariant.Fast);
		animateButton ("GUI texture: Restart", OnScreenGuiSettings.getRestartDown(), OnScreenGuiSettings.getRestartUp ());
	}

	private IEnumerator buttonDelaydRestorer(GUITexture guiTexture, UnityEngine.Texture normalTexture) 
	{
		yield return new WaitForSeconds(buttonPressLength);
		
		guiTexture.texture = normalTexture;
	}

	/// <summary>
	/// Owns a dedicated GameObject with its own AudioSource, made in the constructor and used only
	/// for the looping thruster clip.
	/// </summary>
	class ThrusterSoundEffect
	{
		private const float timeToPlayAfterStopRequested = 0.5f;
		
		private SfxHandler sfxHandler;
		
		private SfxHandler.AudioClipWithVolume thrusters;
		
		private GameObject audioSourceGameObject;
		private AudioSource audio;
		
		private float startTime;
		/// <summary>
		/// True while a stop has been requested and the sound is in its half-second tail.
		/// </summary>
		private bool processingStopRequest = false;
		
		public ThrusterSoundEffect(SfxHandler sfxHandler)
		{
			this.sfxHandler = sfxHandler;
			this.thrusters = SfxHandler.getInstance().thrusters;
			audioSourceGameObject = new GameObject();
			audioSourceGameObject.AddComponent<AudioSource>();
			audio = audioSourceGameObject.GetComponent<AudioSource>();
		}
		
		public void stopPlayingThrusterSoundImmediately()
		{
			if(noAudio())
				return;
			
			if(audio != null)
			{
				audio.Stop();
			}
		}
		
		/// <summary>
		/// The first call while the sound plays only records the time. Calls within the next 0.5
		/// seconds halve the volume each time, so five such calls leave 1/32 of it, and after that
		/// the sound stops. If nothing is playing, the pending request is cleared.
		/// </summary>
		public void stopPlayingThrusterSound()
		{
			if(noAudio())
				return;
			
			if(audio == null)
				return;
			
			if(audio.isPlaying)
			{
				if(!processingStopRequest)
				{
					startTime = Time.time;
					processingStopRequest = true;
				}
				else
				{
					if((Time.time - startTime) < timeToPlayAfterStopRequested)
					{
						audio.volume = audio.volume/2;
						return;
					}
					else
					{
						processingStopRequest = false;
						audio.Stop ();
					}
				}
			}
			else
			{
				processingStopRequest = false;
			}
		}
		
		public void startPlayingThrusterSound()
		{
			if(noAudio())
				return;
			
			// Starting again during a fade tail cancels it and restores full volume without
			// restarting the clip.
			if(!audio.isPlaying)
			{
				audio.clip = thrusters.clip;
				audio.volume = thrusters.volume;
				audio.Play();
			}
			else if(processingStopRequest)
			{
				processingStopRequest=false;
				audio.volume = thrusters.volume;
			}
		}
		
		private Boolean noAudio()
		{
			// Thruster sound is skipped entirely when audio is off in GlobalSettings or no
			// thrusters clip is set.
			return !GlobalSettings.audioIsOn || thrusters == null;
		}
	}
}
