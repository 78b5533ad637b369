/*
 * Animates dropped coins that burst outward and then fly to the on-screen zeni counter. After one
 * frame, each coin parent picks a gold or silver sprite from the zeni amount and tweens outward in
 * a random direction. When the tween ends, a coroutine folds the child's pose into the parent and
 * drifts the coin down briefly. The coin then eases toward the zeni UI target. movingCoinCount is
 * shared by all coins: each arrival hides its coin and decrements it, and the last arrival
 * destroys the whole object.
 */
using System;
using System.Collections;
using UnityEngine;

public class DropCoins : MonoBehaviour
{
	[SerializeField]
	private GameObject[] coinParents;

	[SerializeField]
	private Sprite goldSprite;

	[SerializeField]
	private Sprite silverSprite;

	private const int GOLD_NUM = 1000;

	private const int SILVER_NUM = 100;

	private const float MOVE_DISTANCE = 1.5f;

	private const float MOVE_TIME = 2f;

	private const float FLOW_TIME = 0.3f;

	private const float FLOW_Y_VELOCITY = -0.15f;

	private const float MOVING_FPS = 30f;

	private const float MOVING_DELAY = 0.05f;

	private const float MOVING_ATTENUATION = 0.91f;

	private const float MOVING_SCALE_FACTOR = 1.2f;

	private const float ARRIVE_SQR_DIST = 0.001f;

	private int movingCoinCount;

	public DropCoins()
	{
	}

	public void Initialize(int zeni)
	{
		base.StartCoroutine(this.InitializeRoutine(zeni));
	}

	private IEnumerator InitializeRoutine(int zeni)
	{
		yield return null;
		this.movingCoinCount = 0;
		for (int i = 0; i < this.coinParents.Length; i++)
		{
			GameObject coinParent = this.coinParents[i];
			Animator animator = coinParent.GetComponentInChildren<Animator>();
			float duration;
			if (animator != null)
			{
				AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);
				// The outward tween lasts as long as the coin's current animation state on layer
				// 0, or 2 seconds without an Animator.
				duration = currentState.length;
			}
			else
			{
				duration = 2f;
			}
			SpriteRenderer render = coinParent.GetComponentInChildren<SpriteRenderer>();
			// Example: zeni 1250 over three coins gives gold (250 left), silver (150 left), then
			// silver (50 left). A fourth coin would keep its prefab sprite.
			if (zeni >= 1000)
			{
				render.sprite = this.goldSprite;
				zeni -= 1000;
			}
			else if (zeni >= 100)
			{
				render.sprite = this.silverSprite;
				zeni -= 100;
			}
			// Each coin's later drift is extended by 0.05 seconds per index, staggering the
			// arrivals.
			this.MovingPosition(coinParent, duration, 0.05f * (float)i);
			this.movingCoinCount++;
		}
		yield break;
	}

	private void MovingPosition(GameObject coinParent, float duration, float movingDelaySeconds)
	{
		// A random angle in degrees is converted to radians, so the tween ends 1.5 units from the
		// origin of the parent's local space.
		float f = UnityEngine.Random.Range(0f, 360f);
		float num = 0.017453292f * f;
		float x = 1.5f * Mathf.Cos(num);
		float y = 1.5f * Mathf.Sin(num);
		TweenPosition tween = TweenPosition.Begin(coinParent, duration, new Vector3(x, y, 0f));
		tween.method = UITweener.Method.Linear;
		tween.ignoreTimeScale = false;
		EventDelegate.Set(tween.onFinished, delegate()
		{
			tween.enabled = false;
			this.MovingFinished(coinParent, movingDelaySeconds);
		});
	}

	private void MovingFinished(GameObject coinParent, float movingDelaySeconds)
	{
		base.StartCoroutine(this.MovingPositionRoutine(coinParent, movingDelaySeconds));
	}

	private IEnumerator MovingPositionRoutine(GameObject coinParent, float movingDelaySeconds)
	{
		DropCoin dropCoin = coinParent.GetComponent<DropCoin>();
		GameObject childObj = dropCoin.GetChild();
		// The Animator is disabled and one frame passes before the child's local pose is read.
		childObj.GetComponent<Animator>().enabled = false;
		yield return null;
		Transform parent = coinParent.transform;
		Transform child = childObj.transform;
		// The child's offset, rotation and scale are folded into the parent before the child goes
		// to Util.Normalize, so the coin keeps its current look while later moves act on the
		// parent.
		Vector3 parentPos = parent.localPosition;
		parentPos += child.localPosition;
		parent.localPosition = parentPos;
		Quaternion parentRot = parent.localRotation;
		parentRot = child.localRotation * parentRot;
		parent.localRotation = parentRot;
		parent.localScale = Vector3.Scale(parent.localScale, child.localScale);
		Util.Normalize(child);
		// Drift lasts 0.3 seconds plus this coin's delay at 0.15 units per second downward; for
		// example, coin 2 drifts for 0.4 seconds.
		float remainSeconds = 0.3f + movingDelaySeconds;
		Vector3 velocity = -0.15f * Vector3.up;
		for (;;)
		{
			float delta = Time.deltaTime;
			Vector3 pos = coinParent.transform.position;
			pos += velocity * delta;
			coinParent.transform.position = pos;
			remainSeconds -= delta;
			if (remainSeconds <= 0f)
			{
				break;
			}
			yield return null;
		}
		GameObject coinEndPosition = SingletonMonoBehaviour<BattleController>.Instance.zeniEndPositionTarget();
		Vector3 startPos = coinParent.transform.position;
		Vector3 endPos = SingletonMonoBehaviour<ViewportConverter>.Instance.GUIToWorldPoint(coinEndPosition.transform.position);
		startPos.z = 0f;
		endPos.z = 0f;
		// One easing step is 1/30 of a second.
		float baseSeconds = 0.033333335f;
		float timeSum = 0f;
		// The loop ends once the coin is within about 0.032 units of the target, since 0.001 is a
		// squared distance.
		while ((endPos - coinParent.transform.position).sqrMagnitude > 0.001f)
		{
			timeSum += Time.deltaTime;
			float div = timeSum / baseSeconds;
			float round = Mathf.Floor(div);
			float fraction = div - round;
			// t is 1 - 0.91^n, blended between whole steps, scaled by 1.2 and clamped. After 10
			// steps, 0.91^10 ≈ 0.389, so t ≈ 0.733. t reaches 1 after about 19 steps, roughly 0.63
			// seconds.
			float keyframe0 = Mathf.Pow(0.91f, round);
			float keyframe1 = Mathf.Pow(0.91f, round + 1f);
			float t = 1f - Mathf.Lerp(keyframe0, keyframe1, fraction);
			t = Mathf.Clamp01(t * 1.2f);
			coinParent.transform.position = new Vector3(Mathf.Lerp(startPos.x, endPos.x, t), Mathf.Lerp(startPos.y, endPos.y, t), Mathf.Lerp(startPos.z, endPos.z, t));
			yield return null;
		}
		coinParent.gameObject.SetActive(false);
		this.movingCoinCount--;
		// movingCoinCount was raised once per coin parent in InitializeRoutine, so the object is
		// destroyed only after every coin arrives.
		if (this.movingCoinCount <= 0)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		yield break;
	}
}
