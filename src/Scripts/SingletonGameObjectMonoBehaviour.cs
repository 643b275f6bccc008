/*
 * Keeps the first instance of each T across scene loads; later duplicates destroy their whole
 * GameObject in Awake.
 */
using UnityEngine;

public class SingletonGameObjectMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour {

	public static SingletonGameObjectMonoBehaviour<T> instance;

	void Awake() {
		if (SingletonGameObjectMonoBehaviour<T>.instance == null) {
			SingletonGameObjectMonoBehaviour<T>.instance = this;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);
		}
	}
}
