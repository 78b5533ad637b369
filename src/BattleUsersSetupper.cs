/*
 * Builds the two parties for a battle and stores them in battle.match. Setup branches on solo
 * versus multiplayer play. Solo and vs-CPU modes put the local or room users on the former side
 * against one computer-controlled dummy user on the latter side. Player-versus-player modes build
 * both sides from room host and user data. Each side's list comes from one of three CreateUserList
 * overloads. Each overload wraps the GameController's user as LocalPlayer when an id matches it;
 * otherwise it fills a dummy UserModel with room data as a RemotePlayer. Two characters with the
 * same user id count as one user.
 */
using System;
using System.Collections.Generic;

public class BattleUsersSetupper
{
	public BattleUsersSetupper()
	{
	}

	public void Setup(Battle battle)
	{
		if (battle.setting.IsMultiPlay())
		{
			this.MultiPlaySetup(battle);
		}
		else
		{
			this.SoloPlaySetup(battle);
		}
	}

	private void MultiPlaySetup(Battle battle)
	{
		// The switch has no default, so any other mode leaves battle.match untouched.
		switch (battle.setting.multiPlayMode)
		{
		case MultiPlayController.Mode.VsCpu:
			this.MultiPlaySetupForVsCPU(battle);
			break;
		case MultiPlayController.Mode.VsPlayers:
			this.MultiPlaySetupForVsPlayers(battle, battle.setting.roomRingBattle.GetFormerHostData(), battle.setting.roomRingBattle.GetFormerUserData(), battle.setting.roomRingBattle.GetLatterHostData(), battle.setting.roomRingBattle.GetLatterUserData());
			break;
		case MultiPlayController.Mode.VsFriend:
			this.MultiPlaySetupForVsPlayers(battle, battle.setting.roomFriendBattle.GetFormerHostData(), battle.setting.roomFriendBattle.GetFormerUserData(), battle.setting.roomFriendBattle.GetLatterHostData(), battle.setting.roomFriendBattle.GetLatterUserData());
			break;
		}
	}

	private void MultiPlaySetupForVsCPU(Battle battle)
	{
		// isOwnSide is passed as true here, so a room with one user makes the local user stand for
		// the whole former side.
		List<BattleUser> list = this.CreateUserList(battle, battle.setting.roomStageBattle.users, battle.setting.formerCharacters, true, Battle.Side.Former);
		battle.match = new Match(new Party(list), new Party(new List<BattleUser>
		{
			new BattleUser(battle, UserModel.CreateDummyUser(), BattleUser.UserType.Computer, Battle.Side.Latter)
		}));
	}

	private void MultiPlaySetupForVsPlayers(Battle battle, RoomHostData formerHost, RoomUserData[] formerUsers, RoomHostData latterHost, RoomUserData[] latterUsers)
	{
		List<BattleUser> formerBattleUsers = this.CreateUserList(battle, formerHost, formerUsers, battle.setting.formerCharacters, battle.setting.ownSide == Battle.Side.Former, Battle.Side.Former);
		List<BattleUser> latterBattleUsers = this.CreateUserList(battle, latterHost, latterUsers, battle.setting.latterCharacters, battle.setting.ownSide == Battle.Side.Latter, Battle.Side.Latter);
		battle.match = new Match(new Party(formerBattleUsers), new Party(latterBattleUsers));
	}

