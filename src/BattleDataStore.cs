using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Read side of the battle's resume data (the stage progress that SerializeManager keeps in a
/// file): what a battle restarts from.
/// </summary>
public interface BattleDataReadable
{
	StageProgressData.SharedData GetSharedData();
	int GetCurrentStep();
	bool IsExistCurrentUnitOrder();
	UnitOrderDataForSerialize[] GetCurrentUnitOrder();
	bool IsExistCurrentFormerUnitOrder();
	UnitOrderDataForSerialize[] GetCurrentFormerUnitOrder();
	BattleTreasure GetTresures();
	bool ContainsDestroyData();
	BattleDestroyData GetDestroyData();
	bool ContainsStageLog();
	BattleStageLogForSerialize GetStageLog();
	bool IsExistLeaderSkillDatas();
	LeaderSKillForSerialize[] GetLeaderSkillDatas();
	bool IsExistGimmickSpawnerSettings();
	GimmickSpawnerSetting[] CreateGimmickSpawnerSettings(MapSetting mapSetting);
	bool IsOpenedConversation();
	void AdjustObjectsParamToProgress(Battle battle);
}

/// <summary>
/// Write side of the resume data. The saves write the file at once, so a battle stopped at any
/// time restarts from its last turn.
/// </summary>
public interface BattleDataWritable
{
	void Initialize();
	void SetStageLog(BattleStageLogForSerialize stageLog);
	void SaveTurn(BattleController battleController);
	void SaveNextStep(BattleController battleController);
}

/// <summary>
/// The battle scene's holder of the resume data, over SerializeManager.progressData.
/// </summary>
public class BattleDataStore : SingletonMonoBehaviour<BattleDataStore>, BattleDataReadable, BattleDataWritable
{
	private StageProgressData progress { get { return SerializeManager.progressData.progress; } }

	public BattleDataReadable GetReadable() { return this; }

	public BattleDataWritable GetWritable() { return this; }

	#region BattleDataReadable
	public StageProgressData.SharedData GetSharedData() { return progress.shared; }

	public int GetCurrentStep() { return progress.shared.currentStep; }

	public bool IsExistCurrentUnitOrder() { return IsExist(progress.shared.currentUnitOrder); }

	public UnitOrderDataForSerialize[] GetCurrentUnitOrder() { return progress.shared.currentUnitOrder; }

	public bool IsExistCurrentFormerUnitOrder() { return IsExist(progress.shared.currentFormerUnitOrder); }

	public UnitOrderDataForSerialize[] GetCurrentFormerUnitOrder() { return progress.shared.currentFormerUnitOrder; }

	public BattleTreasure GetTresures()
	{
		var unshared = progress.unshared;
		var treasure = new BattleTreasure();
		treasure.goldNum = unshared.treasureCount_Gold;
		treasure.silverNum = unshared.treasureCount_Middle;
		treasure.woodNum = unshared.treasureCount_Normal;
		treasure.zeniCount = unshared.zeniCount;
		var boxes = StageProgressData.CreateTreasureArray(unshared.treasureBoxData);
		if (boxes != null) treasure.dropList.AddRange(boxes);
		return treasure;
	}

	public bool ContainsDestroyData() { return progress.shared.destroyData != null; }

	public BattleDestroyData GetDestroyData() { return progress.shared.destroyData; }

	public bool ContainsStageLog() { return progress.unshared.stageLog != null; }

	public BattleStageLogForSerialize GetStageLog() { return progress.unshared.stageLog; }

	public bool IsExistLeaderSkillDatas() { return IsExist(progress.shared.leaderSkillDatas); }

	public LeaderSKillForSerialize[] GetLeaderSkillDatas() { return progress.shared.leaderSkillDatas; }

	public bool IsExistGimmickSpawnerSettings() { return progress.shared.gimmickDatas != null; }

	/// <summary>
	/// The step's gimmicks as saved (broken ones left out), in place of the map's own settings.
	/// </summary>
	public GimmickSpawnerSetting[] CreateGimmickSpawnerSettings(MapSetting mapSetting)
	{
		var settings = new List<GimmickSpawnerSetting>();
		foreach (var data in progress.shared.gimmickDatas)
		{
			if (data == null) continue;
			settings.Add(new GimmickSpawnerSetting(data));
		}
		return settings.ToArray();
	}

	public bool IsOpenedConversation() { return progress.shared.openedConversation; }

	/// <summary>
	/// Puts the saved units, castles and gimmicks back as they were. Units without saved data (a new
	/// step's enemies) keep the state they were created with.
	/// </summary>
	public void AdjustObjectsParamToProgress(Battle battle)
	{
		var shared = progress.shared;
		AdjustUnits(battle.match.former, shared.formerUnitStatus);
		AdjustUnits(battle.match.latter, shared.latterUnitStatus);
		if (shared.formerCastleHP >= 0) battle.formerCastle.castle.hp = shared.formerCastleHP;
		if (shared.latterCastleHP >= 0) battle.latterCastle.castle.hp = shared.latterCastleHP;
		foreach (var gimmick in battle.fieldObjects)
		{
			var data = StageProgressData.SharedData.FindGimmickDataByInstanceID(shared.gimmickDatas, gimmick.instanceID);
			if (data != null) gimmick.AdjustStatusToProgressData(data);
		}
	}

