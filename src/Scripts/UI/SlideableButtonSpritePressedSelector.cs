/*
 * Shows the sliding sprite while sliding; otherwise falls back to the base pressed-state handling.
 */
using UnityEngine;

public class SlideableButtonSpritePressedSelector : ButtonSpritePressedSelector {

	public Sprite SlidingForwardAfterPress;
	
	public void setIsPressed(bool isPressed, bool isSliding) {
		if (isSliding) {
			spriteRenderer.sprite = SlidingForwardAfterPress;
		} else {
			setIsPressed(isPressed);
		}
	}
}
