using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;

/// <summary>
/// The unit half of a step's setup: builds both sides' units at the map's spawn points and hands
/// them to the parties. A sibling of BattleControllerStepInitialization, with the same self
/// injection.
/// </summary>
public class BattleControllerUnitCreation
{
	#region Variables
	private BattleController self;
	private BattleSceneGUIController guiController;
	private Character[] formerCharacters;
	private Character[] latterCharacters;
	#endregion

	#region Accessors
	private Battle battle { get { return self.battle; } }
	#endregion

	#region Constructor
	public BattleControllerUnitCreation(BattleController self, BattleSceneGUIController guiController, Character[] formerCharacters, Character[] latterCharacters)
	{
		this.self = self;
		this.guiController = guiController;
		this.formerCharacters = formerCharacters;
		this.latterCharacters = latterCharacters;
	}
	#endregion

	#region PublicMethod
	/// <summary>
	/// The units of the previous step are removed first. Each unit is put under its spawn point, so
	/// its local origin is its start slot. isFormerEnemy tells that this player looks at the field
	/// from the latter side, where the former units are the enemies.
	/// </summary>
	public IEnumerator UnitCreateRoutine(bool isFormerEnemy, Transform[] formerSpawns, Transform[] latterSpawns, BattleDataReadable battleDataReadable, BattleDataWritable battleDataWritable)
	{
		if (battle.match.former.unitParty != null)
		{
			foreach (var unit in battle.allUnits)
			{
				if (unit != null) UnityEngine.Object.Destroy(unit.gameObject);
			}
		}

		// A spawner in absolute coordinates (the stage's enemies) stands where its setting says, on the map.
		var mapSetting = battle.setting.stageSetting.mapSettings[battle.currentStepIndex];
		PlaceAbsoluteSpawns(mapSetting.formerSettings, formerSpawns);
		PlaceAbsoluteSpawns(mapSetting.latterSettings, latterSpawns);

		List<UnitController> formerUnits = null;
		List<UnitController> latterUnits = null;
		yield return CreateUnits(formerCharacters, formerSpawns, false).Do(units => formerUnits = units).StartAsCoroutine();
		yield return CreateUnits(latterCharacters, latterSpawns, true).Do(units => latterUnits = units).StartAsCoroutine();

		SetUnitParty(battle.match.former, formerUnits, Battle.Side.Former);
		SetUnitParty(battle.match.latter, latterUnits, Battle.Side.Latter);

		foreach (var unit in battle.allUnits)
		{
			self.BindUnit(unit);
		}
		Debug.Log("BattleController : units created, former=" + battle.match.former.units.Count + " latter=" + battle.match.latter.units.Count + (isFormerEnemy ? " (former side is the enemy)" : ""));
	}
	#endregion

	#region PrivateMethod
	/// <summary>
	/// All units of a side load in parallel; empty slots stay null so that the index is the slot.
	/// </summary>
	private IObservable<List<UnitController>> CreateUnits(Character[] characters, Transform[] spawns, bool isLatter)
	{
		var creations = new List<IObservable<UnitController>>();
		for (int i = 0; i < characters.Length; i++)
		{
			var unit = characters[i] != null ? new Unit(characters[i]) : null;
			var spawn = spawns[i];
			creations.Add(UnitFactory.CreateUnitController(unit, isLatter).Do(uc => {
				if (uc == null) return;
				uc.transform.parent = spawn;
				uc.transform.localPosition = Vector3.zero;
			}));
		}
		return Observable.WhenAll(creations.ToArray()).Select(units => new List<UnitController>(units));
	}

	private static void PlaceAbsoluteSpawns(UnitSpawnerSetting[] settings, Transform[] spawns)
	{
		if (settings == null) return;
		for (int i = 0; i < settings.Length && i < spawns.Length; i++)
		{
			if (settings[i] != null && settings[i].coordinate == UnitSpawnerSetting.Coordinate.absolute)
			{
				spawns[i].localPosition = new Vector3(settings[i].positionX, settings[i].positionY, 0f);
			}
		}
	}

	private void SetUnitParty(Party party, List<UnitController> units, Battle.Side side)
	{
		var setting = battle.setting;
		UnitController helper = side == setting.ownSide ? setting.GetHelper(units) : null;
		bool isFriendHelper = helper != null && setting.IsHelperFriend(side);
		party.SetUnitParty(new UnitParty(units, setting.GetLeaderUnit(units, side), helper, isFriendHelper));
	}
	#endregion
}
