/*
 * Wraps one AudioSource and four clip-and-volume pairs to play game sound effects. One-shot
 * effects go through playSoundAtPosition, which uses AudioSource.PlayClipAtPoint and stays silent
 * when GlobalSettings.audioIsOn is false. The thruster plays on the owned source.
 * startPlayingThrusterSound begins it or cancels a pending stop. stopPlayingThrusterSound must be
 * called repeatedly, for example every frame, to fade the thruster out and finally stop it.
 */
using UnityEngine;

public class AudioHandler
{
    /// <summary>
    /// Seconds after the first stop call during which the thruster keeps sounding while its volume
    /// is halved on each further call.
    /// </summary>
    private const float timeToPlayAfterStopRequested = 0.5f;

    private AudioSource audio;

    private SfxHandler.AudioClipWithVolume rocketHittingTheWorld;
    private SfxHandler.AudioClipWithVolume finishLineEntered;
    private SfxHandler.AudioClipWithVolume applause;
    private SfxHandler.AudioClipWithVolume thruster;

    private float startTime;
    /// <summary>
    /// True from the first stopPlayingThrusterSound call until the sound actually stops or
    /// startPlayingThrusterSound cancels the stop.
    /// </summary>
    private bool processingStopRequest;
    
    /// <summary>
    /// Leaves the clips and the audio source unassigned; startPlayingThrusterSound then does
    /// nothing because thruster is null.
    /// </summary>
    public AudioHandler()
    {
    }

    public AudioHandler(AudioSource audioSource, 
        SfxHandler.AudioClipWithVolume rocketHittingTheWorldSound, 
        SfxHandler.AudioClipWithVolume finishLineEnteredSound,
        SfxHandler.AudioClipWithVolume applauseSound, 
        SfxHandler.AudioClipWithVolume thrusterSound)
    {

        rocketHittingTheWorld = rocketHittingTheWorldSound;
        finishLineEntered = finishLineEnteredSound;
        applause = applauseSound;
        thruster = thrusterSound;
        audio = audioSource;
    }

    public AudioSource getAudioSource(){
        return this.audio;
    }

    private void playSoundAtPosition(AudioClip sound, Vector3 position)
    {
        playSoundAtPosition(sound, position, 1);
    }

    private void playSoundAtPosition(AudioClip sound, Vector3 position, float volume)
    {
        if (!GlobalSettings.audioIsOn)
        {
            return;
        }

        // A missing clip is skipped silently.
        if (sound != null)
        {
            AudioSource.PlayClipAtPoint(sound, position, volume);
        }
    }

    public void playFirstLapStarts(Vector3 position){


    }

    public void playRocketHitTheWorld(Vector3 position)
    {
        playSoundAtPosition(rocketHittingTheWorld.clip, position, rocketHittingTheWorld.volume);
    }

    public void playApplauseAfterLastLap(Vector3 position)
    {
        playSoundAtPosition(applause.clip, position, applause.volume);
    }

    public void playApplauseWhenNewLapStarts(Vector3 finishLinePosition){
        playSoundAtPosition(applause.clip, finishLinePosition, applause.volume);

    }

    public void startPlayingThrusterSound()
    {
        if (!GlobalSettings.audioIsOn)
        {
            return;
        }

        if (thruster != null)
        {
            if (!audio.isPlaying)
            {
                audio.clip = thruster.clip;
                audio.volume = thruster.volume;
                audio.Play();
            }
            else
            {
                // A stop was in progress: cancel it and restore the thruster volume that the fade
                // had been halving.
                if (this.processingStopRequest)
                {
                    this.processingStopRequest = false;

                    //set volume back to normal, it's a jet engine and starts at maximum volume
                    audio.volume = thruster.volume;
                }
            }


        }
    }

    public void stopPlayingThrusterSound()
    {
        if (!GlobalSettings.audioIsOn)
        {
            return;
        }

        if (this.audio.isPlaying)
        {
            // The first call only records the time. Later calls within 0.5 s halve the volume, so
            // 1.0 becomes 0.5 and then 0.25. The first call after 0.5 s stops the source.
            if (!this.processingStopRequest)
            {
                this.startTime = Time.time;
                this.processingStopRequest = true;
            }
            else if (Time.time - this.startTime < timeToPlayAfterStopRequested)
            {
                //impersonate jet engine sound attenuation:
                this.audio.volume = this.audio.volume / 2;

            }
            else
            {
                this.processingStopRequest = false;
                this.audio.Stop();
            }
        }
        else
        {
            // The source is already silent, so any stale stop request is cleared.
            this.processingStopRequest = false;
        }
    }

    public void stopPlayingThrusterSoundImmediately()
    {
        if (!GlobalSettings.audioIsOn)
        {
            return;
        }

        // Skips the fade that stopPlayingThrusterSound performs.
        this.audio.Stop();
    }

}
