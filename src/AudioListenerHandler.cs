/*
 * Declares no members; all behaviour comes from its SingletonGameObjectMonoBehaviour base.
 */
using UnityEngine;

public class AudioListenerHandler : SingletonGameObjectMonoBehaviour<AudioListenerHandler> {
	


}
