/*
 * Holds one stage's battle record as a list of step logs plus two outcome flags, and converts it
 * to and from the flat ForSerialize classes at the end of the file. CreateDataForSerialize and
 * ImportSerializeData mirror each other, and each step is handed to BattleStepLog's own
 * conversion. The query methods walk every turn of every step and add up per-turn counters. Skill
 * and fence counts look up each gimmick ID in MstGimmick to check whether that gimmick is a fence.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class BattleStageLog
{
	public BattleStageLogForSerialize CreateDataForSerialize()
	{
		var ret = new BattleStageLogForSerialize();
		ret.ownUnitDown = ownUnitDown;
		ret.ownCastleDamaged = ownCastleDamaged;
		
		var stepLogs = new List<BattleStepLogForSerialize>();
		foreach (var stepLog in stepLogList) 
			stepLogs.Add(stepLog.CreateDataForSerialize());
		ret.stepLogs = stepLogs.ToArray();
		return ret;
	}
	
	/// <summary>
	/// Appends to stepLogList instead of replacing it, so importing into a log that already has
	/// steps keeps the old steps ahead of the imported ones.
	/// </summary>
	public void ImportSerializeData(BattleStageLogForSerialize serializeData)
	{
		ownUnitDown = serializeData.ownUnitDown;
		ownCastleDamaged = serializeData.ownCastleDamaged;
		
		foreach (var stepSerialize in  serializeData.stepLogs) 
		{
			var battleStepLog = new BattleStepLog();
			battleStepLog.ImportSerializeData(stepSerialize);
			stepLogList.Add(battleStepLog);
		}
	}
	
	public StageUnitLog GetStageUnitLog(UnitController unit)
	{
		return new StageUnitLog 
		{
			mst_character_id = unit.unit.character.userCharacterModel.mst_character_id,
			special_skill_count = GetSkillLog(unit),
		};
	}
	
	public MultiBattleUnitLog GetMultiBattleUnitLog(UnitController unit)
	{
		var ret = new MultiBattleUnitLog();
		// Max hit and max damage come only from the first step, and an empty stepLogList throws
		// here.
		var stepLog = stepLogList[0].GetStepUnitLog(unit);
		ret.mst_character_id = stepLog.mst_character_id;
		ret.max_hit = stepLog.max_hit;
		ret.max_damage = stepLog.max_damage;
		ret.special_skill_count = GetSkillLog(unit);
		return ret;
	}
	
	/// <summary>
	/// Picks the unit's turns by comparing each turn's userCharacterID with the unit's user
	/// character id. Heal, revive, buff and fence are counted only on turns with skillUse set.
	/// Example: two matching turns, both with skillUse, one of them healing and creating two fence
	/// gimmicks, gives all 2, heal 1 and fence 2.
	/// </summary>
	private SkillLog GetSkillLog(UnitController unit)
	{
		SkillLog ret = new SkillLog();
		foreach (var stepLog in stepLogList) 
		{
			foreach (var turnLog in stepLog.turnLogList)
			{
				if (turnLog.userCharacterID != unit.unit.character.userCharacterModel.id)
					continue;
				
				if (turnLog.skillUse) 
				{
					ret.all ++;
					if (turnLog.healSuccess) 
						ret.heal ++;
					if (turnLog.resurectionSuccess)
						ret.revive ++;
					if (turnLog.buffSuccess) 
						ret.buff ++;
					
					foreach(var id in turnLog.createdGimmicIDList)
					{
						// fence is nullable, and an unset value counts as not a fence.
						var fence = MstGimmick.FindByID(id).fence;
						if (fence.HasValue && fence.Value)
							ret.fence ++;
					}
				}
			}
		}
		
		return ret;
	}
	
	public int GetTapCount()
	{
		var ret = 0;
		foreach (var stepLog in stepLogList) 
		{
			foreach (var turnLog in stepLog.turnLogList)
			{
				// A turn counts once if it used a smash that hit at least one target, however many
				// it hit.
				if (turnLog.smashUse && turnLog.smashHitCount > 0)
					ret ++;
			}
		}
		
		return ret;
	}
	
	public int GetAdvantageHitCount()
	{
		var ret = 0;
		foreach (var stepLog in stepLogList) 
		{
			foreach (var turnLog in stepLog.turnLogList)
			{
				ret += turnLog.advantageHitCount;
			}
		}
		
		return ret;
	}
	
	public int GetInterruptCount()
	{
		var ret = 0;
		foreach (var stepLog in stepLogList) 
		{
			foreach (var turnLog in stepLog.turnLogList)
			{
				ret += turnLog.interruptCount;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Counts destroyed fences across all turns of all steps, whoever destroyed them.
	/// </summary>
	public int GetDestroyFenceCount()
	{
		var ret = 0;
		foreach (var stepLog in stepLogList) 
		{
			foreach (var turnLog in stepLog.turnLogList)
			{
				foreach(var id in turnLog.destroyedGimmicIDList)
				{
					var fence = MstGimmick.FindByID(id).fence;
					if (fence.HasValue && fence.Value)
						ret ++;
				}
			}
		}
		
		return ret;
	}
	
	public bool ownUnitDown;
	public bool ownCastleDamaged;
	public List<BattleStepLog> stepLogList = new List<BattleStepLog>();
}

[System.Serializable]
public class BattleTurnLogForSerialize
{
	public int turnID;
	public int userID;
	public int userCharacterID;
	public BattleTurnLog.ActionKind actionKind;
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
	public int[] createdGimmicIDs;
	public int[] destroyedGimmicIDs;
	public int maxDamage;
	public int interruptCount;
}

[System.Serializable]
public class BattleStepLogForSerialize
{
	public int stepID;
	public int clearedTurn;
	public int[] gameoverTurns;
	public BattleTurnLogForSerialize[] turnLogs;
}

[System.Serializable]
public class BattleStageLogForSerialize
{
	public BattleStepLogForSerialize[] stepLogs;
	public bool ownUnitDown;
	public bool ownCastleDamaged;
}
