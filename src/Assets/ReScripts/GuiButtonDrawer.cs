/*
 * Draws a textured or text-only button on each GUI pass through the shared MenuRenderer. It
 * records whether the button is held this pass and latches a pressed flag, which callers poll with
 * wasPressed and clear with resetWasPressed. Start builds the style and copies the render depth,
 * so it has to run before drawing begins. simulateClick sets the latch with no sound and shows the
 * down texture for 0.2 seconds through a coroutine.
 */
using UnityEngine;
using System.Collections;

public class GuiButtonDrawer : OnGuiOptimizedBehaviour {
	[System.Serializable]
	public class Settings {
		public MultiResolutionRect rects;
		public Texture2D texture;
		public Texture2D optionalTextureDown;
		public string optionalText;
		public int renderDepth;
		public SfxHandler.ButtonVariant soundVariant = SfxHandler.ButtonVariant.Fast;
	}
	
	public Settings settings;
	
	protected GUIStyle guiStyle;
	
	protected MenuRenderer menuRenderer;
	private bool down = false;
	/// <summary>
	/// Once set by a real or simulated press, this stays true until resetWasPressed, so the click
	/// sound plays only once per latch.
	/// </summary>
	private bool hasBeenDown = false;
	
	// Use this for initialization
	void Start () {
		menuRenderer = MenuRenderer.getInstance();
		down = false;
		hasBeenDown = false;
		
		guiStyle = new GUIStyle(GUIStyle.none);
		guiStyle.normal.background = settings.texture;
		if(settings.optionalTextureDown != null){
			guiStyle.active.background = settings.optionalTextureDown;
		}
		
		renderDepth = settings.renderDepth;
	}
	
	public bool isDown(){
		return down;	
	}
	
	public void simulateClick(){
		StartCoroutine(makeButtonAppearDownForAWhile());
		hasBeenDown = true;
	}
	
	IEnumerator makeButtonAppearDownForAWhile(){
		guiStyle.normal.background = settings.optionalTextureDown;
		yield return new WaitForSeconds(0.2f);
		if(guiStyle != null && settings.texture != null)
			guiStyle.normal.background = settings.texture;
	}
	
	public bool wasPressed(){
		return hasBeenDown;	
	}
	
	public void resetWasPressed(){
		hasBeenDown = false;
	}
	
	protected override void drawGui () {
		if(settings.texture != null){
			down = menuRenderer.GUIButton(settings.rects, string.Empty, guiStyle);
		}
		else if(settings.texture == null && settings.optionalText != null){
			down = menuRenderer.GUIButton(settings.rects, settings.optionalText);
		}

		if(down){
			if(hasBeenDown == false){
				SfxHandler.getInstance().playSound(settings.soundVariant);
			}		
			hasBeenDown = true;
		}
	}
}
