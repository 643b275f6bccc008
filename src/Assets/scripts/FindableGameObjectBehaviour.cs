/*
 * Fetches T from the scene object named by gameObjectName. That static field is held separately
 * for each T.
 */
using UnityEngine;

public class FindableGameObjectBehaviour<T> : MonoBehaviour where T : MonoBehaviour {

	public static string gameObjectName;

	public static T getInstance() {
		return GameObject.Find(gameObjectName).GetComponent<T>();
	}
}
