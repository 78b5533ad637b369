using System;

/// <summary>
/// Watches the room's member changes for a multi battle and stocks a UserLeftSync for every
/// player that leaves, for the battle to take from <see cref="stock"/>. Dispose stops watching.
/// </summary>
public class UserLeftEventStockController : IDisposable
{
	public readonly MultiPlayController.Mode mode;
	public readonly UserLeftEventStock stock = new UserLeftEventStock();

	private int[] userIds;
	private bool broadcast;
	private MultiPlayController multiPlay;

	public UserLeftEventStockController(MultiPlayController.Mode mode)
	{
		this.mode = mode;
	}

	/// <summary>
	/// Starts with these members; each one that leaves is stocked and also sent to the room's
	/// battle, so the other players learn of it.
	/// </summary>
	public void StartListenAndBroadcastUserLeftEvent(int[] userIds)
	{
		Listen(userIds, true);
	}

	/// <summary>
	/// Starts from the players now in the ring (joined: the online and the left ones); origin is
	/// the ring's first line-up. Leavers are stocked only.
	/// </summary>
	public void StartListenUserJoinEvent(int[] origin, int[] joined)
	{
		Listen(joined, false);
	}

	private void Listen(int[] userIds, bool broadcast)
	{
		Dispose();
		this.userIds = userIds;
		this.broadcast = broadcast;
		multiPlay = SingletonMonoBehaviour<MultiPlayController>.Instance;
		if (multiPlay != null)
		{
			multiPlay.onUpdateRoomMember += OnUpdateRoomMember;
		}
	}

	private void OnUpdateRoomMember(MemberChangeSync.Data data)
	{
		if (data.players == null || userIds == null)
		{
			return;
		}
		int[] left = MemberChangeSync.GetDiffSubPlayers(userIds, data.players);
		int[] prevUserIds = userIds;
		userIds = data.players;
		if (left.Length == 0)
		{
			return;
		}
		UserLeftSync sync = UserLeftSync.Create(prevUserIds, data.players);
		stock.Enqueue(sync);
		if (broadcast && multiPlay != null)
		{
			multiPlay.BroadcastInRoomBattle(sync);
		}
	}

	public void Dispose()
	{
		if (multiPlay != null)
		{
			multiPlay.onUpdateRoomMember -= OnUpdateRoomMember;
			multiPlay = null;
		}
	}
}