	/// <summary>
	/// Builds a side from character ownership alone. If the first two characters share an owner,
	/// one user results. Otherwise each distinct non-null user_id becomes a user in first-seen
	/// order; for example, owners 7, 9, 7 give users 7 and 9.
	/// </summary>
	private List<BattleUser> CreateUserList(Battle battle, UserCharacterModel[] characters, bool isOwnSide, Battle.Side side)
	{
		// IsOneUser reads characters[0] and characters[1], so the array needs at least two entries
		// before this check.
		if (this.IsOneUser(characters))
		{
			if (isOwnSide)
			{
				return new List<BattleUser>
				{
					new BattleUser(battle, SingletonMonoBehaviour<GameController>.Instance.user, BattleUser.UserType.LocalPlayer, side)
				};
			}
			return new List<BattleUser>
			{
				new BattleUser(battle, this.CreateRemoteUser(characters[0].user_id), BattleUser.UserType.RemotePlayer, side)
			};
		}
		else
		{
			List<BattleUser> list = new List<BattleUser>();
			List<int> userIds = new List<int>();
			foreach (UserCharacterModel userCharacterModel in characters)
			{
				if (userCharacterModel != null)
				{
					if (!userIds.Contains(userCharacterModel.user_id))
					{
						userIds.Add(userCharacterModel.user_id);
					}
				}
			}
			foreach (int userId in userIds)
			{
				// Identity is decided by id equality with the GameController user; every other id
				// gets a remote user that carries only its id.
				if (userId == SingletonMonoBehaviour<GameController>.Instance.user.id)
				{
					list.Add(new BattleUser(battle, SingletonMonoBehaviour<GameController>.Instance.user, BattleUser.UserType.LocalPlayer, side));
				}
				else
				{
					list.Add(new BattleUser(battle, this.CreateRemoteUser(userId), BattleUser.UserType.RemotePlayer, side));
				}
			}
			return list;
		}
	}

	/// <summary>
	/// With exactly one room user, isOwnSide alone decides local versus remote, with no id
	/// comparison. With more users, they are reordered to follow the order in which their
	/// characters appear.
	/// </summary>
	private List<BattleUser> CreateUserList(Battle battle, RoomSlotModel.User[] users, UserCharacterModel[] characters, bool isOwnSide, Battle.Side side)
	{
		if (users.Length == 1)
		{
			if (isOwnSide)
			{
				return new List<BattleUser>
				{
					new BattleUser(battle, SingletonMonoBehaviour<GameController>.Instance.user, BattleUser.UserType.LocalPlayer, side)
				};
			}
			return new List<BattleUser>
			{
				new BattleUser(battle, this.CreateRemoteUser(users[0]), BattleUser.UserType.RemotePlayer, side)
			};
		}
		else
		{
			List<BattleUser> list = new List<BattleUser>();
			List<RoomSlotModel.User> usersInOrder = new List<RoomSlotModel.User>();
			foreach (UserCharacterModel userCharacterModel in characters)
			{
				if (userCharacterModel != null)
				{
					foreach (RoomSlotModel.User user in users)
					{
						// A user with no matching non-null character is never added, so they are
						// left out of the side entirely; the Contains check stops a user who owns
						// several characters from being added twice.
						if (userCharacterModel.user_id == user.id && !usersInOrder.Contains(user))
						{
							usersInOrder.Add(user);
						}
					}
				}
			}
			foreach (RoomSlotModel.User user in usersInOrder)
			{
				if (user.id == SingletonMonoBehaviour<GameController>.Instance.user.id)
				{
					list.Add(new BattleUser(battle, SingletonMonoBehaviour<GameController>.Instance.user, BattleUser.UserType.LocalPlayer, side));
				}
				else
				{
					list.Add(new BattleUser(battle, this.CreateRemoteUser(user), BattleUser.UserType.RemotePlayer, side));
				}
			}
			return list;
		}
	}

