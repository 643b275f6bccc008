/*
 * Plays the SfxHandler splash screen clip at its set volume when the object starts.
 */
using UnityEngine;

public class PlayLogoSfx : MonoBehaviour {

	// Use this for initialization
	void Start () {
        SfxHandler handler = SfxHandler.getInstance();
        handler.playSound(handler.splashScreen.clip, handler.splashScreen.volume);	
	}
	
}
