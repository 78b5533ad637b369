/*
 * Holds one side's battle users and, once SetUnitParty has been called, the UnitParty whose
 * rawUnits the unit members read. Units are given to users by their slot index in rawUnits.
 * AllocateUnitsBasedOnOwner hands them out, and DisconnectUserAndReallocateUnits moves a leaving
 * user's units to the users still connected. Unit members dereference unitParty, so they need
 * SetUnitParty first.
 */
using rallaren;
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Party
{
	public Party(List<BattleUser> users)
	{
		this.users = users;

		// Repeated model ids are rejected: ids 1, 2, 1 give two distinct values against a count of
		// three, and the constructor throws.
		if (users.Distinct(u=>u.model.id).Count() != users.Count)
		{
			throw new UnityException("BattleUser not distinct");
		}
	}
	
	public List<BattleUser> users { get; private set; }
	public UnitParty unitParty { get; private set; }
	public bool initialUnitAllocated { get; private set; }
	
	public IEnumerable<BattleUser> GetRealUsers()
	{
		return users.Where(u=>u.isRealPlayer);
	}
	
	public IEnumerable<BattleUser> GetConnectingUsers()
	{
		return users.Reject(u=>u.disconnected);
	}
	
	public BattleUser FindUserById(int id)
	{
		return users.Find(u=>u.model.id == id);
	}
	
	public bool ContainsUser(int userId)
	{
		return FindUserById(userId) != null;
	}
	
	public int DisconnectUserAndReallocateUnits(int userId)
	{
		var ret = 0;
		
		// Matches on id, while FindUserById matches on model.id. Returns the id of the user who
		// got the last unit, or 0 if the leaving user had none.
		var user = users.Find(u=>u.id == userId);
		user.Disconnect();
		foreach (var unit in user.GetUnits())
		{
			ret = ReallocateUnit(unit);
		}
		user.ResetUnits();
		
		return ret;
	}

	/// <summary>
	/// The receiver depends on how many users are still connected: with one or three it is the
	/// first, with two the last. Any other count, zero included, throws.
	/// </summary>
	int ReallocateUnit(UnitController unit)
	{
		var connectingUsers = GetConnectingUsers().ToList();
		
		switch (connectingUsers.Count)
		{
		case 1:
			connectingUsers.First().AddUnit(GetUnitIndex(unit));
			return connectingUsers.First().model.id;

		case 2:
			connectingUsers.Last().AddUnit(GetUnitIndex(unit));
			return connectingUsers.Last().model.id;
			
		case 3:
			connectingUsers.First().AddUnit(GetUnitIndex(unit));
			return connectingUsers.First().model.id;
			
		default:
			throw new UnityException();
		}
	}
	
	public BattleUser FindHost()
	{
		return users.Find(u=>u.IsHost());
	}
	
	public void SetUnitParty(UnitParty unitParty)
	{
		this.unitParty = unitParty;
	}
	
	public void AllocateUnitsBasedOnOwner()
	{
		foreach (var user in users)
			user.ResetUnits();
		
		// With a single user, every unit goes to that user whoever owns it. Otherwise each unit
		// goes to the user whose id equals the character's user_id.
		if (users.Count == 1)
			foreach (var unit in units)
				users[0].AddUnit(GetUnitIndex(unit));
		else
			foreach (var unit in units)
			{
				var each = unit;
				users.Find(user=>user.id==each.unit.character.userCharacterModel.user_id).AddUnit(GetUnitIndex(unit));
			}

		initialUnitAllocated = true;
	}
	
	public void ResetUsers(List<BattleUser> newUsers)
	{
		users = newUsers;
	}
	
	/// <summary>
	/// units drops empty slots, while rawUnits keeps them; the indexes passed to AddUnit and
	/// GetRawUnit refer to rawUnits.
	/// </summary>
	public List<UnitController> units { get { return unitParty.rawUnits.Reject(uc=>uc == null).ToList(); } }
	public List<UnitController> rawUnits { get { return unitParty.rawUnits; } }
	public UnitController leaderUnit { get { return unitParty.leaderUnit; } }

	public int GetUnitIndex(UnitController unitController)
	{
        if (unitController == null)
            throw new UnityException();

		// The result is the unit's position in rawUnits, with null slots counted.
		return unitParty.rawUnits.MapWithIndex((u, i) => new ph<UnitController, int>(u, i)).Find(ui => ui.unit == unitController).index;
	}
	
	public UnitController GetRawUnit(int index)
	{
		return unitParty.rawUnits[index];
	}
	
	public bool IsRetreatAllUnits()
	{
		return units.All(u => u.unit.status.isRetreat);
	}
	
	public bool IsStunAllUnits()
	{
		return units.All(u => u.unit.status.isStun);
	}
	
	public List<UnitController> GetAliveUnits()
	{
		// A unit is alive when it is neither stunned nor retreated.
		return units.Where(uc=>!uc.unit.status.isStun && !uc.unit.status.isRetreat).ToList();
	}
	
	public bool IsLeaderUnit(UnitController unit)
	{
		return unitParty.IsLeader(unit);
	}
	
	public bool HasHelper()
	{
		return unitParty.helperUnit != null;
	}
	
	public bool IsHelperFriend()
	{
		return HasHelper() && unitParty.isFriendHelper;
	}
	
	public UnitController helperUnit { get { return unitParty.helperUnit; } }
}
