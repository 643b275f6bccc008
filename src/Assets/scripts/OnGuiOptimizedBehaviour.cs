/*
 * Registers with OnGuiOptimizer on Awake and draws through overridable drawGui only while its game
 * object is active.
 */
using UnityEngine;

public class OnGuiOptimizedBehaviour : MonoBehaviour, OnGuiOptimizer.Listener {

	protected int renderDepth = 0;

	void Awake()
	{
		OnGuiOptimizer.addListener(this);
	}
	
	protected virtual void drawGui()
	{
		Debug.Log("drawGui not implemented!!");
	}
	
	public void onOnGUI()
	{
		if (gameObject.activeSelf)
			drawGui();
		
	}

	public int getRenderDepth(){
		return renderDepth;
	}
}
