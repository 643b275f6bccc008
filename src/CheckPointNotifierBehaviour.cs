/*
 * Tells the one registered listener when a collider accepted by FinishLineBehaviour.isPlayer
 * enters this trigger. Registering again replaces the listener, and with none registered, entries
 * are ignored.
 */
using UnityEngine;

public class CheckPointNotifierBehaviour : MonoBehaviour
{
    private Listener listener;

    public void registerListener(Listener listener)
    {
        this.listener = listener;
    }

    private void notify()
    {
        if (this.listener != null)
        {
            this.listener.onCheckPointEntered();
        }
    }

    public interface Listener
    {
        void onCheckPointEntered();
    }

    private void OnTriggerEnter(Collider otherCollider)
    {
        if (FinishLineBehaviour.isPlayer(otherCollider))
        {
            notify();
        }
    }
}
