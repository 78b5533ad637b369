/*
 * Records per-battle statistics as a stage log made of step logs, each holding the turn logs for
 * that step, and converts the whole tree to and from serializable form. Battle code calls the On*
 * hooks as events happen, and each hook writes into the most recent step or turn entry.
 * OnStepStart must therefore run before any step hook, and OnTurnStart before the turn hooks that
 * use the latest turn. Most turn-level hooks first pass through IsTurnLogRecord, which drops
 * events from states or turns this client is not recording. Stage-wide flags for own units and the
 * own castle are set without that check.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleLogController : SingletonMonoBehaviour<BattleLogController>
{
    /// <summary>
    /// Root of the log tree. It is replaced on every Initialize, so anything recorded before that
    /// call is dropped.
    /// </summary>
    private BattleStageLog stageLog;

    public void Initialize(BattleDataReadable battleDataReadable)
    {
        // A fresh log is created first so a battle with no saved log starts empty; a saved one is
        // then restored into it.
        this.stageLog = new BattleStageLog();
        if (battleDataReadable.ContainsStageLog())
        {
            this.stageLog.ImportSerializeData(battleDataReadable.GetStageLog());
        }
    }

    public void OnStepStart(int stepID)
    {
        // Each step start appends a new entry. Later hooks always write to the last entry in the
        // list, so steps must begin in order.
        BattleStepLog stepLog = new BattleStepLog();
        stepLog.stepID = stepID;
        this.stageLog.stepLogList.Add(stepLog);
	}

    public void OnTurnStart(int turnID, int userID)
    {
        // Skipped turns get no entry, and the turn hooks apply the same check before writing to
        // the latest entry.
        if (!this.IsTurnLogRecord())
        {
            return;
        }
        BattleTurnLog turnLog = new BattleTurnLog();
        turnLog.turnID = turnID;
        turnLog.userID = userID;
        this.GetLatestStepLog().turnLogList.Add(turnLog);
    }

    public void OnStepClear(int clearedTurn)
    {
        // Not gated by IsTurnLogRecord: the cleared turn is stored on the step on every client,
        // overwriting any earlier value.
        this.GetLatestStepLog().clearedTurn = clearedTurn;
    }

	public void OnInterrupt()
	{
		if (!this.IsTurnLogRecord())
		{
			return;
		}
		// Relies on OnTurnStart having added a turn entry to the current step, since
		// GetLatestTurnLog returns null when the step has none.
		this.GetLatestTurnLog().interruptCount++;
	}

    public void OnGameover(int currentTurn)
    {
        // Game-over turns accumulate in order, so a step can list several turns, one per game
        // over.
        this.GetLatestStepLog().gameoverTurnList.Add(currentTurn);
    }

    public void OnShot(UnitController unitController)
    {
        if (!this.IsTurnLogRecord())
        {
            return;
        }
        var log = this.GetLatestTurnLog();
        // The entry is tied to the shooter through the user-character id, which GetStepUnitLog
        // later matches on.
        log.userCharacterID = unitController.unit.character.userCharacterModel.id;
        // With a special skill on standby, tap and touch skills are marked as used only later, by
        // OnSmash and OnTouch respectively. Any other skill counts as used at the moment of the
        // shot.
        if (unitController.isSkillStandby)
        {
            if (unitController.hasTapSpecialSkill)
            {
                log.actionKind = BattleTurnLog.ActionKind.TapSkill;
            }
            else if (unitController.hasTouchSpecialSkill)
            {
                log.actionKind = BattleTurnLog.ActionKind.TouchSkill;
            }
            else
            {
                log.skillUse = true;
                log.actionKind = BattleTurnLog.ActionKind.Skill;
            }
        }
        else
        {
            log.actionKind = BattleTurnLog.ActionKind.NormalShot;
        }

        // Computed from the special skill's hit result whether or not the skill is on standby, so
        // a normal shot is flagged too whenever the unit's special skill heals, revives or buffs.
        var valueTaret = unitController.specialSkill.GetSkillHitResult().valueTarget;
        log.healOrResurectionOrBuff = valueTaret == SkillHitResult.ValueTarget.Revive
            || valueTaret == SkillHitResult.ValueTarget.HpCure
            || IsBuffSkill(unitController.specialSkill.GetSkillHitResult());
    }

    /// <summary>
    /// A skill counts as a buff only when it targets health in Buffer mode with a positive change;
    /// a zero or negative change returns false.
    /// </summary>
    private bool IsBuffSkill(SkillHitResult skillHitResult)
    {
        return skillHitResult.valueTarget == SkillHitResult.ValueTarget.Health 
            && skillHitResult.health.healthMode == UnitHealth.HelthMode.Buffer
            && skillHitResult.health.valueChange > 0;
    }

    public void OnSmash()
    {
        if (!this.IsTurnLogRecord())
        {
            return;
        }
        var log = this.GetLatestTurnLog();
        // Only two action kinds react: a normal shot becomes a smash, and a tap skill becomes a
        // used skill. Skill and TouchSkill entries are left as they are.
        switch (log.actionKind)
        {
            case BattleTurnLog.ActionKind.NormalShot:
                log.smashUse = true;
                break;
            case BattleTurnLog.ActionKind.TapSkill:
                log.skillUse = true;
                break;
        }
    }

    public void OnTouch()
    {
        if (!this.IsTurnLogRecord())
        {
            return;
        }
        var log = this.GetLatestTurnLog();
        switch (log.actionKind)
        {
            // Only touch-skill shots are marked as used by a touch; every other action kind
            // ignores it.
            case BattleTurnLog.ActionKind.TouchSkill:
                log.skillUse = true;
                break;
        }
    }

    public void OnUnitDamage(UnitController damagedUnit, int baseDamage, bool advantage, bool skillDamage, bool smashDamage)
    {
        if (!this.IsTurnLogRecord())
        {
            return;
        }

        // Damage is adjusted for the target's ailments before it is logged, so maxDamage and the
        // knockdown test use the adjusted value, not baseDamage.
        var damage = damagedUnit.ApplyAilmentEffectToDamage(baseDamage, true, false, false);
        var log = this.GetLatestTurnLog();
        if (log.maxDamage < damage)
        {
            log.maxDamage = damage;
        }
        log.hitCount++;

        // A hit counts as a knockdown when the unit's current hp does not exceed the adjusted
        // damage: hp 80 with damage 80 counts, hp 81 does not. Smash and skill knockdowns are
        // counted on top of the total.
        if (damagedUnit.unit.hp <= damage)
        {
            log.enemyDownCount++;
            if (smashDamage)
            {
                log.smashEnemyDownCount++;
            }
            if (skillDamage)
            {
                log.skillEnemyDownCount++;
            }
        }
        // Advantage hits are counted only for plain hits that are neither skill nor smash. A hit
        // flagged both skill and smash adds to neither per-kind hit counter below.
        if (!skillDamage && !smashDamage && advantage)
        {
            log.advantageHitCount++;
        }
        if (!skillDamage && smashDamage)
        {
            log.smashHitCount++;
        }
    }

    public void OnUnitDown(UnitController unitController)
    {
        // Own-unit downs are recorded stage-wide on every client, without the turn-log check.
        if (unitController.side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide)
        {
            this.stageLog.ownUnitDown = true;
        }
    }

    public void OnCastleDamage(CastleController castle)
    {
        // Damage to the own castle sets a stage-wide flag. Damage to the other castle counts as a
        // hit in the current turn and is gated like the other turn hooks.
        if (castle.side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide)
        {
            this.stageLog.ownCastleDamaged = true;
        }
        else
        {
            if (!IsTurnLogRecord())
            {
                return;
            }
            var log = this.GetLatestTurnLog();
            log.hitCount++;
        }
    }

    public void OnHealSuccess()
    {
        if (!this.IsTurnLogRecord())
        {
            return;
        }
        this.GetLatestTurnLog().healSuccess = true;
    }

    public void OnResurrectSuccess()
    {
        if (!this.IsTurnLogRecord())
        {
            return;
        }
        this.GetLatestTurnLog().resurectionSuccess = true;
	}

	public void OnApplyUnitHealth(UnitHealth health)
	{
		if (!this.IsTurnLogRecord())
		{
			return;
		}

		var log = GetLatestTurnLog();
		// This hook tolerates a step with no turn entry yet and returns without recording.
		if (log == null)
		{
			return;
		}

		// Same buff test as IsBuffSkill, applied to the health actually applied. buffSuccess
		// therefore reflects an applied buff, while healOrResurectionOrBuff reflects the skill's
		// hit result.
		if (health.healthMode == UnitHealth.HelthMode.Buffer
			&& health.valueChange > 0)
		{
			log.buffSuccess = true;
		}
	}

    public void OnCreateGimmick(int mstGimmickID)
    {
        if (!this.IsTurnLogRecord())
        {
            return;
        }
        // Gimmick ids are appended with duplicates kept, so a gimmick created twice appears twice.
        this.GetLatestTurnLog().createdGimmicIDList.Add(mstGimmickID);
    }

    public void OnDestroyGimmick(int mstGimmickID)
    {
        if (!this.IsTurnLogRecord())
        {
            return;
        }
        this.GetLatestTurnLog().destroyedGimmicIDList.Add(mstGimmickID);
    }

    private BattleStepLog GetLatestStepLog()
    {
        // Indexes Count - 1, so with no step logged this throws ArgumentOutOfRangeException;
        // OnStepStart must come before every hook that reaches this method.
        return this.stageLog.stepLogList[this.stageLog.stepLogList.Count - 1];
    }

    private BattleTurnLog GetLatestTurnLog()
    {
        // Returns null when the latest step has no turns yet.
        if(this.GetLatestStepLog().turnLogList.Count > 0)
        {
            return this.GetLatestStepLog().turnLogList[this.GetLatestStepLog().turnLogList.Count - 1];
        }
        return null;
    }

	public BattleStageLog GetStageLog()
	{
		// Returns the live instance, so changes made by the caller affect what is exported later.
		return stageLog;
	}

    public void ExportSerializeData(BattleDataWritable battleDataWritable)
    {
        // Serializes the whole tree, steps and their turns, through the CreateDataForSerialize
        // chain.
        battleDataWritable.SetStageLog(this.stageLog.CreateDataForSerialize());
    }
    
    /// <summary>
    /// ターンログの記録対象となっているか
    /// 途中参加ユーザー集計漏れが発生しないように取り逃してはいけない
    /// </summary>
    private bool IsTurnLogRecord()
    {
        // All five conditions must hold: the battle is not starting a step, not suspended and not
        // waiting for another player; this client is responsible for the turn; and the current
        // player is not a computer. Computer turns are therefore never logged, even when this
        // client drives them.
        return SingletonMonoBehaviour<BattleController>.Instance.state != Battle.State.StartStep
        && SingletonMonoBehaviour<BattleController>.Instance.state != Battle.State.Suspend
        && SingletonMonoBehaviour<BattleController>.Instance.state != Battle.State.WaitOtherPlayer
        && SingletonMonoBehaviour<BattleController>.Instance.liveBattleReporter.IsResponsibleForThisTurn()
        && !SingletonMonoBehaviour<BattleController>.Instance.battle.currentPlayer.isComputer;
    }
}

/// <summary>
/// Per-turn record of one user's action. The controller fills it from events, and the serialize
/// pair copies it field by field.
/// </summary>
public class BattleTurnLog
{
    /// <summary>
    /// Chosen by OnShot; it decides whether OnSmash or OnTouch later marks the skill or smash as
    /// used.
    /// </summary>
    public enum ActionKind
    {
        NormalShot = 0,
        Skill,
        TapSkill,
        TouchSkill,
    }
    public int turnID;
    public int userID;
    public int userCharacterID;
    public ActionKind actionKind;
    /// <summary>
    /// Set by OnShot from the skill's hit result; the three success flags below are set by later
    /// events.
    /// </summary>
    public bool healOrResurectionOrBuff;
    public bool healSuccess;
    public bool resurectionSuccess;
    public bool buffSuccess;
    public bool smashUse;
    public bool skillUse;
    public int hitCount;
    public int advantageHitCount;
    public int smashHitCount;
    public int enemyDownCount;
    public int smashEnemyDownCount;
    public int skillEnemyDownCount;
    /// <summary>
    /// Largest single ailment-adjusted damage in the turn. It starts at 0, so only positive damage
    /// raises it.
    /// </summary>
    public int maxDamage;
    public int interruptCount;
    public List<int> createdGimmicIDList = new List<int>();
    public List<int> destroyedGimmicIDList = new List<int>();

    /// <summary>
    /// The lists become arrays, so the returned data does not share list instances with this log.
    /// </summary>
    public BattleTurnLogForSerialize CreateDataForSerialize()
    {
        var serializeData = new BattleTurnLogForSerialize();
        serializeData.turnID = this.turnID;
        serializeData.userID = this.userID;
        serializeData.userCharacterID = this.userCharacterID;
        serializeData.actionKind = this.actionKind;
        serializeData.healOrResurectionOrBuff = this.healOrResurectionOrBuff;
        serializeData.resurectionSuccess = this.resurectionSuccess;
        serializeData.healSuccess = this.healSuccess;
        serializeData.buffSuccess = this.buffSuccess;
        serializeData.smashUse = this.smashUse;
        serializeData.skillUse = this.skillUse;
        serializeData.hitCount = this.hitCount;
        serializeData.advantageHitCount = this.advantageHitCount;
        serializeData.smashHitCount = this.smashHitCount;
        serializeData.enemyDownCount = this.enemyDownCount;
        serializeData.smashEnemyDownCount = this.smashEnemyDownCount;
        serializeData.skillEnemyDownCount = this.skillEnemyDownCount;
        serializeData.createdGimmicIDs = this.createdGimmicIDList.ToArray();
        serializeData.destroyedGimmicIDs = this.destroyedGimmicIDList.ToArray();
        serializeData.maxDamage = this.maxDamage;
		serializeData.interruptCount = this.interruptCount;
        return serializeData;
    }

    /// <summary>
    /// The lists are rebuilt as new copies of the arrays rather than kept as references to them.
    /// </summary>
    public void ImportSerializeData(BattleTurnLogForSerialize serializeData)
    {
        this.turnID = serializeData.turnID;
        this.userID = serializeData.userID;
        this.userCharacterID = serializeData.userCharacterID;
        this.actionKind = serializeData.actionKind;
        this.healOrResurectionOrBuff = serializeData.healOrResurectionOrBuff;
        this.resurectionSuccess = serializeData.resurectionSuccess;
        this.healSuccess = serializeData.healSuccess;
        this.buffSuccess = serializeData.buffSuccess;
        this.smashUse = serializeData.smashUse;
        this.skillUse = serializeData.skillUse;
        this.hitCount = serializeData.hitCount;
        this.advantageHitCount = serializeData.advantageHitCount;
        this.smashHitCount = serializeData.smashHitCount;
        this.enemyDownCount = serializeData.enemyDownCount;
        this.smashEnemyDownCount = serializeData.smashEnemyDownCount;
        this.skillEnemyDownCount = serializeData.skillEnemyDownCount;
        this.createdGimmicIDList = new List<int>(serializeData.createdGimmicIDs);
        this.destroyedGimmicIDList = new List<int>(serializeData.destroyedGimmicIDs);
        this.maxDamage = serializeData.maxDamage;
		this.interruptCount = serializeData.interruptCount;
	}
}

/// <summary>
/// One stage step: its id, the turn it was cleared on, any game-over turns, and its recorded turns
/// in order.
/// </summary>
public class BattleStepLog
{
    public int stepID;
    public int clearedTurn;
    public List<int> gameoverTurnList = new List<int>();
    public List<BattleTurnLog> turnLogList = new List<BattleTurnLog>();

    public BattleStepLogForSerialize CreateDataForSerialize()
    {
        var serializeData = new BattleStepLogForSerialize();
        serializeData.stepID = this.stepID;
        serializeData.clearedTurn = this.clearedTurn;
        serializeData.gameoverTurns = this.gameoverTurnList.ToArray();
        List<BattleTurnLogForSerialize> serializeTurnLogList = new List<BattleTurnLogForSerialize>();
        foreach (var turnLog in this.turnLogList)
        {
            serializeTurnLogList.Add(turnLog.CreateDataForSerialize());
        }
        serializeData.turnLogs = serializeTurnLogList.ToArray();
        return serializeData;
    }

    public void  ImportSerializeData(BattleStepLogForSerialize serializeData)
    {
        this.stepID = serializeData.stepID;
        this.clearedTurn = serializeData.clearedTurn;
        this.gameoverTurnList = new List<int>(serializeData.gameoverTurns);
        // Turn logs are appended to the current list rather than replacing it, so importing into a
        // new step log yields exactly the stored turns.
        foreach (var serializeTurnLog in serializeData.turnLogs)
        {
            BattleTurnLog turnLog = new BattleTurnLog();
            turnLog.ImportSerializeData(serializeTurnLog);
            this.turnLogList.Add(turnLog);
        }
    }

    /// <summary>
    /// Builds per-character stats for the step by scanning every turn whose shooter matches the
    /// unit's user-character id and keeping the best single-turn values. For example, turns with
    /// hitCount 3, 7 and 5 give max_hit 7, not their sum.
    /// </summary>
    public StepUnitLog GetStepUnitLog(UnitController unit)
    {
        StepUnitLog stepUnitLog = new StepUnitLog();
        stepUnitLog.mst_character_id = unit.unit.character.userCharacterModel.mst_character_id;
        foreach (BattleTurnLog turnLog in this.turnLogList)
        {
            if (turnLog.userCharacterID != unit.unit.character.userCharacterModel.id)
            {
                continue;
            }
            // Maxima are compared against StepUnitLog's starting values, so turns at or below
            // those values leave the result unchanged.
            if (stepUnitLog.max_damage < turnLog.maxDamage)
            {
                stepUnitLog.max_damage = turnLog.maxDamage;
            }
            if (stepUnitLog.max_hit < turnLog.hitCount)
            {
                stepUnitLog.max_hit = turnLog.hitCount;
            }
        }
        return stepUnitLog;
    }
}
