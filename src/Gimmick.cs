/*
 * Serializable state for a map gimmick: its type, trigger, spawn data, hit points, turn countdown
 * and display flags. It counts as destroyed when HP-breakable with hp at or below 0, or
 * turn-breakable with no turns left. Each break flag is set when the matching maximum is positive.
 * maxHp and limitTurn are read through GetChangeValue, so gimmickValues entries add flat amounts
 * to them. LoadGimmickData copies spawner data and overrides hp, turns and side only when the
 * spawner supplies them.
 */
using System;
using UnityEngine;

[Serializable]
public class Gimmick
{
	[SerializeField]
	protected Gimmick.GimmickType _gimmickType;

	[ReadOnlyField]
	private Gimmick.TriggerType _triggerType;

	private int _resourcesGimmickId;

	private MstGimmick _mstGimmick;

	private TreasureBox _treasureBox;

	private int? _zeni;

	private int _index;

	private int _positionIndex;

	[ReadOnlyField]
	[SerializeField]
	private int _hp;

	[ReadOnlyField]
	[SerializeField]
	private int _remainingTurn;

	[ReadOnlyField]
	[SerializeField]
	private bool _isBreakHitPoint;

	[ReadOnlyField]
	[SerializeField]
	private bool _isBreakTurnCount;

	[SerializeField]
	private int _maxHp = 10;

	[SerializeField]
	private int _limitTurn = 10;

	[SerializeField]
	private float _moveDistanceRate = 1f;

	[SerializeField]
	private bool _isHitOnlyOnce;

	[SerializeField]
	private bool _isDestroyOwnerDead;

	[SerializeField]
	private bool _isShowDamage;

	[SerializeField]
	private bool _isShowStatusView;

	public Battle.Side side = Battle.Side.Neutral;

	[ReadOnlyField]
	public GimmickValueChange[] gimmickValues;

	/// <summary>
	/// A zero or negative maximum leaves that break condition off. The hp and turns are then filled
	/// to the maximums, which already include any gimmickValues changes.
	/// </summary>
	public Gimmick(int maxHp, int maxTurn)
	{
		this.maxHp = maxHp;
		this.limitTurn = maxTurn;
		if (maxHp > 0)
		{
			this.isBreakHitPoint = true;
		}
		if (maxTurn > 0)
		{
			this.isBreakTurnCount = true;
		}
		this.FullRecoveryHp();
		this.FullRecoveryRemaingTurn();
	}

	public Gimmick.GimmickType gimmickType
	{
		get
		{
			return this._gimmickType;
		}
		protected set
		{
			this._gimmickType = value;
		}
	}

	public Gimmick.TriggerType triggerType
	{
		get
		{
			return this._triggerType;
		}
		set
		{
			this._triggerType = value;
		}
	}

	public int resourcesGimmickId
	{
		get
		{
			return this._resourcesGimmickId;
		}
		set
		{
			this._resourcesGimmickId = value;
		}
	}

	public MstGimmick mstGimmick
	{
		get
		{
			return this._mstGimmick;
		}
		set
		{
			this._mstGimmick = value;
		}
	}

	public TreasureBox treasureBox
	{
		get
		{
			return this._treasureBox;
		}
		private set
		{
			this._treasureBox = value;
		}
	}

	public int? zeni
	{
		get
		{
			return this._zeni;
		}
		private set
		{
			this._zeni = value;
		}
	}

	public int index
	{
		get
		{
			return this._index;
		}
		set
		{
			this._index = value;
		}
	}

	/// <summary>
	/// Stored plus one, so the field's default of 0 reads as -1. Setting 3 stores 4 and reads back
	/// 3.
	/// </summary>
	public int positionIndex
	{
		get
		{
			int num = this._positionIndex;
			return num - 1;
		}
		set
		{
			this._positionIndex = value + 1;
		}
	}

	public void LoadGimmickData(GimmickSpawnerSetting spawner)
	{
		this.mstGimmick = spawner.mstGimmick;
		this.resourcesGimmickId = spawner.resourcesId;
		this.treasureBox = new TreasureBox(spawner.battleTreasureBox);
		this.zeni = spawner.zeni;
		this.positionIndex = spawner.index;
		if (spawner.remainHP != null)
		{
			// Goes through the hp setter, so a saved value above the current maxHp is clamped
			// down.
			this.hp = spawner.remainHP.Value;
		}
		if (spawner.remainTurn != null)
		{
			this.remainingTurn = spawner.remainTurn.Value;
		}
		if (spawner.side != null)
		{
			this.side = spawner.side.Value;
		}
	}

	public int maxHp
	{
		get
		{
			// The adjusted value is cast to int, which truncates any fraction.
			return (int)this.GetChangeValue(GimmickValueChange.TargetValue.MAX_HP, (float)this._maxHp);
		}
		set
		{
			this._maxHp = value;
		}
	}

