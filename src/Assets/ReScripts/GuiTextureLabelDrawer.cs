/*
 * Draws an optional texture and a text label on each GUI pass through MenuRenderer. The text style
 * is built once in Start from the font resource and the configured size, colour and alignment.
 * setText replaces the label from the next pass on.
 */
using UnityEngine;

public class GuiTextureLabelDrawer : OnGuiOptimizedBehaviour {
	[System.Serializable]
	public class Settings {
		public MultiResolutionRect rects;
		public Texture texture;
		public MultiResolutionRect textRects;
		public string text;
		public int fontSize = 94;
		public TextAnchor alignment;
		public Color color = new Color(1.0f, 0.796078431372549f, 0.278431372549f);
		public int renderDepth;
	}
	
	public Settings settings;
	
	private MenuRenderer menuRenderer = null;
	
	private GUIStyle textGuiStyle = null;
	
	// Use this for initialization
	void Start () {
		initializeGuiStyle();
	}
	
	void initializeGuiStyle(){
		menuRenderer = MenuRenderer.getInstance();
		
		textGuiStyle = new GUIStyle(GUIStyle.none);
		textGuiStyle.font = Resources.Load("Fonts/Coluna_Rounded") as Font;
		textGuiStyle.fontSize = settings.fontSize;
		textGuiStyle.normal.textColor = settings.color;
		textGuiStyle.alignment = settings.alignment;
	
		renderDepth = settings.renderDepth;
	}
	
	public void setText(string text){
		settings.text = text;
	}
	
	protected override void drawGui () {
		
		if(settings.texture != null){
			menuRenderer.drawTexture(settings.rects, settings.texture);
		}
				
		// The label is drawn after the texture, so the text sits on top of it, and it is drawn
		// even when no texture is set.
		menuRenderer.GUILabel(settings.textRects, settings.text, textGuiStyle);
	}
}
