/// <summary>
/// Physics layers of the battle field objects (units, walls, castles).
/// </summary>
public static class Def
{
	public enum Layer
	{
		Unit0 = 8,				// field walls
		Unit1 = 9,				// former castle
		Unit2 = 10,				// latter castle
		UnitBoth0 = 11,
		UnitBoth1 = 12,
		UnitBoth2 = 13,
		WallCollision = 14,		// a unit passing through walls
		FormerTrigger = 15,
		LatterTrigger = 16,
		FormerWallCollision = 17,
		LatterWallCollision = 18,
	}
}

/// <summary>
/// Layers that skill colliders sort their hits by (SkillHitFilter).
/// </summary>
public static class Parameter
{
	public enum SkillHitLayer
	{
		Unit = 17,
		Ability = 18,
		Castle = 9,
		EnemyCastle = 10,
		BattlePoint = 15,
		ThrownUnit = 16,
		PenetrateUnit = 14,
		DownUnit = 25,
		Special = 19,
		Fortify = 20,
		Cyan = 21,
		StructureField = 22,
		Fountain = 23,
		HealingField = 24,
	}
}
