/*
 * Shakes a transform by jittering its local position and rotation around the pose captured when
 * shaking began. The transform is cameraToShake's, or this object's own when none is set. All
 * shake state is static, so startShaking and stopShaking can be called from anywhere. The last
 * instance to run Start decides which transform shakes and which intensity and decay are used.
 * Each shake step lowers the intensity by the decay; once it reaches zero or below, the original
 * pose is restored.
 */
using UnityEngine;

public class CameraShakeToCameraTransform : MonoBehaviour {
	public Camera cameraToShake;

	public float shakeDecay = 0.002f;
	public float shakeIntensity = 0.03f;

	private static Vector3 originPosition;
	private static Quaternion originRotation;
	private static float originalShakeDecay;
	private static float originalShakeIntensity;
	
	public static float currentShakeDecay;
	public static float currentShakeIntensity;
	
	private static bool isShaking;
	
	
	private static Transform _transform;
	
	void Start () {
		if(cameraToShake == null){
			_transform = transform;
		}else{
			_transform = cameraToShake.transform;
		}
		
		originalShakeDecay = shakeDecay;
		originalShakeIntensity = shakeIntensity;
	}
	
	void LateUpdate () {
		// Runs two steps on each even frame and none on odd frames, averaging one per frame. With
		// the defaults of 0.03 intensity and 0.002 decay, a shake lasts about 15 steps.
		if(Time.frameCount%2==0){
			this.doUpdate();
			this.doUpdate();
		}
	}

	private void doUpdate(){
		
		if (!isShaking) 
			return;
		
		if (currentShakeIntensity> 0){
			_transform.localPosition = originPosition+Random.insideUnitSphere*currentShakeIntensity;
			// Each quaternion component is moved by at most ±0.2 times the intensity, and the
			// result is assigned without normalizing.
			_transform.localRotation = new Quaternion(originRotation.x+ Random.Range(-currentShakeIntensity,currentShakeIntensity)*0.2f,
			                                    originRotation.y+ Random.Range(-currentShakeIntensity,currentShakeIntensity)*0.2f,
			                                    originRotation.z+ Random.Range(-currentShakeIntensity,currentShakeIntensity)*0.2f,
			                                    originRotation.w+ Random.Range(-currentShakeIntensity,currentShakeIntensity)*0.2f);
			
			currentShakeIntensity-= currentShakeDecay;
			
		}else{
			isShaking = false;
			_transform.localPosition = originPosition;
			_transform.localRotation = originRotation;
		}
	}
	
	private static void shake (){
		
		// The pose is captured only when not already shaking, so a retrigger keeps the rest pose
		// rather than a displaced one.
		if(!isShaking){
			originPosition = _transform.localPosition;
			originRotation = _transform.localRotation;
		}
		
		//if shaking is triggered again, while it is shaking, then
		//the decay should settle again 
		isShaking = true;
		currentShakeIntensity = originalShakeIntensity;
		currentShakeDecay = originalShakeDecay;
	}
	
	
	public static void startShaking(){
		shake();
	}
	
	public static void stopShaking(){
		// The next step sees intensity 0 and restores the original pose.
		currentShakeIntensity = 0;
	}
}
