/*
 * Shakes a camera by moving its pixel rectangle by a random offset that shrinks linearly to zero
 * over shakeLengthInSeconds, then restores the rectangle. startShaking is static and only records
 * the start time and sets the shared flag, so every instance's LateUpdate acts on it. Two optional
 * modes exist: one halves the screen resolution during a shake, the other moves the camera on only
 * one frame in four. The original pixel rect is static and captured in Start, so the last instance
 * to start sets it.
 */
using UnityEngine;

public class CameraShakerBehaviour : MonoBehaviour
{
	public float shakeLengthInSeconds=2;

    public int shakeAmountInPixels = 10;
    public Camera cameraToShake;
    public bool skipFramesOptimization;
    public bool lowerResolutionOptimization;

    private static float shakeStartTime;
    protected static bool isShaking;



    private static Rect originalPixelRect;
    private int shakeAmount;
	private static float currentShake = 0;
	private Resolution originalResolution;
	private static int frameSkipper;

	protected void Start()
	{
		originalPixelRect = cameraToShake.pixelRect;

        // Scales the pixel amount by MenuRenderer.screenResolutionXMultiplier; for example, 10
        // pixels at a multiplier of 1.5 gives 15.
        shakeAmount = fixResolution(shakeAmountInPixels);

		originalResolution = Screen.currentResolution;
	}

    private int fixResolution(int pixels){
        float fixedPixels = MenuRenderer.screenResolutionXMultiplier*pixels;
        return Mathf.RoundToInt(fixedPixels);
    }

    private Rect getRandomlyDisplacedCameraRect(float lerp)
	{
        // Integer Random.Range excludes the upper bound, so offsets run from -shakeAmount to
        // shakeAmount-1.
        int offsetX = Random.Range(-shakeAmount, shakeAmount);
        int offsetY = Random.Range(-shakeAmount, shakeAmount);

        // Vector2.Lerp clamps lerp to 0..1: 0 keeps the full offset, and 1 or more gives the
        // original position.
        Vector2 position = Vector2.Lerp(new Vector2(originalPixelRect.x + offsetX, originalPixelRect.y + offsetY),
                                        new Vector2(originalPixelRect.x, originalPixelRect.y), lerp);

		return new Rect(position.x, position.y, originalPixelRect.width, originalPixelRect.height);
	}
	
	private void offsetCameraRandomlyToDistanceAttenuatingOverTime(){
		// At 0.5 s into a 2 s shake, lerp is 0.25, so 75% of the random offset remains.
		cameraToShake.pixelRect = getRandomlyDisplacedCameraRect((Time.time-shakeStartTime)/shakeLengthInSeconds);
	}
	
	protected void LateUpdate()
	{
		if (isShaking)
		{
			if(lowerResolutionOptimization){
				Screen.SetResolution(originalResolution.width/2, originalResolution.height/2, true);
			}
            if (skipFramesOptimization)
            {
				// Cycles 1, 2, 3, 0, so the camera moves on one frame in every four.
				frameSkipper++;
				if(frameSkipper>3){
					frameSkipper = 0;
				}
				if(frameSkipper == 1){
					offsetCameraRandomlyToDistanceAttenuatingOverTime();
				}
            }else{
                offsetCameraRandomlyToDistanceAttenuatingOverTime();
            }
            
			// Once the time is up, the shake ends and the resolution and the rectangle are
			// restored.
			if ((Time.time - shakeStartTime) > this.shakeLengthInSeconds)
			{
				isShaking = false;
				if(lowerResolutionOptimization){
					Screen.SetResolution(originalResolution.width, originalResolution.height, true);
				}
				cameraToShake.pixelRect = originalPixelRect;
			}
		}
	}

	public static void startShaking(){
		shakeStartTime = Time.time;
		isShaking = true;
	}
	
	public void stopShaking(){
		isShaking = false;
		if(lowerResolutionOptimization){
			Screen.SetResolution(originalResolution.width, originalResolution.height, true);
		}
		cameraToShake.pixelRect = originalPixelRect;
	}
}
