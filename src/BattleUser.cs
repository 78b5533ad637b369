using System.Collections.Generic;

/// <summary>
/// A player of one side of the battle and the units that player moves. The units are kept as
/// indexes into the side's party (Party.rawUnits).
/// </summary>
public class BattleUser
{
	public enum UserType
	{
		LocalPlayer,
		RemotePlayer,
		Computer,
		// A local player whose turns the computer plays (auto battle).
		AutoLocalPlayer,
		// Names the debug window uses.
		Player = LocalPlayer,
		Cpu = Computer,
	}

	private readonly Battle battle;
	private readonly Battle.Side side;
	private readonly List<int> unitIndexes = new List<int>();

	public BattleUser(Battle battle, UserModel model, UserType userType, Battle.Side side)
	{
		this.battle = battle;
		this.model = model;
		this.userType = userType;
		this.side = side;
	}

	public UserModel model { get; private set; }
	public UserType userType { get; set; }
	public bool disconnected { get; private set; }

	public int id { get { return model.id; } }

	public bool isLocalPlayer { get { return userType == UserType.LocalPlayer; } }
	public bool isRemotePlayer { get { return userType == UserType.RemotePlayer; } }
	public bool isComputer { get { return userType == UserType.Computer; } }
	public bool isAutoLocalPlayer { get { return userType == UserType.AutoLocalPlayer; } }
	public bool isRealPlayer { get { return !isComputer; } }

	/// <summary>
	/// The host is the first user of the party: the setup puts the room's host data there, and a
	/// solo side has one user only.
	/// </summary>
	public bool IsHost()
	{
		return Party().users[0] == this;
	}

	/// <summary>
	/// The game master plays the computer's turns in a multiplayer battle; the room names it.
	/// </summary>
	public bool IsGameMaster()
	{
		var setting = battle.setting;
		if (!setting.IsMultiPlay())
		{
			return isLocalPlayer || isAutoLocalPlayer;
		}
		switch (setting.multiPlayMode)
		{
		case MultiPlayController.Mode.VsCpu:
			return setting.roomStageBattle.IsGameMaster(id);
		case MultiPlayController.Mode.VsPlayers:
			return setting.roomRingBattle.IsGameMaster(id);
		case MultiPlayController.Mode.VsFriend:
			return setting.roomFriendBattle.IsGameMaster(id);
		}
		return false;
	}

	public void AddUnit(int index)
	{
		if (!unitIndexes.Contains(index))
		{
			unitIndexes.Add(index);
		}
	}

	public void ResetUnits()
	{
		unitIndexes.Clear();
	}

	public IEnumerable<UnitController> GetUnits()
	{
		var units = new List<UnitController>();
		foreach (var index in unitIndexes)
		{
			units.Add(Party().GetRawUnit(index));
		}
		return units;
	}

	public bool HasUnit(UnitController unit)
	{
		return unit != null && unit.side == side && unitIndexes.Contains(Party().GetUnitIndex(unit));
	}

	public void Disconnect()
	{
		disconnected = true;
	}

	private Party Party()
	{
		return battle.match.GetPartyAtSide(side);
	}
}
