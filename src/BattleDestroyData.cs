using System;
using UnityEngine;

/// <summary>
/// 撃破記録: per step, which enemy positions and which gimmicks were destroyed. Kept in the resume
/// data so that a resumed step does not hand out the same rewards again, and reported to the
/// server as each step's positions and gimmicks.
/// </summary>
[Serializable]
public class BattleDestroyData
{
	public bool[][] destroyedEnemies;
	public bool[][] destroyedGimmicks;

	public BattleDestroyData()
	{
	}

	/// <summary>
	/// Sizes the record to the stage's steps; a record restored for the same stage is kept as it is.
	/// </summary>
	public void Initilize(MapSetting[] mapSettings)
	{
		if (destroyedEnemies != null && destroyedEnemies.Length == mapSettings.Length) return;

		destroyedEnemies = new bool[mapSettings.Length][];
		destroyedGimmicks = new bool[mapSettings.Length][];
		for (int i = 0; i < mapSettings.Length; i++)
		{
			destroyedEnemies[i] = new bool[MapSetting.LATTER_MAX_COUNT];
			int gimmickCount = mapSettings[i].gimmickSettings != null ? mapSettings[i].gimmickSettings.Length : 0;
			destroyedGimmicks[i] = new bool[gimmickCount];
		}
	}

	public void SetDestroyEnemyIndex(int index)
	{
		Set(destroyedEnemies, index);
	}

	public void SetDestroyGimmickIndex(int index)
	{
		Set(destroyedGimmicks, index);
	}

	public bool IsDestroyedEnemy(int step, int index)
	{
		return index >= 0 && index < destroyedEnemies[step].Length && destroyedEnemies[step][index];
	}

	/// <summary>
	/// Marks the index in the current step; an index outside the step (-1 for a unit or gimmick that
	/// no position spawned) is ignored.
	/// </summary>
	private void Set(bool[][] table, int index)
	{
		int step = SingletonMonoBehaviour<BattleController>.Instance.battle.currentStepIndex;
		if (index < 0 || index >= table[step].Length) return;
		table[step][index] = true;
	}
}
