using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

// Master-data lookups and versions, the socket payload's
// number encoding, and the saved stage progress.
[Collection("Engine")]
public class MasterDataTests
{
	public MasterDataTests() { EngineHost.Reset(); }

	/// <summary>Puts a master set the test fills where the finders read it (Mst.Load would download it).</summary>
	static Mst Master()
	{
		var mst = new Mst();
		typeof(Mst).GetField("mst", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, mst);
		return mst;
	}

	[Fact]
	public void CharacterLookupConvertsTheRowOnceAndFindsItsGroup()
	{
		var mst = Master();
		mst.mstCharacter = new MstCharacterBase[] {
			new MstCharacterBase { id = 11, mst_character_group_id = 1, name = "A", description = "one\rtwo" },
			new MstCharacterBase { id = 12, mst_character_group_id = 2, name = "B" },
			new MstCharacterBase { id = 13, mst_character_group_id = 1, name = "C" },
		};
		var a = MstCharacter.FindByID(11);
		Assert.Equal("A", a.name);
		Assert.Equal("one\ntwo", a.description);
		Assert.Same(a, MstCharacter.FindByID(11));
		Assert.Same(a, mst.mstCharacter[0]);
		Assert.Null(MstCharacter.FindByID(99));
		Assert.Equal(new[] { 11, 13 }, Array.ConvertAll(MstCharacter.FindByGroupID(1), c => c.id));
	}

	[Fact]
	public void LevelUpExpSumsOnlyItsGroupsRows()
	{
		Master().mstCharacterLevelUps = new[] {
			new MstCharacterLevelUp { id = 1, group_id = 1, level = 1, need_exp = 0 },
			new MstCharacterLevelUp { id = 2, group_id = 1, level = 2, need_exp = 10 },
			new MstCharacterLevelUp { id = 3, group_id = 2, level = 2, need_exp = 500 },
			new MstCharacterLevelUp { id = 4, group_id = 1, level = 3, need_exp = 30 },
		};
		Assert.Equal(10, MstCharacterLevelUp.LevelNeedExp(1, 2));
		Assert.Equal(40, MstCharacterLevelUp.LevelNeedExp(1, 3));
		Assert.Equal(2, MstCharacterLevelUp.LevelWillGrowth(1, 39));
		Assert.Equal(3, MstCharacterLevelUp.LevelWillGrowth(1, 40));
		Assert.False(MstCharacterLevelUp.IsLevelUpData(2, 3));
	}

	[Fact]
	public void TableFileIsNamedByTheHashOfItsVersionAndTheSecret()
	{
		var versions = new MasterVersions { mstCharacter = 3 };
		string hash;
		using (var sha = SHA256.Create())
			hash = Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes("3" + ServerConfig.sharedSecret))).ToLowerInvariant();
		Assert.Equal("/api/master_versions/MstCharacter/" + hash + ".mst", versions.GetMstCharacterPath());
		versions.mstCharacter = 4;
		Assert.DoesNotContain(hash, versions.GetMstCharacterPath());
	}

	[Fact]
	public void PayloadNumbersTravelAsTaggedStringsAndComeBack()
	{
		string json = "{\"hp\":120,\"rate\":-0.25,\"big\":1.5E+3,\"ids\":[1,2],\"name\":\"a\",\"last\":7}";
		string encoded = SyncPayload.EncodeNumbers(json);
		Assert.Equal("{\"hp\":\"@num120\",\"rate\":\"@num-0.25\",\"big\":\"@num1.5E+3\",\"ids\":[1,2],\"name\":\"a\",\"last\":\"@num7\"}", encoded);
		Assert.Equal(json, SyncPayload.DecodeNumbers(encoded));
		// A number with nothing after it is left as it is.
		Assert.Equal("\"last\":7", SyncPayload.EncodeNumbers("\"last\":7"));
	}

	[Fact]
	public void StageProgressIsSavedAndReadBackAndAMissingHalfDropsBoth()
	{
		SerializeManager.Clear();
		SerializeManager.progressData.progress.shared.currentStep = 2;
		SerializeManager.progressData.progress.shared.battlePointList = new System.Collections.Generic.List<int> { 10, 20 };
		SerializeManager.responseData.response.ownSide = Battle.Side.Latter;
		SerializeManager.Serialize();

		SerializeManager.progressData.progress.shared.currentStep = 0;
		SerializeManager.responseData.response.ownSide = Battle.Side.Former;
		SerializeManager.Deserialize();
		Assert.True(SerializeManager.fromFile);
		Assert.Equal(2, SerializeManager.progressData.progress.shared.currentStep);
		Assert.Equal(new[] { 10, 20 }, SerializeManager.progressData.progress.shared.battlePointList);
		Assert.Equal(Battle.Side.Latter, SerializeManager.responseData.response.ownSide);

		string progress = Application.persistentDataPath + "/progress.dat";
		File.Delete(Application.persistentDataPath + "/response.dat");
		SerializeManager.Deserialize();
		Assert.False(SerializeManager.fromFile);
		Assert.Equal(0, SerializeManager.progressData.progress.shared.currentStep);
		Assert.False(File.Exists(progress));
	}
}
