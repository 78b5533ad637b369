/*
 * Checks three plugins under a freshly reset engine. A master table saved by one BaseModelStorage
 * loads back in a new one and fails to load after a clear. DispatchWhileShooting holds values
 * until the battle reaches Shooting. FriendListUtil.Sort orders by level or by home prefecture.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UniRx;
using UnityEngine;
using Xunit;

// A master table kept in local storage, the
// battle's state stream, and the friend list's sort.
[Collection("Engine")]
public class PluginTests
{
	public PluginTests() { EngineHost.Reset(); }

	/// <summary>
	/// An empty component for TryLoad to run on.
	/// </summary>
	class Runner : MonoBehaviour { }

	[Fact]
	public void StoredTableLoadsBackInANewStorage()
	{
		var runner = new GameObject("runner").AddComponent<Runner>();
		var saved = new BaseModelStorage<MstCharacterBase>();
		saved.UpdateRecords(new[] {
			new MstCharacterBase { id = 5, name = "Kyoto", part_id = 2, move_coefficient = 1.5f, tutorial = true },
			new MstCharacterBase { id = 6, name = "Nara" },
		});
		saved.Save();

		var loaded = new BaseModelStorage<MstCharacterBase>();
		bool failed = false;
		// Loading completes over frames, so RunUntil runs the engine until the rows exist or the
		// failure callback fires, within the limit of 300 it is given.
		loaded.TryLoad(runner, () => failed = true);
		Assert.True(EngineHost.RunUntil(() => loaded.Exist() || failed, 300));
		var rows = loaded.GetModels();
		Assert.Equal(new[] { "Kyoto", "Nara" }, Array.ConvertAll(rows, r => r.name));
		Assert.Equal(2, rows[0].part_id);
		Assert.Equal(1.5f, rows[0].move_coefficient);
		Assert.True(rows[0].tutorial);
		// Nara's unset part_id comes back as null, not 0.
		Assert.Null(rows[1].part_id);

		// After AllClear nothing is stored, so TryLoad reports failure without any frames being
		// run and leaves the models null.
		BaseModelStorage<MstCharacterBase>.AllClear();
		loaded.TryLoad(runner, () => failed = true);
		Assert.True(failed);
		Assert.Null(loaded.GetModels());
	}

	[Fact]
	public void ValuesWaitForTheBattlesShootingStateAndPassAtOnceWhileInIt()
	{
		// A battle without its setting: only the state stream is used here.
		var battle = (Battle)RuntimeHelpers.GetUninitializedObject(typeof(Battle));
		battle.InitState();
		battle.state = Battle.State.Selecting;
		var source = new Subject<int>();
		var passed = new List<int>();
		source.DispatchWhileShooting(battle).Subscribe(passed.Add);
		source.OnNext(1);
		source.OnNext(2);
		battle.state = Battle.State.Aiming;
		// Values stay held through Selecting and Aiming.
		Assert.Empty(passed);
		battle.state = Battle.State.Shooting;
		// Entering Shooting releases the held values in arrival order; from then on they pass at
		// once.
		Assert.Equal(new[] { 1, 2 }, passed);
		source.OnNext(3);
		Assert.Equal(new[] { 1, 2, 3 }, passed);
	}

	static UserFriendModel Friend(int id, int prefecture, int level)
	{
		return new UserFriendModel { user_id = id, mst_prefecture_id = prefecture, level = level };
	}

	[Fact]
	public void FriendsSortByLevelOrWithTheHomePrefectureFirst()
	{
		// Levels are 10, 30, 30, 5 and 1 for ids 1 to 5, so descending gives 3, 2, 1, 4, 5 and
		// ascending gives 5, 4, 1, 2, 3.
		var friends = new[] { Friend(1, 5, 10), Friend(2, 13, 30), Friend(3, 2, 30), Friend(4, 13, 5), Friend(5, 5, 1) };
		Func<UserFriendModel[], int[]> ids = list => Array.ConvertAll(list, f => f.user_id);

		Assert.Equal(new[] { 3, 2, 1, 4, 5 }, ids(FriendListUtil.Sort(friends, FriendStatusSortMode.UserLevel)));
		Assert.Equal(new[] { 5, 4, 1, 2, 3 }, ids(FriendListUtil.Sort(friends, FriendStatusSortMode.UserLevel, OrderSortMode.Ascending)));

		// The home prefecture is 13, so friends 4 and 2 come first, then 3, 1 and 5.
		new GameObject("game").AddComponent<GameController>().user = new UserModel { mst_prefecture_id = 13 };
		Assert.Equal(new[] { 4, 2, 3, 1, 5 }, ids(FriendListUtil.Sort(friends, FriendStatusSortMode.UserPrefecture)));
		// Sort returns a new array; the input keeps its order.
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, ids(friends));
	}
}
