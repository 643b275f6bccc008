/*
 * Fades a full-screen black texture around a timed additive scene load, then removes the listed
 * objects and itself. Update sets the fade from time since level load. LateUpdate loads the scene
 * once waitBeforeLoading passes and, on the next frame, destroys the old objects, which Start
 * keeps alive across the load.
 */
using UnityEngine;

public class SceneLoader : MonoBehaviour {
	
	public string sceneToLoad;
	public GameObject[] destroyTheseAfterLoad;
	public GameObject blackFade;
	public float waitBeforeLoading = 1f;
	
	private bool isCurrentScene = true;
	
	// Use this for initialization
	void Start () {
		if (!isCurrentScene) {
			return;
		}
		
		DontDestroyOnLoad(gameObject);
	}
	
	void Awake() {
		blackFade.guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
	}
	
	void Update() {
		// With waitBeforeLoading 1, black clears by 0.5 s, then fades back in from 0.925 s to full
		// black at 1 s.
		float fadeToShowFor = 2f * waitBeforeLoading / 4;
		float fadeToBlackFromThisTime = 3.7f * waitBeforeLoading / 4;
		if (Time.timeSinceLevelLoad < fadeToShowFor) {
			blackFade.guiTexture.color = Color.Lerp(Color.black, Color.clear, Time.timeSinceLevelLoad / fadeToShowFor);
		} else {
			blackFade.guiTexture.color = Color.clear;
		}
		if (Time.timeSinceLevelLoad > fadeToBlackFromThisTime) {
			blackFade.guiTexture.color = Color.Lerp(Color.clear, Color.black, (Time.timeSinceLevelLoad - fadeToBlackFromThisTime) / (waitBeforeLoading - fadeToBlackFromThisTime));
		}
	}
	
	void LateUpdate () {
		if (isCurrentScene) {
			if (Time.timeSinceLevelLoad < waitBeforeLoading) {
				return;
			}
			
			isCurrentScene = false;
			Application.LoadLevelAdditive(sceneToLoad);
		} else {
			destroyOldScene();
		}
	}
	
	void destroyOldScene () {
		foreach (GameObject go in destroyTheseAfterLoad) {
			DestroyImmediate(go);
			Destroy(gameObject);
		}
	}
}
