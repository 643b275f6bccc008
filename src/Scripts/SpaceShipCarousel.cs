using UnityEngine;
using System.Collections;

public class SpaceShipCarousel : MonoBehaviour {
	
	/// <summary>
	/// Falls back to a no-op sound so the rotation coroutine can always invoke playRotationSound,
	/// even without an SfxHandler or clip.
	/// </summary>
	public void Start() {
		if (SfxHandler.getInstance() == null) {
			playRotationSound = delegate() {};
			return;
		}
		if (SfxHandler.getInstance().rocketCarouselTurning.clip != null) {
			playRotationSound = delegate() {
				SfxHandler.getInstance().playSound(SfxHandler.getInstance().rocketCarouselTurning.clip,
				                                   SfxHandler.getInstance().rocketCarouselTurning.volume);
			};
		} else {
			playRotationSound = delegate() {};
		}
	}

	public void rotateToNextShip() {
		rotateCarouselToNextShip();
	}
	
	public void rotateToPreviousShip() {
		rotateCarouselToPreviousShip();
	}

	/// <summary>
	/// Always steps forward from the current pose, so this assumes the carousel is at ship 0. Each
	/// step starts its own coroutine, so the turns run at once and add up to selectedRocket * 120
	/// degrees.
	/// </summary>
	public void rotateToShip(int selectedRocket) {
		for (int i = 0; i < selectedRocket; ++i) {
			rotateCarouselToNextShip();
		}
	}
	
	private void rotateCarouselToNextShip() {
		StartCoroutine(doSlowXDegreeRotationAroundXAxisFor(120f, transform));
	}
	
	private void rotateCarouselToPreviousShip() {
		StartCoroutine(doSlowXDegreeRotationAroundXAxisFor(-120f, transform));
	}
	
	private delegate void VoidFunction();
	
	private VoidFunction playRotationSound;
	
	/// <summary>
	/// Turns target by x degrees in 30 equal steps, e.g. 120 / 30 = 4 degrees per step, taking at
	/// least 30 * 0.015 = 0.45 s.
	/// </summary>
	private IEnumerator doSlowXDegreeRotationAroundXAxisFor(float x, Transform target) {
		if (playRotationSound == null) {
			yield return null;
		}
		
		playRotationSound();
		int stepCount = 30;
		for (int i = 0; i < stepCount; ++i) {
			target.Rotate(new Vector3(x / stepCount, 0, 0));
			yield return new WaitForSeconds(0.015f);
		}
	}
}
