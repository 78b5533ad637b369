/// <summary>
/// AIの戦術プラン. Shares its values with the first seventeen columns of
/// MstTacticsCharacter.Culumn, so a plan can index the character table directly.
/// </summary>
public enum TacticsPlan
{
	AttackToUnitByDamage = MstTacticsCharacter.Culumn.AttackToUnitByDamage,
	AttackToUnitByHP = MstTacticsCharacter.Culumn.AttackToUnitByHP,
	AttackToUnitByDefence = MstTacticsCharacter.Culumn.AttackToUnitByDefence,
	AttackToUnitByNearAce = MstTacticsCharacter.Culumn.AttackToUnitByNearAce,
	AttackToHealUnit = MstTacticsCharacter.Culumn.AttackToHealUnit,
	AttackToSupportUnit = MstTacticsCharacter.Culumn.AttackToSupportUnit,
	AttackToAttackerUnit = MstTacticsCharacter.Culumn.AttackToAttackerUnit,
	AttackToCastle = MstTacticsCharacter.Culumn.AttackToCastle,
	DefenseToCastle = MstTacticsCharacter.Culumn.DefenseToCastle,
	ActiveDefenseToCastle = MstTacticsCharacter.Culumn.ActiveDefenceToCastle,
	HealUnit = MstTacticsCharacter.Culumn.HealUnit,
	HealAceUnit = MstTacticsCharacter.Culumn.HealAceUnit,
	ReviveUnit = MstTacticsCharacter.Culumn.ReviveUnit,
	ReviveAceUnit = MstTacticsCharacter.Culumn.ReviveAceUnit,
	BuffUnit = MstTacticsCharacter.Culumn.BuffUnit,
	BuffAceUnit = MstTacticsCharacter.Culumn.BuffAceUnit,
	DebuffUnit = MstTacticsCharacter.Culumn.DebuffUnit,
}

/// <summary>
/// 戦術状態: one per StateRange field of MstTacticsState, in the column order of its sheet.
/// </summary>
public enum TacticsState
{
	Normal,
	AntiCastle_NearDeath,
	AntiUnits_FewRemaining,
	AntiUnits_IncludeNearDeath,
}

/// <summary>
/// The subject column of MstTacticsState; TacticsStateAnalyzer scores each one.
/// </summary>
public enum TacticsStateSubject
{
	RemainTurnPercent,
	RemainCastleHpPercent_Own,
	RemainCastleHpPercent_Anti,
	RemainUnitsTotalHpPercent_Own,
	RemainUnitsTotalHpPercent_Anti,
	RemainNearDeathUnitsNum_Own,
	RemainNearDeathUnitsNum_Anti,
	GimmickNum,
	HavingGimmickSkillUnitNum_Own,
	HavingGimmickSkillUnitNum_Anti,
	WinCondition_KillCastle,
	WinCondition_KillAllUnit,
}

/// <summary>
/// The two rooms of a versus battle: room1 and room2 of the server's battle models.
/// </summary>
public enum MultiBattleRoom
{
	Room1,
	Room2,
}

/// <summary>
/// result_type_id of a versus battle report.
/// </summary>
public enum BattleResultEnum
{
	Invalid = 0,
	OwnWin = 1,
	OwnLose = 2,
}

public enum BattleEventEnum
{
	PlayerDisconnected,
	TurnChanged,
}

/// <summary>
/// reason_type_id of a versus battle report: why the battle ended.
/// </summary>
public enum ReasonTypeId
{
	KillCastle = 1,
	KillUnitAll = 2,
	TurnOver = 3,
	Retire = 4,
	Disconnected = 5,
}