	private void AdjustUnits(Party party, UnitDataForSerialize[] datas)
	{
		if (datas == null) return;
		var units = party.rawUnits;
		for (int i = 0; i < units.Count && i < datas.Length; i++)
		{
			if (units[i] != null && datas[i] != null) units[i].AdjustStatusToProgressData(datas[i]);
		}
	}
	#endregion

	#region BattleDataWritable
	/// <summary>
	/// A new battle starts from empty progress; a restarted one keeps what was loaded.
	/// </summary>
	public void Initialize()
	{
		var setting = SingletonMonoBehaviour<BattleController>.Instance.battle.setting;
		if (!setting.restart)
		{
			SerializeManager.progressData.Initialize();
		}
	}

	public void SetStageLog(BattleStageLogForSerialize stageLog)
	{
		progress.unshared.stageLog = stageLog;
	}

	/// <summary>
	/// The state at the end of a turn.
	/// </summary>
	public void SaveTurn(BattleController bc)
	{
		var battle = bc.battle;
		var shared = progress.shared;
		shared.currentStep = battle.currentStepIndex;
		shared.currentTurn = bc.maxTurn - bc.remainTurn;
		shared.currentUnitOrder = battle.turnFocus.CreateSerializeData(battle.match);
		shared.currentFormerUnitOrder = null;
		shared.formerUnitStatus = CreateUnitDatas(battle.match.former, false);
		shared.latterUnitStatus = CreateUnitDatas(battle.match.latter, false);
		shared.formerCastleHP = battle.formerCastle.hp;
		shared.latterCastleHP = battle.latterCastle.hp;
		var gimmicks = new List<GimmickDataForSerialize>();
		foreach (var gimmick in battle.allNonDestroyGimmicks)
		{
			gimmicks.Add(new GimmickDataForSerialize(gimmick));
		}
		shared.gimmickDatas = gimmicks.ToArray();
		SaveCommon(bc);
	}

	/// <summary>
	/// The state the next step starts from: the own units go on with their HP from their start
	/// positions, the new enemies, gimmicks and enemy castle come from the next map.
	/// </summary>
	public void SaveNextStep(BattleController bc)
	{
		var battle = bc.battle;
		var shared = progress.shared;
		shared.currentStep = battle.currentStepIndex + 1;
		shared.currentTurn = 0;
		shared.currentUnitOrder = null;
		shared.currentFormerUnitOrder = null;
		shared.formerUnitStatus = CreateUnitDatas(battle.match.former, true);
		shared.latterUnitStatus = new UnitDataForSerialize[MapSetting.LATTER_MAX_COUNT];
		shared.formerCastleHP = battle.formerCastle.hp;
		shared.latterCastleHP = -1;
		shared.gimmickDatas = null;
		SaveCommon(bc);
	}

	private void SaveCommon(BattleController bc)
	{
		var battle = bc.battle;
		var shared = progress.shared;
		shared.openedConversation = battle.openedConversation;
		shared.destroyData = battle.battleDestoryData;
		var leaderSkills = new List<LeaderSKillForSerialize>();
		foreach (var behaviour in bc.leaderSkillManager.allLeaderSkillBehaviour)
		{
			leaderSkills.Add(new LeaderSKillForSerialize(behaviour));
		}
		shared.leaderSkillDatas = leaderSkills.ToArray();
		shared.isScoreAttackEvent = bc.isScoreAttackEvent;
		shared.stageTotalBattlePoint = bc.stageTotalBattlePoint;
		shared.battlePointList = bc.battlePointList;
		shared.noDead = bc.noDead;
		shared.isAlreadyApply = bc.alreadyApplyCombinationBuff;
		shared.combinationLevel = bc.combinationLevelList;

		var unshared = progress.unshared;
		var treasure = battle.treasure;
		unshared.treasureCount_Gold = treasure.goldNum;
		unshared.treasureCount_Middle = treasure.silverNum;
		unshared.treasureCount_Normal = treasure.woodNum;
		unshared.zeniCount = treasure.zeniCount;
		unshared.treasureBoxData = StageProgressData.CreateTreasureSerializeArray(treasure.dropList.ToArray());
		SingletonMonoBehaviour<BattleLogController>.Instance.ExportSerializeData(this);

		SerializeManager.Serialize();
	}

	private UnitDataForSerialize[] CreateUnitDatas(Party party, bool isAdvanceStep)
	{
		var datas = new UnitDataForSerialize[MapSetting.FORMER_MAX_COUNT];
		var units = party.rawUnits;
		for (int i = 0; i < units.Count && i < datas.Length; i++)
		{
			if (units[i] == null) continue;
			datas[i] = new UnitDataForSerialize();
			datas[i].UpdateData(units[i], isAdvanceStep);
		}
		return datas;
	}
	#endregion

	private static bool IsExist<T>(T[] array)
	{
		return array != null && array.Length > 0;
	}
}
