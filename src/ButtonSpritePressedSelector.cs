/*
 * Swaps a SpriteRenderer between a normal and a pressed sprite. Start caches the renderer and
 * shows the normal sprite, so setIsPressed relies on Start having run.
 */
using UnityEngine;

public class ButtonSpritePressedSelector : MonoBehaviour
{
	public Sprite normal;
	public Sprite pressed;
	
	protected SpriteRenderer spriteRenderer;
	
	// Use this for initialization
	void Start()
	{
		this.spriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();
		this.spriteRenderer.sprite = this.normal;
	}
	
	public void setIsPressed(bool isPressed){
		if(isPressed){
			this.spriteRenderer.sprite = this.pressed;
		}else{
			this.spriteRenderer.sprite = this.normal;
		}
	}
}