	public int limitTurn
	{
		get
		{
			return (int)this.GetChangeValue(GimmickValueChange.TargetValue.LIMITED_TURN, (float)this._limitTurn);
		}
		set
		{
			this._limitTurn = value;
		}
	}

	public int hp
	{
		get
		{
			return this._hp;
		}
		set
		{
			// Only the upper bound is enforced. For example, maxHp 10 and hp 8 followed by Heal(5)
			// gives 10, while damage can push hp below zero.
			this._hp = value;
			if (this._hp > this.maxHp)
			{
				this._hp = this.maxHp;
			}
		}
	}

	public int remainingTurn
	{
		get
		{
			return this._remainingTurn;
		}
		set
		{
			this._remainingTurn = value;
		}
	}

	public bool isBreakHitPoint
	{
		get
		{
			return this._isBreakHitPoint;
		}
		set
		{
			this._isBreakHitPoint = value;
		}
	}

	public bool isBreakTurnCount
	{
		get
		{
			return this._isBreakTurnCount;
		}
		set
		{
			this._isBreakTurnCount = value;
		}
	}

	public float moveDistanceRate
	{
		get
		{
			return this._moveDistanceRate;
		}
	}

	public bool isHitOnlyOnce
	{
		get
		{
			return this._isHitOnlyOnce;
		}
	}

	public bool isDestroyOwnerDead
	{
		get
		{
			return this._isDestroyOwnerDead;
		}
	}

	public bool isShowDamage
	{
		get
		{
			return this._isShowDamage;
		}
	}

	public bool isShowStatusView
	{
		get
		{
			return this._isShowStatusView;
		}
	}

	public bool breakable
	{
		get
		{
			return this.isBreakHitPoint || this.isBreakTurnCount;
		}
	}

	/// <summary>
	/// Returns the requested amount, not the HP actually lost.
	/// </summary>
	public int Damage(int damage)
	{
		this.hp -= damage;
		return damage;
	}

	public int Heal(int heal)
	{
		this.hp += heal;
		return heal;
	}

	public void AdvanceTurnCount()
	{
		this.remainingTurn--;
	}

	public void FullRecoveryHp()
	{
		this.hp = this.maxHp;
	}

	public void FullRecoveryRemaingTurn()
	{
		this.remainingTurn = this.limitTurn;
	}

	/// <summary>
	/// Only turns flags on. It never clears a flag when a maximum has dropped to zero.
	/// </summary>
	public void InitializeBreakbleFlag()
	{
		if (this.maxHp > 0)
		{
			this.isBreakHitPoint = true;
		}
		if (this.limitTurn > 0)
		{
			this.isBreakTurnCount = true;
		}
	}

	public bool isDestroyed
	{
		get
		{
			return (this.isBreakHitPoint && this.hp <= 0) || (this.isBreakTurnCount && this.remainingTurn <= 0);
		}
	}

	public float CalcHpRate()
	{
		return Mathf.Clamp01((float)this.hp / (float)this.maxHp);
	}

	public float CalcTurnRate()
	{
		return Mathf.Clamp01((float)this.remainingTurn / (float)this.limitTurn);
	}

	public Battle.Side antiSide
	{
		get
		{
			return Battle.GetAntiSide(this.side);
		}
	}

	/// <summary>
	/// Rate targets add a percentage of the base and count targets add a flat amount. Example:
	/// DAMAGE_RATE base 100 with an entry of 20 gives 120; MAX_HP base 10 with entries 5 and -2
	/// gives 13. A null array or a base of 0 returns the base unchanged, so changes cannot lift a
	/// zero value.
	/// </summary>
	public float GetChangeValue(GimmickValueChange.TargetValue target, float value)
	{
		if (this.gimmickValues == null || value == 0f)
		{
			return value;
		}
		float num = 0f;
		foreach (GimmickValueChange gimmickValueChange in this.gimmickValues)
		{
			if (gimmickValueChange.target == target)
			{
				switch (target)
				{
				case GimmickValueChange.TargetValue.DAMAGE_RATE:
				case GimmickValueChange.TargetValue.BUFFER_RATE:
					num += value * gimmickValueChange.value * 0.01f;
					break;
				case GimmickValueChange.TargetValue.MAX_HP:
				case GimmickValueChange.TargetValue.LIMITED_TURN:
					num += gimmickValueChange.value;
					break;
				}
			}
		}
		return value + num;
	}

	public enum GimmickType
	{
		Fence,
		Jin,
		Mine,
		Treasure,
		Grass,
		Pillar,
		Nobi,
		RevivalPlace,
		AilmentPlace,
		Wind,
		FireFence,
		All,
		Break,
		None
	}

	public enum TriggerType
	{
		Touch,
		Passing
	}
}
