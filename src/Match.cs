/*
 * Pairs the former and latter Party of one battle and answers questions that span both sides.
 * These cover which users are real, who controls the focused unit, which party is own or opposing,
 * and how a unit maps to a side and raw slot index. Several members read the BattleController
 * singleton's battle, so they work only while that battle exists.
 */
using UnityEngine;
using rallaren;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class Match
{
	public Match(Party former, Party latter)
	{
		this.former = former;
		this.latter = latter;
	}
	
	public Party former { get; private set; }
	public Party latter { get; private set; }
	
	public IEnumerable<BattleUser> GetRealUsers()
	{
		return former.GetRealUsers().Concat(latter.GetRealUsers());
	}
	
	
	public IEnumerable<BattleUser> GetRealUsers(Battle.Side side)
	{
		switch (side)
		{
			case Battle.Side.Former:
				return former.GetRealUsers();
			case Battle.Side.Latter:
			// Any side other than Former falls through to the latter party.
			default:
				return latter.GetRealUsers();
		}
	}
	
	public BattleUser currentPlayer
	{
		get
		{
			// Searches only the party of the side currently acting, and gives null if no user
			// there holds the focused unit.
			var currentUnit = SingletonMonoBehaviour<BattleController>.Instance.battle.turnFocus.focusedUnit;
			
			if (SingletonMonoBehaviour<BattleController>.Instance.battle.isFormerSide)
				return former.users.Find(bu=>bu.HasUnit(currentUnit));
			else
				return latter.users.Find(bu=>bu.HasUnit(currentUnit));
		}
	}
	
	/// <summary>
	/// Uses the current player if they are real; otherwise it takes the first game master across
	/// both parties, or null.
	/// </summary>
	public BattleUser GetResponsibleUser()
	{
		var user = currentPlayer;
		if (user != null && user.isRealPlayer)
			return user;
		
		return former.users.Concat(latter.users).Find(bu=>bu.IsGameMaster());
	}
	
	public Party GetPartyAtSide(Battle.Side side)
	{
		switch (side)
		{
			case Battle.Side.Former: return former;
			case Battle.Side.Latter: return latter;
			// Unlike the user lookups, an unknown side throws here.
			default: throw new UnityException();
		}
	}

	public Party GetPartyAtOppositeSideOf(Battle.Side side)
	{
		switch (side)
		{
			case Battle.Side.Former: return latter;
			case Battle.Side.Latter: return former;
			default: throw new UnityException();
		}
	}

	public Party GetOwnParty()
	{
		return GetPartyAtSide(SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide);
	}
	
	public Party GetAntiParty()
	{
		return GetPartyAtSide(SingletonMonoBehaviour<BattleController>.Instance.battle.setting.antiSide);
	}
	
	public List<UnitController> allUnits { get { return former.units.Concat(latter.units).ToList(); } }
	
	/// <summary>
	/// The index counts null slots in rawUnits, so GetRawUnit can turn it back into the unit. A
	/// null unit or unknown side gives NullSideAndUnitIndex.Default.
	/// </summary>
	public SideAndUnitIndex GetSideAndUnitRawIndex(UnitController unitController)
	{
		if (unitController == null)
			return NullSideAndUnitIndex.Default;
		
		switch (unitController.side)
		{
		case Battle.Side.Former: 
			return new SideAndUnitIndex (Battle.Side.Former, former.GetUnitIndex(unitController));
		case Battle.Side.Latter:
			return new SideAndUnitIndex (Battle.Side.Latter, latter.GetUnitIndex(unitController));
		default:
			return NullSideAndUnitIndex.Default;
		}
	}
	
	public int GetUnitRawIndex(UnitController unitController)
	{
		return GetSideAndUnitRawIndex(unitController).index;
	}
	
	public UnitController GetRawUnit(SideAndUnitIndex unitIndex)
	{
		switch (unitIndex.side)
		{
		case Battle.Side.Former: 
			return former.unitParty.rawUnits[unitIndex.index];
		case Battle.Side.Latter:
			return latter.unitParty.rawUnits[unitIndex.index];
		default:
			return null;
		}
	}
	
	public BattleUser GetLocalPlayer()
	{
		// The logged-in user's id is looked up only in the own party.
		return GetOwnParty().FindUserById(SingletonMonoBehaviour<GameController>.Instance.user.id);
	}
}
