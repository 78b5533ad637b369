/*
 * Drives an orthographic battle camera over a rectangular field. Initialize sizes the camera from
 * the shapes of the field, screen and viewport, records where the viewport edges sit in world
 * space and picks a focus mode. FocusRoutine eases the camera's position and zoom to a fixed
 * point, and TraceFocusRoutine follows a moving transform's position. Both use
 * CameraPositionAdjust to shift the target so the view edges stay inside the field. The shake
 * routines offset the separate cameraPivot instead of this transform, and zoom is kept as
 * scaleRate, which divides baseSize to give the orthographic size.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
public class BattleCamera : MonoBehaviour {

	[SerializeField]
	private Transform cameraPivot;

	[SerializeField]
	private Animation cameraAnimation;

	public enum FocusType : int
	{
		Whole = 0,
		UnitFocusWidth = 1,
		UnitFocusHeight = 2,
	}

	private Vector3 targetPosition;
	private Transform targetTransform;

	/// <summary>
	/// Corner coordinates captured in Initialize. CameraPositionAdjust adds a candidate position to
	/// them, so they act as edge offsets measured at the zoom in force when Initialize ran.
	/// </summary>
	private float vpTop;
	private float vpBottom;
	private float vpLeft;
	private float vpRight;

	private float lastTime;
	private float targetScaleRate = 1.0f;

	public FocusType focusType {
		get; 
		private set;
	}
	
	public float baseSize {
		get; 
		private set;
	}
	
	public Rect fieldRect {
		get; 
		private set;
	}

	
	public float focusSpeed = 6.0f;
	private float _scaleRate = 1.0f;

	/// <summary>
	/// Larger rates zoom in: with baseSize 5, a rate of 2 gives an orthographic size of 2.5.
	/// </summary>
	private float scaleRate {
		get { return _scaleRate; }
		set { 
			_scaleRate = value;
			size = baseSize / _scaleRate;
		}
	}
	
	public float size {
		get { return this.camera.orthographicSize; }
		private set { 
			this.camera.orthographicSize = value;
		}
	}

	public void Initialize(Rect fieldRect, Rect viewport) {
		// The field is stored first so the pivot is placed at the new field's centre.
		this.fieldRect = fieldRect;
		cameraPivot.position = CalcPivotDefaultPosition();
		
		float screenRate = (float)Screen.width / (float)Screen.height;
		float fieldRate = (float)fieldRect.width / (float)fieldRect.height;
		// The short side divided by the long side, so the value is never above 1.
		float viewportRate = 1;
		
		if (viewport.width > viewport.height) {
			viewportRate = viewport.height / viewport.width;
		} else {
			viewportRate = viewport.width / viewport.height;
		}
		
		// Example: field 0..6 wide and 0..10 tall, a full viewport (rate 1) and a 16:9 screen
		// (1.78) give size 6 / 1.78 ≈ 3.4. The field rate of 0.6 is below the screen rate, so the
		// mode becomes UnitFocusHeight.
		if (fieldRect.width < fieldRect.height) {
			size = (float)((fieldRect.xMax * viewportRate) / screenRate);
			if (fieldRate < screenRate) {
				// focusType is written only when a branch's condition holds; otherwise it keeps
				// its current value, which starts as Whole.
				focusType = FocusType.UnitFocusHeight;
			}
		} else {
			size = (float)(fieldRect.yMax / viewportRate);
			if (fieldRate > screenRate) {
				focusType = FocusType.UnitFocusWidth;
			}
		}
		
		this.fieldRect = fieldRect;
		baseSize = size;
		this.camera.rect = viewport;
		
		// camera.rect and size must already be set, or the corners would reflect the old viewport
		// and zoom.
		vpTop = this.camera.ViewportToWorldPoint(Vector3.one).y;
		vpRight = this.camera.ViewportToWorldPoint(Vector3.one).x;
		vpBottom = this.camera.ViewportToWorldPoint(Vector3.zero).y;
		vpLeft = this.camera.ViewportToWorldPoint(Vector3.zero).x;
	}

	private Vector3 CalcPivotDefaultPosition()
	{
		return new Vector3(fieldRect.center.x, fieldRect.center.y, cameraPivot.position.z);
	}

	/// <summary>
	/// Example: with xMin 0, vpLeft -3 and pos.x 1, the left edge is -2, so pos.x moves by 2 to 3.
	/// If the view is wider than the field, both side corrections apply and partly cancel.
	/// </summary>
	private Vector3 CameraPositionAdjust(Vector3 pos)
	{
		float xadj = 0;
		float yadj = 0;
		float top = pos.y + vpTop;
		float bottom = pos.y + vpBottom;
		float left = pos.x + vpLeft;
		float right = pos.x + vpRight;

		if (left <= fieldRect.xMin) {
			xadj += fieldRect.xMin - left;
		} 
		if (right >= fieldRect.xMax) {
			xadj += fieldRect.xMax - right;
		}

		if (top >= fieldRect.yMax) {
			yadj += fieldRect.yMax - top;
		} 
		if (bottom <= fieldRect.yMin) {
			yadj += fieldRect.yMin - bottom;
		}

		pos.x += xadj;
		pos.y += yadj;

		return pos;
	}

	public IEnumerator FocusRoutine(Vector3 position, float scale, bool adjust = true, bool immediate = false) {
		
		targetPosition = position;
		targetScaleRate = scale;

		// Clamping happens only when the target rate is below the current one.
		if (adjust && scaleRate > targetScaleRate) {
			targetPosition = CameraPositionAdjust(targetPosition);
		}
		// Cancels coroutines running on this component, such as a trace or a shake, before the new
		// move.
		StopAllCoroutines();

		if (immediate == true) {
			Vector3 tmp = targetPosition;
			tmp.z = transform.position.z;
			transform.position = tmp;
			scaleRate = targetScaleRate;
		} else {
			cameraPivot.position = CalcPivotDefaultPosition();
			yield return StartCoroutine(OneShotApplyRoutine());
		}
	}

	/// <summary>
	/// Runs about one real second, independent of Time.timeScale. Each frame it moves a fraction dt
	/// × focusSpeed of the remaining distance (0.016 × 6 ≈ 0.1), then snaps exactly to the target
	/// at the end.
	/// </summary>
	private IEnumerator OneShotApplyRoutine() {
		float cacheTime = 0;
		// Resets the clock so the first delta doesn't include time since an earlier run.
		lastTime = Time.realtimeSinceStartup;

		while(cacheTime < 1.0f) {
			float deltaTime = CalcDeltaTime();
			cacheTime += deltaTime;
			float t = deltaTime * focusSpeed;
			Vector3 pos = Vector3.Lerp(transform.position, targetPosition, t);
			pos.z = transform.position.z;
			transform.position = pos;
			scaleRate = Mathf.Lerp(scaleRate, targetScaleRate, t);
			yield return 0;
		}
		Vector3 last = targetPosition;
		last.z = transform.position.z;
		transform.position = last;
		scaleRate = targetScaleRate;
	}

	private float CalcDeltaTime() {
		float deltaTime = Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;
		return deltaTime;
	}

	public IEnumerator TraceFocusRoutine(Transform target, float scale, System.Predicate<Transform> judgeContinue = null, bool immediate = false) {
		
		targetTransform = target;
		targetScaleRate = scale;

		yield return StartCoroutine(TraceApplyRoutine(judgeContinue));
	}

	/// <summary>
	/// Follows the target's position only, using scaled Time.deltaTime. The predicate is checked
	/// before each step; without one, the loop stops after about one second.
	/// </summary>
	private IEnumerator TraceApplyRoutine(System.Predicate<Transform> judgeContinue) {

		if (targetTransform == null) {
			yield break;
		}

		float cacheTime = 0;

		while (true) {
			float deltaTime = Time.deltaTime;

			if (judgeContinue != null) {
				if (!judgeContinue(targetTransform)) {
					break;
				}
			} else {
				if (cacheTime >= 1.0f) {
					break;
				}
			}
			cacheTime += deltaTime;
			
			targetPosition = targetTransform.position;
			// The raw position is first reshaped by the focus mode, then kept inside the field.
			targetPosition = CameraPositionAdjust(WholePosition(targetPosition));

			float t = deltaTime * focusSpeed;
			Vector3 pos = Vector3.Lerp(transform.position, targetPosition, t);
			pos.z = transform.position.z;
			transform.position = pos;
			yield return 0;
		}
	}

	/// <summary>
	/// Whole mode ignores the input and returns the field centre with z of 0. The other modes zero
	/// one axis and clamp the other between bounds taken from fieldRect.
	/// </summary>
	public Vector3 WholePosition(Vector3 targetPos) {

		switch (focusType) {
		case FocusType.Whole:
			targetPos = fieldRect.center;
			break;

		case FocusType.UnitFocusHeight:
			targetPos.x = 0;
			if (fieldRect.y - fieldRect.x > targetPos.y) {
				targetPos.y = fieldRect.y - fieldRect.x;
			} else if (fieldRect.yMax - fieldRect.xMax < targetPos.y) {
				targetPos.y = fieldRect.yMax - fieldRect.xMax;
			}
			break;
			
		case FocusType.UnitFocusWidth:
			targetPos.y = 0;
			float screenRate = (float)Screen.width / (float)Screen.height;
			if ((fieldRect.x - fieldRect.y) / screenRate > targetPos.x) {
				targetPos.x = (fieldRect.x - fieldRect.y) / screenRate;
			} else if ((fieldRect.xMax - fieldRect.yMax) / screenRate < targetPos.x) {
				targetPos.x = (fieldRect.xMax - fieldRect.yMax) / screenRate;
			}
			break;
		}
		return targetPos;
	}

	public void Shake() {
		ActiveAnimation.Play(cameraAnimation, "Camera@shake", AnimationOrTween.Direction.Forward);
	}

	public void Shake(float minRange, float maxRange, int shakeCount, float oneShakeTime, float delay) {
		StartCoroutine(ShakeRoutine(minRange, maxRange, shakeCount, oneShakeTime, delay));
	}

	/// <summary>
	/// After the delay, the pivot jumps to a random point at a distance between minRange and
	/// maxRange each time elapsed time passes oneShakeTime × count. Elapsed time starts at 0, so
	/// the first jump comes on the second frame. The pivot is restored once shakeCount jumps are
	/// done.
	/// </summary>
	private IEnumerator ShakeRoutine(float minRange, float maxRange, int shakeCount, float oneShakeTime, float delay) {

		yield return new WaitForSeconds(delay);

		cameraPivot.position = CalcPivotDefaultPosition();
		Vector3 defaultPos = cameraPivot.localPosition;
		int count = 0;
		float elapsedTime = 0.0f;

		while (count < shakeCount) {
			if (oneShakeTime * count < elapsedTime) {
				float range = Random.Range(minRange, maxRange);
				float degree = Random.Range(0.0f, 360.0f);
				float radian = Mathf.Deg2Rad * degree;
				float x = range * Mathf.Cos(radian);
				float y = range * Mathf.Sin(radian);
				
				cameraPivot.localPosition = defaultPos + new Vector3(x, y, 0.0f);
				count++;
			}
			elapsedTime += Time.deltaTime;
			yield return null;
		}

		cameraPivot.localPosition = defaultPos;
	}

	public float TargetCameraScaleToWorldScale(float scale, float targetScaleRate) {
		// baseSize × 2 is the view height in world units at rate 1. Example: scale 0.5, baseSize
		// 5, rate 2 gives 0.5 × 10 / 2 = 2.5.
		return scale * (baseSize * 2) / targetScaleRate;
	}
}
