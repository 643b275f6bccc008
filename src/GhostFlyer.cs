/*
 * Replays a recorded lap as a ghost by playing a named Animator state at a speed derived from a
 * lap time. The Animator stays disabled after Start until startGhostFlyer enables it, restarts the
 * state at normalized time 0 and sets its speed. Optionally a coroutine starts the flyer one frame
 * after Start with the largest float as lap time, which leaves the ghost nearly still.
 */
using UnityEngine;
using System.Collections;

public class GhostFlyer : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so startGhostFlyer must not be called before Start has run.
    /// </summary>
    Animator animator;

    /// <summary>
    /// When set, Start immediately runs the ghost with debugLapTime.
    /// </summary>
    public bool debugRunOnStartup = false;
    public float debugLapTime;
    public string animatorStateNameForThisTrack;

    public bool tryOptimizeByFlyingForOneFrameInTheStart = true;

    /// <summary>
    /// Speed is 10 divided by lapTime, for example a 20 s lap gives 0.5. A lapTime of 0 would give
    /// an infinite speed.
    /// </summary>
    public void startGhostFlyer(float lapTime)
    {
        animator.enabled = true;
        if (animatorStateNameForThisTrack == null)
        {
            animatorStateNameForThisTrack = "Ghost_Oval";
        }
        animator.Play(animatorStateNameForThisTrack, -1, 0);
        animator.speed = 10 / lapTime;
    }


	// Use this for initialization
	void Start ()
    {
        // Physics-driven animation keeps the ghost moving in step with FixedUpdate.
        animator = GetComponent<Animator>();
        animator.animatePhysics = true;
        animator.enabled = false;
        if (debugRunOnStartup)
        {
            startGhostFlyer(debugLapTime);
        }


        if (tryOptimizeByFlyingForOneFrameInTheStart)
        {
            StartCoroutine(animationLoadingOptimization());
        }
	}

    /// <summary>
    /// Passing float.MaxValue gives a speed of 10 / float.MaxValue, close to zero, so the state is
    /// entered but barely advances.
    /// </summary>
    IEnumerator animationLoadingOptimization()
    {
        yield return null;
        startGhostFlyer(float.MaxValue);
        yield return null;
        yield return null;        
    }
	
	void FixedUpdate ()
    {
        
    }

    void Update()
    {
        
    }
}
