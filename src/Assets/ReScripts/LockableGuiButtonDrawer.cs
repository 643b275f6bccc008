/*
 * Draws lockTexture over the button after the base draw while it is locked; being locked does not
 * stop clicks.
 */
using UnityEngine;

public class LockableGuiButtonDrawer : GuiButtonDrawer {
	public Texture2D lockTexture;
	
	private bool locked = false;
	
	public void setLocked(bool _isLocked){
		locked = _isLocked;
	}
	
	public bool isLocked(){
		return locked;
	}
	
	protected override void drawGui (){
		base.drawGui();
		
		if(locked){
			menuRenderer.drawTexture(settings.rects, lockTexture);
		}
	}
}
