using UnityEngine;

/// <summary>
/// バトルの調整値. Lives in the battle scene; the debug window edits the instance values.
/// </summary>
public class GameParameter : SingletonMonoBehaviour<GameParameter>
{
	const int STATUS_PARAM_MAX = 99999;
	const int LEVEL_MAX = 999;
	const int COST_MAX = 999;

	// 攻撃の距離減衰
	public float AttackAttenuationDistance = 10f;
	public float AttackAttenuationLowerLimitRate = 0.5f;

	// 射出
	public float shootVelocity = 15f;
	// Speed allowed per unit of remaining distance while braking, and the speed kept until the
	// distance is used up.
	public float brakingVelocityPerDistance = 4f;
	public float brakingMinVelocity = 0.5f;

	// ノックバック・ヒットストップ
	public int knockBackMoveTiming = 6;
	public float knockBackMovingDistance = 0.3f;
	public int hitStopTiming = 3;
	public bool hitStopKnockBackVisible = true;

	public bool turnLogRecord = false;

	public Color BlueDefenseAreaColor = new Color(0f, 0.4f, 1f, 0.3f);
	public Color RedDefenseAreaColor = new Color(1f, 0.2f, 0.2f, 0.3f);
	public Color unitFaintColor = Color.gray;

	/// <summary>
	/// Slows a moving unit as its remaining distance runs out, and stops it when none is left.
	/// </summary>
	public Vector2 CalcBrakingVelocity(Vector2 velocity, float remainingDistance)
	{
		if (remainingDistance <= 0f) {
			return Vector2.zero;
		}
		float limit = Mathf.Max(remainingDistance * brakingVelocityPerDistance, brakingMinVelocity);
		if (velocity.magnitude > limit) {
			return velocity.normalized * limit;
		}
		return velocity;
	}

	public static int LimitStatusParam(int value)
	{
		return Mathf.Clamp(value, 0, STATUS_PARAM_MAX);
	}

	public static int LimitLevel(int value)
	{
		return Mathf.Clamp(value, 0, LEVEL_MAX);
	}

	public static int LimitCost(int value)
	{
		return Mathf.Clamp(value, 0, COST_MAX);
	}
}
