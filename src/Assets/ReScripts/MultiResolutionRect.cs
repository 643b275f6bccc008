/*
 * Holds three authored menu rectangles, one for each screen aspect class.
 */
using UnityEngine;

[System.Serializable]
public class MultiResolutionRect {
	public Rect rect;
	public Rect rect_16by9_iphone56;
	public Rect rect_3by2_iphone4;
}
