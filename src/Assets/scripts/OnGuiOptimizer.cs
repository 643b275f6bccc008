/*
 * Calls every registered listener from one OnGUI pass, sorted so higher render depths come first.
 * addListener appends to the found instance and marks the list unsorted. disableEvents destroys
 * the component but keeps it in scriptInstance; enableEvents adds a new component to the same
 * named object and hands it the stored listeners, so it needs a prior disableEvents.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnGuiOptimizer : FindableGameObjectBehaviour<OnGuiOptimizer>{
	
	public interface Listener
	{
		void onOnGUI();
		int getRenderDepth();
	}

	private List<Listener> listeners = new List<Listener>();
	protected bool isSorted = false;

	public static OnGuiOptimizer scriptInstance;
	
	public OnGuiOptimizer()
	{
		FindableGameObjectBehaviour<OnGuiOptimizer>.gameObjectName = "OnGuiOptimizer";
		scriptInstance = null;
	}

	public static void addListener(Listener listener)
	{
		OnGuiOptimizer listenerManager = FindableGameObjectBehaviour<OnGuiOptimizer>.getInstance ();
		listenerManager.listeners.Add(listener);
		listenerManager.isSorted = false;
	}
	
	public static void disableEvents() {
		scriptInstance = FindableGameObjectBehaviour<OnGuiOptimizer>.getInstance();
		Object.Destroy(FindableGameObjectBehaviour<OnGuiOptimizer>.getInstance().gameObject.GetComponent<OnGuiOptimizer>());
	}
	
	public static void enableEvents() {
		List<Listener> sceneListeners = scriptInstance.listeners;	
		GameObject.Find(FindableGameObjectBehaviour<OnGuiOptimizer>.gameObjectName).AddComponent<OnGuiOptimizer>();
		FindableGameObjectBehaviour<OnGuiOptimizer>.getInstance().listeners = sceneListeners;	
	}
	
	void OnGUI() {
		if (!isSorted) {
			// Comparing y to x sorts descending: depths 1, 5, 3 are called as 5, 3, 1.
			listeners.Sort (delegate(Listener x, Listener y) {
				return y.getRenderDepth ().CompareTo (x.getRenderDepth ());
			});
		}
		listeners.ForEach (delegate(Listener listener) {
			listener.onOnGUI();
		});
	}
}
