/*
 * On Awake, starts a coroutine that spreads scene lookups over several frames, each yield null
 * waiting one frame. It fetches the FinishLineBehaviour on "Maalilippu". It starts the ghost
 * flight time when the ghost is on and the track is not "Track_TrainingGrounds". It then primes
 * two FlyingText messages.
 */
using System.Collections;
using UnityEngine;

public class WireOtherScenesToControllerBehaviour : MonoBehaviour
{

    private void Awake()
    {
        doEarlyBindings();
        StartCoroutine(doLaterBindingsToSpeedupStart());
    }

    private void doEarlyBindings()
    {

    }

    private IEnumerator doLaterBindingsToSpeedupStart()
    {
        // hacking this in... earlier HUM was loaded when these loaded. even when the playStateLoaded wasn't yet loaded. so we needed to get things to the right order
        yield return null;

        GameObject finishLineQuad = GameObject.Find("Maalilippu");

        yield return null;
        // Throws if no "Maalilippu" object is present, since Find then returns null.
        FinishLineBehaviour finishLineBehaviour =
            (FinishLineBehaviour)finishLineQuad.GetComponent(typeof(FinishLineBehaviour));

        yield return null;
        if (GlobalSettings.ghostIsOn && (GlobalSettings.currentTrack != "Track_TrainingGrounds"))
        {
            finishLineBehaviour.initializeGhostFlightTime();

            yield return null;
        }

        // The text step is optional: a missing object or component skips it silently.
        GameObject flyingTextGameObject = GameObject.Find("FlyingText");
        if (flyingTextGameObject != null)
        {
            FlyingTextMeshWithLining flyingText = flyingTextGameObject.GetComponent<FlyingTextMeshWithLining>();
            if (flyingText != null)
            {
                yield return null;
                flyingText.primeAText("Boost loaded");
                // Four frames separate the two primed texts.
                yield return null; yield return null; yield return null; yield return null;
                flyingText.primeAText("Race started");
            }
        }
    }
}
