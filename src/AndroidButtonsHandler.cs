using UnityEngine;

public class AndroidButtonsHandler : MonoBehaviour {



	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Escape is the Android back button. timeScale is reset first so a paused game cannot
		// carry over into the next scene.
		if(Input.GetKeyDown(KeyCode.Escape)){
			Time.timeScale = 1;
			if(Application.loadedLevelName == "RacingStartMenuScene"){
				LevelLoader.getInstance().loadLevelNow("ExitGameScene");
			}else{
				LevelLoader.getInstance().loadLevelNow("RacingStartMenuScene");
			}
	        
	    }
	}
}
