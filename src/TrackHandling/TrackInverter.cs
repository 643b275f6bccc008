/*
 * Lets a scene reuse another track in reverse. It survives a scene change, loads the track scene
 * named in the inspector, and edits that scene when it arrives, according to its flags: it swaps
 * the two checkpoints, mirrors the player spawn through the finish flag and removes the ghost. It
 * destroys itself once the "TrackCommon" scene loads and only logs any other scene.
 */
using UnityEngine;

public class TrackInverter : MonoBehaviour
{
    public string trackSceneToInvert;
    public bool invertCheckPoints;
    public bool invertSpawnPointAccordingToMaaliLippu;
    public bool invertTeleports;
    public bool destroyGhost;

    /// <summary>
    /// Name of the scene holding this object, written to GlobalSettings.currentTrack so the game
    /// reports this scene rather than the loaded track scene.
    /// </summary>
    private string currentTrackName;

    // Use this for initialization
	void Start () {
        // Without this the object would be destroyed by the LoadLevel below, and OnLevelWasLoaded
        // would never reach it.
        DontDestroyOnLoad(gameObject);
        currentTrackName = Application.loadedLevelName;
        Application.LoadLevel(trackSceneToInvert);
    }

    void OnNonInvertedLevelFinishedLoading()
    {
        GlobalSettings.currentTrack = currentTrackName;

        if (invertCheckPoints)
        {
            // vaihdetaan check pointit keskenään
            GameObject checkPoint1 = GameObject.Find("CheckPoint1");
            // Checkpoint 1's pose is saved before it is overwritten so checkpoint 2 can take it;
            // both objects must exist, or Find returns null and this throws.
            Vector3 checkPoint1Position = checkPoint1.transform.position;
            Quaternion checkPoint1Rotation = checkPoint1.transform.rotation;

            GameObject checkPoint2 = GameObject.Find("CheckPoint2");
            checkPoint1.transform.position = checkPoint2.transform.position;
            checkPoint2.transform.position = checkPoint1Position;
            checkPoint1.transform.rotation = checkPoint2.transform.rotation;
            checkPoint2.transform.rotation = checkPoint1Rotation;
        }

        if (invertSpawnPointAccordingToMaaliLippu)
        {
            Vector3 maaliLippuPosition = GameObject.Find("Maalilippu").transform.position;

            GameObject playerSpawn = GameObject.Find("PlayerSpawn");

            // Point reflection through the flag in x and y, with z kept: flag x 10 and spawn x 2
            // give 10 + (10 - 2) = 18, and flag y 5 with spawn y 3 gives 7.
            float newX = maaliLippuPosition.x + (maaliLippuPosition.x - playerSpawn.transform.position.x);
            float newY = maaliLippuPosition.y + (maaliLippuPosition.y - playerSpawn.transform.position.y);
            float newZ = playerSpawn.transform.position.z;
            
            Vector3 newPosition = new Vector3(newX, newY, newZ);
            playerSpawn.transform.position = newPosition;
            // A half turn about z makes the spawn face the opposite way along the mirrored track.
            playerSpawn.transform.Rotate(0.0f, 0.0f, 180.0f);

            GameObject.Find("FlagPoleStructure").transform.Rotate(180.0f, 0.0f, 0.0f);
        }

        if (destroyGhost)
        {
            Destroy(GameObject.Find("GhostObject"));
        }

        if (invertTeleports)
        {
            throw new UnityException("not implemented");
        }

    }

    void OnLevelWasLoaded(int loadedLevel)
    {
        if (Application.loadedLevelName == trackSceneToInvert)
        {
            Debug.Log("got the track to invert");
            OnNonInvertedLevelFinishedLoading();
        }
        else if (Application.loadedLevelName == "TrackCommon")
        {
            Debug.Log("got trackcommon");
            Destroy(gameObject);
        }
        else
        {
            Debug.Log("something else loaded: " + Application.loadedLevelName);
        }
    }
}