	/// <summary>
	/// The first entry always comes from the owner of characters[0] paired with userDatas[0]. This
	/// assumes both arrays start with the same person. Only this first remote user receives the
	/// host's ring rank and castle HP through CreateRemoteUser.
	/// </summary>
	private List<BattleUser> CreateUserList(Battle battle, RoomHostData hostData, RoomUserData[] userDatas, UserCharacterModel[] characters, bool isOwnSide, Battle.Side side)
	{
		List<BattleUser> list = new List<BattleUser>();
		if (characters[0].user_id == SingletonMonoBehaviour<GameController>.Instance.user.id)
		{
			list.Add(new BattleUser(battle, SingletonMonoBehaviour<GameController>.Instance.user, BattleUser.UserType.LocalPlayer, side));
		}
		else
		{
			list.Add(new BattleUser(battle, this.CreateRemoteUser(hostData, userDatas[0], characters[0]), BattleUser.UserType.RemotePlayer, side));
		}
		// The one-user check runs after the first entry is added, so a single-owner side returns a
		// one-element list.
		if (this.IsOneUser(characters))
		{
			return list;
		}
		foreach (RoomUserData roomUserData in userDatas)
		{
			// userDatas[0] was already handled above, so entries with its id are skipped here.
			if (roomUserData.id != userDatas[0].id)
			{
				if (roomUserData.id == SingletonMonoBehaviour<GameController>.Instance.user.id)
				{
					list.Add(new BattleUser(battle, SingletonMonoBehaviour<GameController>.Instance.user, BattleUser.UserType.LocalPlayer, side));
				}
				else
				{
					// A remote user gets the first character whose user_id matches theirs; if none
					// matches, no entry is added for that user.
					foreach (UserCharacterModel userCharacterModel in characters)
					{
						if (userCharacterModel.user_id == roomUserData.id)
						{
							list.Add(new BattleUser(battle, this.CreateRemoteUser(roomUserData, userCharacterModel), BattleUser.UserType.RemotePlayer, side));
							break;
						}
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// True when the first two characters belong to the same user id. Needs at least two entries.
	/// </summary>
	private bool IsOneUser(UserCharacterModel[] characters)
	{
		return characters[0].user_id == characters[1].user_id;
	}

	private UserModel CreateRemoteUser(int userId)
	{
		UserModel obj = UserModel.CreateDummyUser();
		obj.id = userId;
		return obj;
	}

	/// <summary>
	/// Copies the room slot's profile fields and gives the user a single character created from the
	/// slot's master character.
	/// </summary>
	private UserModel CreateRemoteUser(RoomSlotModel.User user)
	{
		UserModel obj = UserModel.CreateDummyUser();
		obj.id = user.id;
		obj.name = user.name;
		obj.mst_prefecture_id = new int?(user.mst_prefecture_id);
		obj.level = user.level;
		obj.ring_rank = user.ring_rank;
		obj.comment = user.comment;
		obj.characters = new UserCharacterModel[]
		{
			UserCharacterModel.CreateCharacterForMstCharacter(user.mstCharacter)
		};
		return obj;
	}

	/// <summary>
	/// The id comes from the character, not from the room user data. Ring rank and castle HP max
	/// come from the host data, which is why this overload is used only for the first user of a
	/// side.
	/// </summary>
	private UserModel CreateRemoteUser(RoomHostData hostData, RoomUserData user, UserCharacterModel character)
	{
		UserModel obj = UserModel.CreateDummyUser();
		obj.id = character.user_id;
		obj.name = user.name;
		obj.mst_prefecture_id = new int?(user.mst_prefecture_id);
		obj.level = user.level;
		obj.characters = new UserCharacterModel[]
		{
			character
		};
		obj.ring_rank = hostData.ring_rank;
		obj.castle_hp_max = hostData.castle_hp_max;
		return obj;
	}

	/// <summary>
	/// Same as the host variant, but ring rank and castle HP max keep their dummy values.
	/// </summary>
	private UserModel CreateRemoteUser(RoomUserData user, UserCharacterModel character)
	{
		UserModel obj = UserModel.CreateDummyUser();
		obj.id = character.user_id;
		obj.name = user.name;
		obj.mst_prefecture_id = new int?(user.mst_prefecture_id);
		obj.level = user.level;
		obj.characters = new UserCharacterModel[]
		{
			character
		};
		return obj;
	}

	/// <summary>
	/// The local user is always on the former side, facing one computer-controlled dummy user on
	/// the latter side.
	/// </summary>
	private void SoloPlaySetup(Battle battle)
	{
		BattleUser user = new BattleUser(battle, SingletonMonoBehaviour<GameController>.Instance.user, BattleUser.UserType.LocalPlayer, Battle.Side.Former);
		battle.match = new Match(new Party(new List<BattleUser>
		{
			user
		}), new Party(new List<BattleUser>
		{
			new BattleUser(battle, UserModel.CreateDummyUser(), BattleUser.UserType.Computer, Battle.Side.Latter)
		}));
	}
}
