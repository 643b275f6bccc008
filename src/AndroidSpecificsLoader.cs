/*
 * On awake, additively loads the AndroidAdditionsToTrackCommon scene into the current one.
 */
using UnityEngine;

public class AndroidSpecificsLoader : MonoBehaviour
{

	
	void Awake () {
		Application.LoadLevelAdditive("AndroidAdditionsToTrackCommon");
	}
}
