/*
 * Holds the version number of each master data table as reported by the server, and turns each
 * version into a download path. Every path getter follows the same pattern: ResourcePath, then the
 * table name as a folder, then VersionToSha256 of that table's version with a ".mst" extension.
 * The file name is a hash of the version combined with ServerConfig.sharedSecret, so each new
 * version number maps to a new file name.
 */
using System.Security.Cryptography;

[System.Serializable]
public class MasterVersions : BaseModel {
    public int master_version;
	/// <summary>
	/// Fields default to 0 when never assigned, and 0 still produces a hashed path, since no getter
	/// checks the value first.
	/// </summary>
	public int mstPrefecture;						// 都道府県
	public int mstPrefectureRegion;					// 都道府県リージョン
	public int mstCharacter;                        // キャラクター
	public int mstCharacterEnemy;                   // キャラクター：敵
	public int mstCharacterType;                    // キャラクター種別
	public int mstCharacterSubtype;                 // キャラクターサブ種別
	public int mstCharacterRare;                    // キャラクターレア度
	public int mstCharacterGroup;                   // キャラクターグループ
	public int mstCharacterLevelUp;                 // キャラクターレベルアップ
	public int mstCharacterEvolution;               // キャラクター進化
	public int mstCharacterLeaderSkill;             // キャラクターリーダースキル
	public int mstCharacterSpecialSkill;            // キャラクタースペシャルスキル
	public int mstCharacterSpecialSkillLevel;       // キャラクタースペシャルスキルレベル
	public int mstCharacterComboSkill;              // キャラクターコンボスキル
	public int mstStageArea;                        // ステージエリア
	public int mstStage;                            // ステージ
	public int mstStageStep;                        // ステージステップ
	public int mstStageStepSpecialEnemy;            // ステージステップ特殊エネミー
	public int mstStagePositionGroup;               // ステージ配置位置グループ
	public int mstStageAreaCompleteReward;          // ステージエリアクリア報酬
	public int mstStageFirstClearReward;            // ステージ初回クリア報酬
	public int mstStageCharacterEvent;              // ステージキャラクターイベント
	public int mstStageCharacterEventReward;        // ステージキャラクターイベント報酬
	public int mstStageCharacterEventSerif;         // ステージキャラクターイベントセリフ
	public int mstGimmick;                          // ギミック
	public int mstItem;                             // アイテム
	public int mstUserLevelUp;                      // ユーザレベルUP
	public int mstFriendPoint;                      // 親密度ポイント
	public int mstLoginSheet;                       // ログインシート
	public int mstLogin;                            // ログイン
	public int mstLoginReward;                      // ログイン報酬
	public int mstRingRankUp;                       // 指輪ランクアップ
	public int mstInvitation;                       // 招待
	public int mstInvitationReward;                 // 招待報酬
	public int mstRingRankUpReward;                 // 指輪ランクアップ報酬
	public int mstRingGimmick;                      // 指輪ギミック
	public int mstFameDifficulty;                   // 顕現器の試練
	public int mstFameStepClearTurn;                // 顕現器の試練レポート
	public int mstBondLevelUp;                      // キャラクター絆レベルアップ

    public MasterVersions() {
    }

	/// <summary>
	/// This is the shared prefix of every master file path. The getters add the table folder with a
	/// leading slash, so the prefix itself must not end in one.
	/// </summary>
	public static readonly string ResourcePath = "/api/master_versions";

    public string GetMstPrefecturePath()
    {
        // With a version of 3, the path is "/api/master_versions/MstPrefecture/", then the hash of
        // 3 combined with the shared secret, then ".mst".
        return ResourcePath + "/MstPrefecture/" + VersionToSha256( mstPrefecture ) + ".mst";
    }

	public string GetMstPrefectureRegionPath()
	{
		return ResourcePath + "/MstPrefectureRegion/" + VersionToSha256( mstPrefectureRegion ) + ".mst";
	}

