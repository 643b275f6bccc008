/*
 * Holds one shared set of sound clips, each with its own volume, and plays them one-shot at this
 * object's position. Every overload funnels into the clip-and-volume form, which plays nothing
 * when global audio is off or the clip is null. Button sounds are picked by variant, and Silent
 * yields no clip and so no sound.
 */
using UnityEngine;

public class SfxHandler : SingletonGameObjectMonoBehaviour<SfxHandler> {

	public enum ButtonVariant {Silent=0, Fast=1, Normal=2, Slow=3};
	
	[System.Serializable]
	public class AudioClipWithVolume {
		public AudioClip clip;
		public float volume = 1f;
	}
	
	public AudioClipWithVolume splashScreen;
	public AudioClipWithVolume rocketCarouselTurning;
	public AudioClipWithVolume turboBoost;
	public AudioClipWithVolume teleporting;
	public AudioClipWithVolume[] shipDestroyed;
	public float[] shipDestroyedMaxRandomDelay;
	public AudioClipWithVolume rocketHitsTrack;
	public AudioClipWithVolume finishLineEntered;
	public AudioClipWithVolume applause;
	public AudioClipWithVolume raceCompleted;
	public AudioClipWithVolume thrusters;
	public AudioClipWithVolume collectOrb;
	public AudioClipWithVolume boostLoaded;
	public AudioClipWithVolume fastButton;
	public AudioClipWithVolume normalButton;
	public AudioClipWithVolume slowButton;
	
	private AudioHandler audioHandler;

    public static SfxHandler getInstance() {
        return (SfxHandler) instance;
    }
	
	public void setAudioHandler(AudioHandler audioHandler_) {
		audioHandler = audioHandler_;
	}

	public void playSound(AudioClip clip, float volume) {
		if (!GlobalSettings.audioIsOn) {
			return;
		}
		if (clip == null) {
			return;
		}
		// PlayClipAtPoint creates a temporary source, so overlapping calls don't cut each other
		// off.
		AudioSource.PlayClipAtPoint(clip, gameObject.transform.position, volume);
	}
	
	public void playSound(AudioClipWithVolume clip) {
		playSound(clip.clip, clip.volume);
	}
	
	/// <summary>
	/// Silent and any value outside the three listed variants fall to the default and return null.
	/// </summary>
	private AudioClipWithVolume getAudioClip(ButtonVariant variant) {
		switch (variant) {
		case ButtonVariant.Fast:
			return fastButton;
		case ButtonVariant.Normal:
			return normalButton;
		case ButtonVariant.Slow:
			return slowButton;
		default:
			return null;
		}
	}
	
	public void playSound(ButtonVariant variant) {
		AudioClipWithVolume clip = getAudioClip(variant);
		if (clip == null) {
			return;
		}
		playSound(clip.clip, clip.volume);
	}
}
