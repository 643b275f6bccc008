/*
 * Keeps this object's AudioListener off at startup. It turns the listener on only when audio is
 * enabled, first waiting for any MusicPlayer fade to finish.
 */
using UnityEngine;
using System.Collections;

public class EnableDisableListenerBasedOnAudioSettings : MonoBehaviour {
	
	
	// Use this for initialization
	void Awake () {
		AudioListener audio = GetComponent<AudioListener>();
		
		audio.enabled = false;
		if(GlobalSettings.audioIsOn){
			MusicPlayer musicPlayer = MusicPlayer.getInstance();
			if(musicPlayer.isFading()){
				StartCoroutine(enableAudioAfterFadingCompletes(musicPlayer, audio));
				return;
			}
			audio.enabled = true;
		}else{
			audio.enabled = false;
		}
	}
	
	IEnumerator enableAudioAfterFadingCompletes(MusicPlayer musicPlayer, AudioListener listener){
		// Polls every 0.01 seconds; audioIsOn is read again afterwards because it may have changed
		// during the wait.
		while(musicPlayer.isFading()){
			yield return new WaitForSeconds(0.01f);
		}
		listener.enabled = GlobalSettings.audioIsOn;
	}
}