    /// <summary>
    /// キャラクターのパスを作成.
    /// </summary>
    public string GetMstCharacterPath() {
        // Each character getter hashes only its own field, so raising only mstCharacterRare
        // changes only the MstCharacterRare path and leaves the other character file names as they
        // were.
        return ResourcePath + "/MstCharacter/" + VersionToSha256( mstCharacter ) + ".mst";
    }

	public string GetMstCharacterEnemyPath()
	{
		// Enemy characters have their own version and folder, separate from mstCharacter.
		return ResourcePath + "/MstCharacterEnemy/" + VersionToSha256( mstCharacterEnemy ) + ".mst";
	}

	public string GetMstCharacterTypePath()
	{
		return ResourcePath + "/MstCharacterType/" + VersionToSha256( mstCharacterType ) + ".mst";
	}

	public string GetMstCharacterSubtypePath() {
		return ResourcePath + "/MstCharacterSubtype/" + VersionToSha256( mstCharacterSubtype ) + ".mst";
	}

	public string GetMstCharacterRarePath()
	{
		return ResourcePath + "/MstCharacterRare/" + VersionToSha256( mstCharacterRare ) + ".mst";
	}

	public string GetMstCharacterGroupPath()
	{
		return ResourcePath + "/MstCharacterGroup/" + VersionToSha256( mstCharacterGroup ) + ".mst";
	}

	public string GetMstCharacterLevelUpPath()
	{
		return ResourcePath + "/MstCharacterLevelUp/" + VersionToSha256( mstCharacterLevelUp ) + ".mst";
	}

	public string GetMstCharacterEvolutionPath()
	{
		return ResourcePath + "/MstCharacterEvolution/" + VersionToSha256( mstCharacterEvolution ) + ".mst";
	}

	public string GetMstCharacterLeaderSkillPath()
	{
		// The folder name and the field read must be changed together. A getter paired with the
		// wrong field still builds a path of valid form, but it names the wrong table's file.
		return ResourcePath + "/MstCharacterLeaderSkill/" + VersionToSha256( mstCharacterLeaderSkill ) + ".mst";
	}

	public string GetMstCharacterSpecialSkillPath()
	{
		return ResourcePath + "/MstCharacterSpecialSkill/" + VersionToSha256( mstCharacterSpecialSkill ) + ".mst";
	}

	public string GetMstCharacterSpecialSkillLevelPath()
	{
		return ResourcePath + "/MstCharacterSpecialSkillLevel/" + VersionToSha256( mstCharacterSpecialSkillLevel ) + ".mst";
	}

	public string GetMstCharacterComboSkillPath()
	{
		return ResourcePath + "/MstCharacterComboSkill/" + VersionToSha256( mstCharacterComboSkill ) + ".mst";
	}

	public string GetMstStageAreaPath()
	{
		// Stage tables follow the same rule: each stage-related version moves only its own file
		// name.
		return ResourcePath + "/MstStageArea/" + VersionToSha256( mstStageArea ) + ".mst";
	}

	public string GetMstStagePath()
	{
		return ResourcePath + "/MstStage/" + VersionToSha256( mstStage ) + ".mst";
	}

	public string GetMstStageStepPath()
	{
		return ResourcePath + "/MstStageStep/" + VersionToSha256( mstStageStep ) + ".mst";
	}

	public string GetMstStageStepSpecialEnemyPath()
	{
		return ResourcePath + "/MstStageStepSpecialEnemy/" + VersionToSha256( mstStageStepSpecialEnemy ) + ".mst";
	}

	public string GetMstStagePositionGroupPath()
	{
		return ResourcePath + "/MstStagePositionGroup/" + VersionToSha256( mstStagePositionGroup ) + ".mst";
	}

	public string GetMstStageAreaCompleteRewardPath()
	{
		return ResourcePath + "/MstStageAreaCompleteReward/" + VersionToSha256( mstStageAreaCompleteReward ) + ".mst";
	}

	public string GetMstStageFirstClearRewardPath()
	{
		// Reward tables are versioned apart from the stage tables they belong to, so changing a
		// reward alone needs only its own version bump.
		return ResourcePath + "/MstStageFirstClearReward/" + VersionToSha256( mstStageFirstClearReward ) + ".mst";
	}

