/*
 * Adapts a race scene for the tutorial with two independent polling coroutines. One lowers the
 * player rocket's speed settings, and the other destroys the on-screen control info image. Each
 * gives up if its object does not appear within a frame limit.
 */
using UnityEngine;
using System.Collections;

public class ModifyStuffForTutorial : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
        // The two coroutines run in parallel and neither depends on the other.
        StartCoroutine(adjustPlayerRocket());
        StartCoroutine(removeUnnecessaryGameObjects());
	}

    IEnumerator adjustPlayerRocket()
    {
        GameObject rocket = null;
        while (rocket == null)
        {
            yield return new WaitForSeconds(0.3f);
            rocket = GameObject.FindGameObjectWithTag("Player");

            // The limit compares the absolute frame count since startup, not frames since this
            // coroutine began.
            if (Time.frameCount > 300) yield break;
        }

        PlayerRocketBehavior playerRocket = rocket.GetComponent<PlayerRocketBehavior>();
        // Sets both maximum speed and acceleration to 15 on the Player-tagged rocket's
        // PlayerRocketBehavior.
        playerRocket.shipMaxSpeed = 15;
        playerRocket.shipAccelerationSpeed = 15;

    }

    IEnumerator removeUnnecessaryGameObjects()
    {
        GameObject controlInfoImage = GameObject.Find("ControlInfo_Image_OnSreenAndFade");
        // This loop measures frames from its own start, unlike adjustPlayerRocket.
        int startFrame = Time.frameCount;
        while (controlInfoImage == null)
        {
            yield return new WaitForSeconds(0.305f);
            controlInfoImage = GameObject.Find("ControlInfo_Image_OnSreenAndFade");
            // Gives up after more than 300 frames without finding the image, leaving it in place.
            if (Time.frameCount - startFrame > 300) yield break;
        }
        Destroy(controlInfoImage);
    }
}
