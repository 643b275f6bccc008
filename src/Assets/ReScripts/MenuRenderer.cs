/*
 * Scales menu layouts authored for a 2048 by 1536 screen to the current screen and draws
 * immediate-mode GUI controls at the scaled positions. Each drawing method first picks one of a
 * MultiResolutionRect's three rectangles by aspect ratio, then scales it. Widths scale with screen
 * width and heights with screen height. A single shared instance is created on the first
 * getInstance call.
 */
using UnityEngine;

public class MenuRenderer {

	static MenuRenderer instance;

	public static MenuRenderer getInstance() {
		if (instance == null)
			instance = new MenuRenderer();
		return instance;
	}

	public static float screenResolutionXMultiplier {
		// Example: on a 1024-pixel-wide screen this gives 0.5, so a rectangle at x 400 with width
		// 200 draws at x 200 with width 100.
		get { return Screen.width / 2048f; }
	}

	public static float screenResolutionYMultiplier {
		get { return Screen.height / 1536f; }
	}

	public static Rect newRectScaled(Rect rect) {
		return new Rect(rect.x * screenResolutionXMultiplier, rect.y * screenResolutionYMultiplier,
			rect.width * screenResolutionXMultiplier, rect.height * screenResolutionYMultiplier);
	}

	public static Vector2 newVector2Scaled(float x, float y) {
		return new Vector2(x * screenResolutionXMultiplier, y * screenResolutionYMultiplier);
	}

	static float screenAspect() {
		return (float)Screen.width / Screen.height;
	}

	public static bool screenAspectIsMuchWiderThan3by2() {
		return screenAspect() >= 1.6f;
	}

	public static bool screenAspectIsNear3by2() {
		// An aspect of exactly 1.4 or below, such as 4:3 (about 1.33), fails both tests and uses
		// the default rect. An aspect of exactly 1.6 counts as wide.
		return screenAspect() > 1.4f && screenAspect() < 1.6f;
	}

	public int calculateFontSize(float fontSize) {
		// Fonts scale by height only, and the cast truncates: size 25 on a 768-high screen gives
		// 12.5, which becomes 12.
		return (int)(fontSize * screenResolutionYMultiplier);
	}

	Rect rectForScreen(MultiResolutionRect rects) {
		if (screenAspectIsMuchWiderThan3by2())
			return newRectScaled(rects.rect_16by9_iphone56);
		if (screenAspectIsNear3by2())
			return newRectScaled(rects.rect_3by2_iphone4);
		return newRectScaled(rects.rect);
	}

	public bool GUIButton(MultiResolutionRect rects, string text) {
		return GUI.Button(rectForScreen(rects), text);
	}

	public bool GUIButton(MultiResolutionRect rects, string text, GUIStyle style) {
		return GUI.Button(rectForScreen(rects), text, style);
	}

	public bool GUIToggle(MultiResolutionRect rects, bool value, string text, GUIStyle style) {
		return GUI.Toggle(rectForScreen(rects), value, text, style);
	}

	public void GUILabel(MultiResolutionRect rects, string text, GUIStyle style) {
		GUI.Label(rectForScreen(rects), text, style);
	}

	public void drawTexture(MultiResolutionRect rects, Texture texture) {
		GUI.DrawTexture(rectForScreen(rects), texture);
	}
}