	public string GetMstStageCharacterEventPath()
	{
		return ResourcePath + "/MstStageCharacterEvent/" + VersionToSha256( mstStageCharacterEvent ) + ".mst";
	}

	public string GetMstStageCharacterEventRewardPath()
	{
		return ResourcePath + "/MstStageCharacterEventReward/" + VersionToSha256( mstStageCharacterEventReward ) + ".mst";
	}

	public string GetMstStageCharacterEventSerifPath()
	{
		return ResourcePath + "/MstStageCharacterEventSerif/" + VersionToSha256( mstStageCharacterEventSerif ) + ".mst";
	}

	public string GetMstGimmickPath() {
		// The folder segment is the table name written exactly as shown, and it is case-sensitive
		// text in the path.
		return ResourcePath + "/MstGimmick/" + VersionToSha256( mstGimmick ) + ".mst";
	}

	public string GetMstItemPath() {
		return ResourcePath + "/MstItem/" + VersionToSha256( mstItem ) + ".mst";
	}

	public string GetMstUserLevelUpPath()
	{
		return ResourcePath + "/MstUserLevelUp/" + VersionToSha256( mstUserLevelUp ) + ".mst";
	}

	public string GetMstFriendPointPath()
	{
		// The folder here is MstFriendPoint, the table HelperModel reads when it works out friend
		// points.
		return ResourcePath + "/MstFriendPoint/" + VersionToSha256( mstFriendPoint ) + ".mst";
	}

	public string GetMstLoginSheetPath()
	{
		return ResourcePath + "/MstLoginSheet/" + VersionToSha256( mstLoginSheet ) + ".mst";
	}

	public string GetMstLoginPath()
	{
		return ResourcePath + "/MstLogin/" + VersionToSha256( mstLogin ) + ".mst";
	}

	public string GetMstLoginRewardPath()
	{
		return ResourcePath + "/MstLoginReward/" + VersionToSha256( mstLoginReward ) + ".mst";
	}

	public string GetMstRingRankUpPath()
	{
		// Ring rank-up and its rewards are two tables with two versions, so each can change
		// without the other.
		return ResourcePath + "/MstRingRankUp/" + VersionToSha256( mstRingRankUp ) + ".mst";
	}

	public string GetMstInvitationPath()
	{
		return ResourcePath + "/MstInvitation/" + VersionToSha256( mstInvitation ) + ".mst";
	}

	public string GetMstInvitationRewardPath()
	{
		return ResourcePath + "/MstInvitationReward/" + VersionToSha256( mstInvitationReward ) + ".mst";
	}

	public string GetMstRingRankUpRewardPath()
	{
		return ResourcePath + "/MstRingRankUpReward/" + VersionToSha256( mstRingRankUpReward ) + ".mst";
	}

	public string GetMstRingGimmickPath()
	{
		return ResourcePath + "/MstRingGimmick/" + VersionToSha256( mstRingGimmick ) + ".mst";
	}

	public string GetMstFameDifficultyPath()
	{
		// The fame difficulty and clear-turn tables each carry their own version, even though both
		// relate to the same trial.
		return ResourcePath + "/MstFameDifficulty/" + VersionToSha256( mstFameDifficulty ) + ".mst";
	}

	public string GetMstFameStepClearTurnPath()
	{
		return ResourcePath + "/MstFameStepClearTurn/" + VersionToSha256( mstFameStepClearTurn ) + ".mst";
	}

    public string GetMstBondLevelUpPath()
    {
        // This getter follows the same prefix, folder, hash and extension pattern as the getters
        // above it.
        return ResourcePath + "/MstBondLevelUp/" + VersionToSha256( mstBondLevelUp ) + ".mst";
    }

	public static string VersionToSha256( int version )
	{
        // The int is turned into its decimal text before concatenation, so version 12 hashes the
        // string "12" followed directly by the shared secret text, with nothing in between. The
        // file name is whatever Util.ToSha256 returns for that string.
        return Util.ToSha256(version + ServerConfig.sharedSecret);
	}
}
