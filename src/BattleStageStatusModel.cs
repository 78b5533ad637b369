/*
 * Holds a stage battle status fetched from the server, and a castle's hit-point state.
 * BattleStageStatusModel turns its numeric status_id into a BattleState and fetches one record by
 * id through Net.HTTP.GetAndParse, passing the parsed model or the HTTP error to optional
 * callbacks. Castle keeps a base maximum HP scaled by a table of percentage bonuses keyed by guid.
 * Every read of maxHp works out the scaled value again, and every write to hp clamps against it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZaldeTia;

public class BattleStageStatusModel : BaseModel
{
    public enum BattleState
    {
        Invalid = 0,
        InBattle = 1,
        Cleared,
        Retired,
    }

    public int status_id;

    public BattleStageStatusModel()
    {
    }

    public BattleState GetBattleState()
    {
        // Plain cast with no range check: 1 gives InBattle, 2 Cleared and 3 Retired, while any
        // other integer passes through as an unnamed enum value.
        return (BattleState) status_id;

    }

    private static readonly string ResourcePathForSolo = "/api/user_stage_battles/own/";

    public static void ShowBattleForSolo( int modelId,  Action<BattleStageStatusModel> onSuccess,  Action<HTTP> onError = null )
    {
        // Null callbacks are tolerated, and both wrappers return true whether or not a callback
        // was given.
        Func<BattleStageStatusModel, bool> successCallback = delegate( BattleStageStatusModel model ) {
            if ( onSuccess != null ) {
                onSuccess( model );
            }
            return true;
        };

        Net.HTTP.GetAndParse<BattleStageStatusModel>(
            path: ResourcePathForSolo + "/" + modelId,
            param: null,
            onSuccess: successCallback,
            onError: delegate( HTTP http ) {
                if ( onError != null ) {
                    onError( http );
                }
                return true;
            }
            );
    }
}

[Serializable]
public class Castle
{
	public enum BreakState
	{
        normal,
		damage,
		destroy,
	}

    public Castle(int maxHp)
    {
        // maxHp must be assigned first, because the hp setter clamps to maxHp, which would still
        // be 0 and force hp to 0.
        this.maxHp = maxHp;
        this.hp = maxHp;
    }
    
    // HPの最大値
    // 最大HP加算レートの影響を受ける
    private int _maxHp;
    public int maxHp
    {
        // The result is truncated after scaling: a base of 999 with a 5% bonus gives (int)1048.95
        // = 1048.
        get { return (int)(_maxHp * CalcAddMaxHpRate()); }
        set { _maxHp = value; }
    }

    private int _hp;
    public int hp
    {
        get { return _hp; }
        set { _hp = Mathf.Clamp(value, 0, maxHp); }
    }
    
    public float hpRate
    {
        get { return CalcHpRate(); }
    }

    /// <summary>
	/// 城HPが0以下になったかを返す
	/// </summary>
    public bool isDestroyed { get { return hp <= 0; } }

    public BreakState breakState;

    public int Damage(int damage)
    {
        // Returns the requested amount, not the HP actually lost: with hp at 50, Damage(80) leaves
        // hp at 0 and returns 80.
        hp -= damage;
        return damage;
    }

    public float CalcHpRate()
    {
        return Mathf.Clamp01((float)hp / (float)maxHp);
    }
    
    private Hashtable maxHpRateTable = new Hashtable();

    /// <summary>
    /// HPの最大値とHPを加算する
    /// 加算した分だけHPを回復する
    /// </summary>
    /// <param name="hpRate">加算する割合(1%=1.0)</param>
    public void AddMaxHpRate(float hpRate, string guid)
    {
        // Heals by the rise in the scaled maximum. With base 1000 and a new 20% entry, the maximum
        // goes from 1000 to 1200, so hp gains 200. Re-adding an existing guid replaces its rate,
        // so adding 20 again under the same guid adds nothing.
        int defaultMaxHp = maxHp;

        maxHpRateTable[guid] = hpRate;

        hp += maxHp - defaultMaxHp;
    }

    public void RemoveHpRate(string guid)
    {
        // hp keeps its current value here; only the next write to hp clamps it to the lowered
        // maximum.
        maxHpRateTable.Remove(guid);
    }

    private float CalcAddMaxHpRate()
    {
        float rate = 0f;

        foreach (float value in maxHpRateTable.Values)
        {
            rate += value;
        }

        // Rates are whole percents that are summed: entries of 20 and 30 give 1 + 50 * 0.01 = 1.5,
        // and an empty table gives 1.
        return 1 + rate * 0.01f;
    }
}
