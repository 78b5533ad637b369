using System;
using UnityEngine;

/// <summary>
/// 拠点(城): the map object of one side's base, around its model Castle. Units and skills damage it,
/// leader skills heal it; BattleController hears both through onDamaged and onHeal.
/// </summary>
public class CastleController : MonoBehaviour
{
	[SerializeField]
	private GameObject _gateObject;

	public Castle castle { get; private set; }

	public Action<CastleController, int> onDamaged;
	public Action<CastleController, int> onHeal;

	public GameObject gateObject { get { return _gateObject; } }

	/// <summary>
	/// A castle with a gate shows the gate label and is reached through it.
	/// </summary>
	public bool hasCastleGate { get { return _gateObject != null && _gateObject.activeSelf; } }

	/// <summary>
	/// The side is the map's: the map's former castle belongs to the former side.
	/// </summary>
	public Battle.Side side
	{
		get
		{
			var mapInfo = GetComponentInParent<MapInfo>();
			if (mapInfo != null && mapInfo.latterCastle == this)
			{
				return Battle.Side.Latter;
			}
			return Battle.Side.Former;
		}
	}

	public Battle.Side antiSide { get { return Battle.GetAntiSide(side); } }

	public int hp { get { return castle.hp; } }

	public bool isDestroyed { get { return castle.isDestroyed; } }

	public void Initialize(Castle castle)
	{
		this.castle = castle;
		castle.breakState = Castle.BreakState.normal;
	}

	/// <summary>
	/// 体当たりのダメージ: the attacker's castle attack, scaled by the stage and the combo.
	/// </summary>
	public void DealDamage(int attack, float moved)
	{
		ApplyDamage(SimurateDealDamage(attack, moved));
	}

	/// <summary>
	/// スキルのダメージ: calculated from the attack and the skill rate, or, when calc is false, the
	/// given damage as it is (a share of the castle's HP).
	/// </summary>
	public void DealSkillDamage(int damage, float moved, float skillRate, bool calc)
	{
		ApplyDamage(calc ? SimurateSkilDamage(damage, moved, skillRate) : damage);
	}

	public int SimurateDealDamage(int attack, float moved)
	{
		var parameter = SingletonMonoBehaviour<GameParameter>.Instance;
		return UnitController.CalcDamage_Castle(attack, moved, parameter.AttackAttenuationDistance, parameter.AttackAttenuationLowerLimitRate, false, false);
	}

	public int SimurateSkilDamage(int attack, float moved, float skillRate)
	{
		var parameter = SingletonMonoBehaviour<GameParameter>.Instance;
		return UnitController.CalcDamage_CastleSkill(attack, moved, skillRate, parameter.AttackAttenuationDistance, parameter.AttackAttenuationLowerLimitRate, false, false);
	}

	/// <summary>
	/// Heals a share of the maximum HP (0.2 = 20%).
	/// </summary>
	public void HealCastleByLeaderSkill(float rate, LeaderSkillSetting.SwitchingTiming timing)
	{
		if (isDestroyed) return;
		ApplyHeal(Mathf.CeilToInt(castle.maxHp * rate));
	}

	public void ApplyDamage(int damage)
	{
		if (isDestroyed) return;
		castle.Damage(damage);
		castle.breakState = castle.isDestroyed ? Castle.BreakState.destroy : Castle.BreakState.damage;
		if (onDamaged != null) onDamaged(this, damage);
	}

	public void ApplyHeal(int heal)
	{
		if (heal <= 0) return;
		castle.hp += heal;
		if (onHeal != null) onHeal(this, heal);
	}
}
