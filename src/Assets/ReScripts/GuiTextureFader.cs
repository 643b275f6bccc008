/*
 * Fades a GUITexture's alpha from a start to an end opacity over a set time, then disables it. The
 * fade can begin when the scene starts, on the first touch, or both. Start also moves the object's
 * own pixel inset depending on screen aspect. startFading finds the texture to fade and runs a
 * coroutine that updates the alpha once per frame.
 */
using UnityEngine;
using System.Collections;

public class GuiTextureFader : MonoBehaviour {
	
	public GUITexture guiTextureToFade;
	
	[Range(0,1)]
	public float startOpacity = 1.0f;
	[Range(0,1)]
	public float endOpacity = 0.0f;
	public float durationInSeconds = 1.75f;
	
	public bool fadeOnStart = true;
	public bool fadeOnFirstTouch = true;
	
	/// <summary>
	/// Set once a touch has started a fade, so Update never starts another one from touches.
	/// </summary>
	private bool touchStartedFading = false;
	
	// Use this for initialization
	void Start () {
		
		// Multiplying by 1.0f forces float division. For example, 1136x640 gives 1.775 and takes
		// the first branch, while 960x640 gives 1.5 and takes the second; other ratios leave the
		// inset unchanged.
		float aspect = 1.0f * Screen.width / Screen.height;
		
		//resize for ipa
		if(aspect >= 1.6f){
			guiTexture.pixelInset = new Rect(0, -330, 2048, 1536);
		}
		else if(aspect == 1.5f || (aspect < 1.6f && aspect > 1.4f) ){
			guiTexture.pixelInset = new Rect(0, -170, 2048, 1536);
		}
		
		if(fadeOnStart)
			startFading(startOpacity,endOpacity,durationInSeconds);
	}
	
	
	// Update is called once per frame
	void Update () {
		
		if(touchStartedFading)
			return;
						
		if(fadeOnFirstTouch){
			if(Input.touchCount <= 0)
				return;
			
			startFading(startOpacity,endOpacity,durationInSeconds);
			touchStartedFading = true;
		}
	}
	
	public void startFading(float start, float end,float duration){
		
		if(guiTextureToFade == null){
			guiTextureToFade = GetComponent(typeof(GUITexture)) as GUITexture;
			
			if(guiTextureToFade == null){
				Debug.Log("NOTE! Missing guitexture, but attempting to start fading it, please add the proper guitexture into the script!");
				return;
			}
		}	
		StartCoroutine(fadeOncePerFrame(start,end,duration));
	}
	
	IEnumerator fadeOncePerFrame(float start, float end, float duration){
		// Converts seconds into a 0..1 progress rate; with 1.75 seconds, t grows by deltaTime/1.75
		// each frame.
		float speed = 1.0f/duration;
		
		float t = 0f;
		while(t < 1.0f){
			guiTextureToFade.color = new Color(guiTextureToFade.color.r, guiTextureToFade.color.g, guiTextureToFade.color.b, Mathf.Lerp(start,end,t) );
	        yield return null;

			// Unity's null check also catches a destroyed texture while the coroutine waits a
			// frame.
			if(guiTextureToFade == null){
				yield break;
			}
			
    	    t += Time.deltaTime * speed;
		}
		
		// The loop exits before writing alpha at t = 1, so disabling the texture completes the
		// fade.
		guiTextureToFade.enabled = false;
	}
}
