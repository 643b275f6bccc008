/*
 * Draws an on/off toggle through MenuRenderer, showing offTexture or onTexture according to its
 * state. It plays the configured sound whenever a GUI pass changes that state.
 */
using UnityEngine;

public class GuiToggleDrawer : OnGuiOptimizedBehaviour {
	[System.Serializable]
	public class Settings {
		public MultiResolutionRect rects;
		public Texture2D offTexture;
		public Texture2D onTexture;
		public string optionalText;
		public int renderDepth;
		public bool startOff;
		public SfxHandler.ButtonVariant soundVariant = SfxHandler.ButtonVariant.Fast;
	}
	
	public Settings settings;
	
	private GUIStyle guiStyle;
	
	private MenuRenderer menuRenderer;
	private bool toggle;
	
	// Use this for initialization
	void Start () {
		menuRenderer = MenuRenderer.getInstance();
		guiStyle = new GUIStyle(GUIStyle.none);
		guiStyle.normal.background = settings.offTexture;
		guiStyle.onNormal.background = settings.onTexture;
		
		// When startOff is false, the toggle begins on.
		toggle = settings.startOff == false;
		
		renderDepth = settings.renderDepth;
	}
	
	public bool isOff(){
		return toggle == false;
	}
	
	public void turnOff(){
		// This changes the state without a sound, because drawGui compares only against the state
		// held at the start of its own pass.
		toggle = false;	
	}
	
	protected override void drawGui () {
		bool oldToggle = toggle;
		
		toggle = menuRenderer.GUIToggle(settings.rects, toggle, string.Empty, guiStyle); 		
		if(toggle != oldToggle){
			SfxHandler.getInstance().playSound(settings.soundVariant);
		}
	}
}
