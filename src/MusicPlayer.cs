/*
 * Plays looping background music chosen by scene name. The main menu clip plays in the menu and
 * splash scenes and the end menu clip in the end scene. After a level load, the flying clip plays
 * everywhere else. Playback is driven by coroutines. startMusic waits, then starts a clip unless
 * music is off or a fade is running. fadeAndStart waits for any running fade, fades the current
 * clip down and then queues the new one. musicIsFading orders these coroutines and is exposed to
 * other components through isFading.
 */
using UnityEngine;
using System.Collections;

public class MusicPlayer : SingletonGameObjectMonoBehaviour<MusicPlayer>
{
	public AudioSource musicPlayerAudioSource;
	
	public AudioClipWithVolume mainMenuClip;
	public string mainMenuScene;
	
	public string splashScene;
	
	public AudioClipWithVolume flyingAroundClip;
	public string trackCommonScene;
	
	public AudioClipWithVolume pauseMenuClip;
	
	public float pauseMenuStartDelay;
	
	public AudioClipWithVolume endMenuClip;
	public string endMenuScene;
	
	public float fadeOutTimeAfterLevelLoad;
	
	private bool musicIsFading;

	private bool quickStopRequested;

	/// <summary>
	/// Static, so a repeated load callback for the same level index is ignored even by a newly
	/// created instance.
	/// </summary>
	private static int previousLevel = -1;

	public static MusicPlayer getInstance()
	{
		return (MusicPlayer)SingletonGameObjectMonoBehaviour<MusicPlayer>.instance;
	}
	
	/// <summary>
	/// Sets the flag before the coroutine starts, so isFading reports true at once.
	/// </summary>
	public void fadeOutMusicQuickly(){
		musicIsFading = true;
		StartCoroutine(this.fadeOutMusic());
	}

	//forces startup, if musicplayer started from jumpto level
	public void startMainMenuMusic()
	{
		StartCoroutine(this.startMusic(mainMenuClip, 0));
	}
	
	


	IEnumerator fadeOutMusic(){
		float startVolume = musicPlayerAudioSource.volume;
		musicPlayerAudioSource.volume = startVolume;
		// Eleven steps of 0.05 s, about 0.55 s; volume goes 100%, 90% and so on down to 0% of the
		// starting volume. quickStopRequested ends the loop early and is cleared.
		for(int i=0;i<=10;i++){
			yield return new WaitForSeconds(0.05f);
			if(quickStopRequested){
				quickStopRequested = false;
				break;
			}

			musicPlayerAudioSource.volume = startVolume*((float)(10-i)/10);
		}
		musicPlayerAudioSource.volume = 0;
		musicPlayerAudioSource.Stop();
		musicIsFading = false;
	}

	void Start()
	{
		if (GlobalSettings.musicIsOn)
		{
			if(Application.loadedLevelName == this.mainMenuScene || Application.loadedLevelName == this.splashScene){
				StartCoroutine(this.startMusic(mainMenuClip, 0.5f));
			}else if (Application.loadedLevelName == this.trackCommonScene){
				Debug.Log("start for common scene in music player!");
			}
		}
	}

	IEnumerator startMusic(AudioClipWithVolume music, float delaySeconds){
		yield return new WaitForSeconds(delaySeconds);
		if (!GlobalSettings.musicIsOn)
		{
			yield break;
		}
		
		//if this was destroyed, but new one started, would still just start the music here, even if it was already executed by the new instance
		if(this.musicIsFading){
			yield break;
		}


		this.musicPlayerAudioSource.clip = music.clip;
		this.musicPlayerAudioSource.loop = true;
		musicPlayerAudioSource.volume = music.volume;
		
		this.musicPlayerAudioSource.Play();
		
		
	}

	void OnLevelWasLoaded(int loadedLevel)
	{
		// Ignores the same level index arriving twice in a row.
		if (loadedLevel == previousLevel)
		{
			return;
		}
		previousLevel = loadedLevel;

		if (GlobalSettings.musicIsOn)
		{
			if (Application.loadedLevelName == this.endMenuScene)
			{
				if (this.musicPlayerAudioSource.isPlaying)
				{
					this.fadeMusicAndStartNew(this.endMenuClip);
				}
				else
				{
					StartCoroutine(this.startMusic(this.endMenuClip, 1));
				}
			}
			else if (Application.loadedLevelName == this.mainMenuScene)
			{
				if (this.musicPlayerAudioSource.isPlaying)
				{
					this.fadeMusicAndStartNew(this.mainMenuClip);
				}
				else
				{
					StartCoroutine(this.startMusic(this.mainMenuClip, 1));
				}
			}
			else
			{
				if (this.musicPlayerAudioSource.isPlaying)
				{
					this.fadeMusicAndStartNew(this.flyingAroundClip);
				}
				else
				{
					StartCoroutine(this.startMusic(this.flyingAroundClip, 1));
				}

			}
		}
	}

	private void fadeMusicAndStartNew(AudioClipWithVolume music)
	{
		StartCoroutine(this.fadeAndStart(music));
	}
	
	IEnumerator fadeAndStart(AudioClipWithVolume music){
		// Waits one frame at a time until any other fade finishes, so fades never overlap.
		while (this.musicIsFading)
		{
			yield return null;
		}
		
		this.musicIsFading = true;
		
		// Skipped when the volume is already 0, for example after fadeOutMusic, so the new clip
		// starts without another fade.
		if (musicPlayerAudioSource.volume != 0)
		{
			// The fade starts from the new clip's volume, not the one playing, over eleven 0.1 s
			// steps, about 1.1 s.
			musicPlayerAudioSource.volume = music.volume;
			
			for(int i=0;i<=10;i++){
				yield return new WaitForSeconds(0.1f);
				musicPlayerAudioSource.volume = music.volume*((float)(10-i)/10);
			}
			this.musicPlayerAudioSource.Stop();
			musicPlayerAudioSource.volume = 0;
		}
		
		this.musicIsFading = false;
		
		
		
		if(GlobalSettings.musicIsOn){
			// The new clip starts one second after the fade.
			StartCoroutine(this.startMusic(music, 1));
		}
	}
	
	public bool isFading()
	{
		return this.musicIsFading;
	}
	
	/// <summary>
	/// Serializable, so the clip and its volume can be set in the inspector; volume defaults to 1.
	/// </summary>
	[System.Serializable]
	public class AudioClipWithVolume
	{
		public AudioClip clip;
		public float volume = 1;
	}
}
