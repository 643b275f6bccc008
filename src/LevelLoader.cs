/*
 * Serializes scene changes through a shared singleton. Immediate loads are refused while a load is
 * in progress, and delayed loads are refused once one is scheduled. Both flags clear in
 * OnLevelWasLoaded. After each load, any track scene gets the "TrackCommon" scene loaded
 * additively on top, and a garbage collection is forced.
 */
using UnityEngine;
using System.Collections;

public class LevelLoader : SingletonGameObjectMonoBehaviour<LevelLoader>
{
    /// <summary>
    /// Set by loadLevelNow and cleared only when a level finishes loading.
    /// </summary>
    private bool isLoadingALevel = false;
    private int currentlyLoadedLevelId;

    public static LevelLoader getInstance()
    {
        return (LevelLoader)instance;
    }

    /// <summary>
    /// Records the track scene name in GlobalSettings before adding the shared track scene, so
    /// later code sees the track, not "TrackCommon".
    /// </summary>
    public void loadTrackCommonSceneOnTopOfCurrentOne()
    {
        GlobalSettings.currentTrack = Application.loadedLevelName;
        Application.LoadLevelAdditive("TrackCommon");
    }

    /// <summary>
    /// Set by the coroutine before its first yield, so it is already true when
    /// StartCoroutineToLoadLevel returns.
    /// </summary>
    private bool loadingLevelAlreadyScheduled = false;

    void OnLevelWasLoaded(int level)
    {
        currentlyLoadedLevelId = level;
        isLoadingALevel = false;
        loadingLevelAlreadyScheduled = false;

        // Training grounds are not in trackLevelNames, so they are matched by name here.
        if (System.Array.IndexOf(GlobalSettings.trackLevelNames, Application.loadedLevelName) >= 0 || Application.loadedLevelName == "Track_TrainingGrounds")
        {
            loadTrackCommonSceneOnTopOfCurrentOne();
        }

        System.GC.Collect();
    }

    public void loadLevelNow(string level)
    {
        if (isLoadingALevel)
        {
            return;
        }
        isLoadingALevel = true;
        Application.LoadLevel(level);
    }

    public void loadLevelNow(int level)
    {
        if (isLoadingALevel)
        {
            return;
        }
        isLoadingALevel = true;
        Application.LoadLevel(level);
    }

    /// <summary>
    /// Returns false and ignores the request when a delayed load is already pending. The delay
    /// counts scaled time, so timeScale must not be 0.
    /// </summary>
    public bool StartCoroutineToLoadLevel(string level, float delay)
    {
        if (loadingLevelAlreadyScheduled)
        {
            return false;
        }
        StartCoroutine(loadLevelInFuture(level, delay));
        return true;
    }

    IEnumerator loadLevelInFuture(string level, float delay)
    {
        loadingLevelAlreadyScheduled = true;
        yield return new WaitForSeconds(delay);
        Application.LoadLevel(level);
    }
}
