/// <summary>
/// Supplies the lookup keys for localized text as public static string fields, grouped by screen or
/// feature in the order of the comment headings. Nothing here resolves text: each field only holds
/// the key string that callers hand to whatever reads the localized entries. The field value, not
/// the field name, is the key. For almost every field the two are equal, but SortStatusPrefectures,
/// EventStageRequestTitle and EventStageRequest hold strings that differ from their names. The
/// fields are static and not const, so other assemblies read the value at run time rather than
/// compiling in a copy, and any code with access could assign a new value.
/// </summary>
public class LocalizationKey
{
	// =========================================
	// buildData.xmlに定義されているキー

	// キャラクター情報系
	public static string CharacterLevel = "CharacterLevel";
	/// <summary>
	/// The character stat keys run from CharacterLevel through CharacterMove. Each value repeats
	/// its field name exactly, so renaming a field with a refactoring tool leaves the key string
	/// unchanged and existing data entries still match.
	/// </summary>
	public static string CharacterCost = "CharacterCost";
	public static string CharacterHp = "CharacterHp";
	public static string CharacterAttack = "CharacterAttack";
	public static string CharacterCastleAttack = "CharacterCastleAttack";
	public static string CharacterDefence = "CharacterDefence";
	public static string CharacterMove = "CharacterMove";
	/// <summary>
	/// Skill keys come in name/description pairs, one pair for special skills and one for leader
	/// skills. When adding a new skill-related key, follow the same pairing so each name key has a
	/// description key beside it.
	/// </summary>
	public static string SpecialSkillNotHaveName = "SpecialSkillNotHaveName";
	public static string SpecialSkillNotHaveDescription = "SpecialSkillNotHaveDescription";
	public static string LeaderSkillNotHaveName = "LeaderSkillNotHaveName";
	public static string LeaderSkillNotHaveDescription = "LeaderSkillNotHaveDescription";

	/// <summary>
	/// The party-select help keys form two title/description pairs, one for the player's own leader
	/// skill and one for the helper's. The helper variants are separate strings, so changing one
	/// pair's text never changes the other's.
	/// </summary>
	public static string PartySelectLeaderSkillHelpTitle = "PartySelectLeaderSkillHelpTitle";
	public static string PartySelectLeaderSkillHelpDescription = "PartySelectLeaderSkillHelpDescription";
	public static string PartySelectHelperLeaderSkillHelpTitle = "PartySelectHelperLeaderSkillHelpTitle";
	public static string PartySelectHelperLeaderSkillHelpDescription = "PartySelectHelperLeaderSkillHelpDescription";

	// 存在しないデータを参照していた場合のメッセージ
	public static string DataNotExist = "DataNotExist";

	// =========================================
	// キャラクター一覧
	// タブ
	// 領地
	public static string PrefectureInvalid = "PrefectureInvalid";
	/// <summary>
	/// The prefecture keys start with PrefectureInvalid and end with PrefectureIndependent, with
	/// one key per prefecture in between, each built as the word Prefecture plus the romanized
	/// name.
	/// </summary>
	public static string PrefectureHokkaido = "PrefectureHokkaido";
	public static string PrefectureAomori = "PrefectureAomori";
	public static string PrefectureIwate = "PrefectureIwate";
	public static string PrefectureMiyagi = "PrefectureMiyagi";
	public static string PrefectureAkita = "PrefectureAkita";

	public static string PrefectureYamagata = "PrefectureYamagata";
	public static string PrefectureFukushima = "PrefectureFukushima";
	public static string PrefectureIbaraki = "PrefectureIbaraki";
	public static string PrefectureTochigi = "PrefectureTochigi";
	public static string PrefectureGunma = "PrefectureGunma";
	public static string PrefectureSaitama = "PrefectureSaitama";
	public static string PrefectureChiba = "PrefectureChiba";
	public static string PrefectureTokyo = "PrefectureTokyo";
	public static string PrefectureKanagawa = "PrefectureKanagawa";
	/// <summary>
	/// This value is exactly the field name, spelling included, so the matching data entry must use
	/// the same string or the lookup will not find it.
	/// </summary>
	public static string PrefectureNigata = "PrefectureNigata";
	public static string PrefectureToyama = "PrefectureToyama";
	public static string PrefectureIshikawa = "PrefectureIshikawa";
	public static string PrefectureFukui = "PrefectureFukui";
	public static string PrefectureYamanashi = "PrefectureYamanashi";
	public static string PrefectureNagano = "PrefectureNagano";
	public static string PrefectureGifu = "PrefectureGifu";
	public static string PrefectureShizuoka = "PrefectureShizuoka";
	public static string PrefectureAichi = "PrefectureAichi";
	public static string PrefectureMie = "PrefectureMie";
	public static string PrefectureShiga = "PrefectureShiga";
	public static string PrefectureKyoto = "PrefectureKyoto";
	public static string PrefectureOsaka = "PrefectureOsaka";
	public static string PrefectureHyogo = "PrefectureHyogo";
	public static string PrefectureNara = "PrefectureNara";
	public static string PrefectureWakayama = "PrefectureWakayama";
	public static string PrefectureTottori = "PrefectureTottori";
	public static string PrefectureShimane = "PrefectureShimane";
	public static string PrefectureOkayama = "PrefectureOkayama";
	public static string PrefectureHiroshima = "PrefectureHiroshima";
	public static string PrefectureYamaguchi = "PrefectureYamaguchi";
	public static string PrefectureTokushima = "PrefectureTokushima";
	public static string PrefectureKagawa = "PrefectureKagawa";
	public static string PrefectureEhime = "PrefectureEhime";
	public static string PrefectureKochi = "PrefectureKochi";
	public static string PrefectureFukuoka = "PrefectureFukuoka";
	public static string PrefectureSaga = "PrefectureSaga";
	public static string PrefectureNagasaki = "PrefectureNagasaki";
	public static string PrefectureKumamoto = "PrefectureKumamoto";
	public static string PrefectureOita = "PrefectureOita";
	public static string PrefectureMiyazaki = "PrefectureMiyazaki";
	public static string PrefectureKagoshima = "PrefectureKagoshima";
	public static string PrefectureOkinawa = "PrefectureOkinawa";
	/// <summary>
	/// Unlike enum members, these fields have no numeric value or ordinal. Their order in the class
	/// carries no meaning at run time, so any ordering of prefectures for display or sorting has to
	/// come from other code, not from this list.
	/// </summary>
	public static string PrefectureIndependent = "PrefectureIndependent";

	/// <summary>ソートウィンドウ</summary>
	// 基準ステータス
	public static string SortStatusType = "SortStatusType";
	/// <summary>
	/// The key string here is spelled differently from the field name. Lookups use the string, so a
	/// search for the field name will not find the data entry, and changing the string breaks the
	/// match with existing data.
	/// </summary>
	public static string SortStatusPrefectures = "SortStatusPrefactures";
	public static string SortStatusLevel = "SortStatusLevel";
	public static string SortStatusHp = "SortStatusHp";
	public static string SortStatusAttack = "SortStatusAttack";
	public static string SortStatusDefence = "SortStatusDefence";
	public static string SortStatusMove = "SortStatusMove";
	public static string SortStatusRarity = "SortStatusRarity";
	public static string SortStatusGetOrder = "SortStatusGetOrder";
	public static string SortStatusCost = "SortStatusCost";
	public static string SortStatusAddFriend = "SortStatusAddFriend";
	public static string SortStatusLastLogin = "SortStatusLastLogin";

	// 並び順
	public static string SortOrderAscending = "SortOrderAscending";
	/// <summary>
	/// Besides plain ascending and descending, the sort-order group has a third key,
	/// SortOrderMyPrefectures, which is a separate string and is not derived from the other two.
	/// </summary>
	public static string SortOrderDescending = "SortOrderDescending";
	public static string SortOrderMyPrefectures = "SortOrderMyPrefectures";

	// ソート確認ダイアログ
	public static string SortDialogTitle = "SortDialogTitle";
	/// <summary>
	/// The sort confirmation dialog uses two keys, one for its title and one for its decision text.
	/// </summary>
	public static string SortDialogDecision = "SortDialogDecision";

	// 戦闘終了条件
	public static string WinConditionKillCastle = "WinConditionKillCastle";
	/// <summary>
	/// Win and lose conditions mirror each other: each has a castle variant and an all-units
	/// variant, so each side has two keys.
	/// </summary>
	public static string WinConditionKillAllUnit = "WinConditionKillAllUnit";
	public static string LoseConditionKillCastle = "LoseConditionKillCastle";
	public static string LoseConditionKillAllUnit = "LoseConditionKillAllUnit";
	/// <summary>
	/// The TurnZero keys are a separate family from the win/lose keys. Adding a new turn-limit
	/// outcome means adding another TurnZeroCondition key here, and matching data, rather than
	/// reusing a win or lose key.
	/// </summary>
	public static string TurnZeroConditionLosePlayer = "TurnZeroConditionLosePlayer";
	public static string TurnZeroConditionWinPlayer = "TurnZeroConditionWinPlayer";
	public static string TurnZeroConditionCastleHpHigher = "TurnZeroConditionCastleHpHigher";
	public static string TurnZeroConditionUnitSurvival = "TurnZeroConditionUnitSurvival";
	public static string TurnZeroConditionUnitHpHigher = "TurnZeroConditionUnitHpHigher";

	// ガチャ関連
	public static string GachaConfirmContent = "GachaConfirmContent";
	public static string GachaMultipleDrawButton = "GachaMultipleDrawButton";
	/// <summary>
	/// This is the only gacha key in the error family. The other two gacha keys are for
	/// confirmation content and the multiple-draw button.
	/// </summary>
	public static string GachaParamErrorMessage = "GachaParamErrorMessage";

	// ユーザコメント関連
	public static string UserCommentEdit = "UserCommentEdit";
	public static string UserCommentSave = "UserCommentSave";

	// 友達関連ダイアログ
	public static string FriendRemove = "FriendRemove";
	public static string FriendRequest = "FriendRequest";
	/// <summary>
	/// The friend-request keys cover requesting, an in-progress request, and cancelling it,
	/// alongside FriendRemove. Each state has its own string.
	/// </summary>
	public static string FriendRequesting = "FriendRequesting";
	public static string FriendRequestingCancel = "FriendRequestingCancel";

	// 戦闘メニュー
	public static string BattleMenuGiveUp = "BattleMenuGiveUp";
	public static string BattleMenuTypeDiagram = "BattleMenuTypeDiagram";
	/// <summary>
	/// The key string matches the field name letter for letter, so the data entry must use this
	/// exact spelling.
	/// </summary>
	public static string BattleMenuAnomallyStatusList = "BattleMenuAnomallyStatusList";
	public static string BattleMenuChangingStatusList = "BattleMenuChangingStatusList";
	public static string BattleMenuSpecialSkillList = "BattleMenuSpecialSkillList";

	/// <summary>戦闘中メニューダイアログ</summary>
	public static string GiveUpTitleTreasure = "GiveUpTitleTreasure";
	/// <summary>
	/// The give-up dialog titles come in three variants, Treasure, Zeni and Point. They share a
	/// single main message key and a single confirmation key.
	/// </summary>
	public static string GiveUpTitleZeni = "GiveUpTitleZeni";
	public static string GiveUpTitlePoint = "GiveUpTitlePoint";
	public static string GiveUpMainMessage = "GiveUpMainMessage";
	public static string GiveUpConfirmMessage = "GiveUpConfirmMessage";

	/// 最終ログイン日時
	public static string LastLoginOneSecondAgo = "LastLoginOneSecondAgo";
	/// <summary>
	/// Last-login keys form six pairs: seconds, minutes, hours, days, months and years. Each pair
	/// has one singular-form key and one plural-form key; for days the singular is
	/// LastLoginYesterday and for months it is LastLoginLastMonth. Choosing which key fits an
	/// elapsed time happens outside this class.
	/// </summary>
	public static string LastLoginSecondsAgo = "LastLoginSecondsAgo";
	public static string LastLoginOneMinuteAgo = "LastLoginOneMinuteAgo";
	public static string LastLoginMinutesAgo = "LastLoginMinutesAgo";
	public static string LastLoginOneHourAgo = "LastLoginOneHourAgo";
	public static string LastLoginHoursAgo = "LastLoginHoursAgo";
	public static string LastLoginYesterday = "LastLoginYesterday";
	public static string LastLoginDaysAgo = "LastLoginDaysAgo";
	public static string LastLoginLastMonth = "LastLoginLastMonth";
	public static string LastLoginMonthsAgo = "LastLoginMonthsAgo";
	public static string LastLoginOneYearAgo = "LastLoginOneYearAgo";
	public static string LastLoginYearsAgo = "LastLoginYearsAgo";

	/// <summary>エラーメッセージダイアログ</summary>
	public static string ErrorTitle = "ErrorTitle";
	/// <summary>
	/// Error-dialog keys start with a general title and a network-specific title/content pair. The
	/// ErrorMessage keys that follow are each a separate string per failure case.
	/// </summary>
	public static string NetworkErrorTitle = "NetworkErrorTitle";
	public static string NetworkErrorContent = "NetworkErrorContent";
	public static string ErrorMessageUnknown = "ErrorMessageUnknown";
	public static string ErrorMessageCommunication = "ErrorMessageCommunication";
	public static string ErrorMessageFriendSearching = "ErrorMessageFriendSearching";
	public static string ErrorMessageFriendRequestAccept = "ErrorMessageFriendRequestAccept";
	public static string ErrorMessageFriendRequestCancelled = "ErrorMessageFriendRequestCancelled";
	public static string ErrorMessagePartyCostOver = "ErrorMessagePartyCostOver";
	/// <summary>
	/// This key string repeats the field name exactly, including its spelling, so the data entry
	/// must match it.
	/// </summary>
	public static string ErrorMassageCannotLeaderChangeOrPlaceSetting = "ErrorMassageCannotLeaderChangeOrPlaceSetting";
	public static string ErrorMessageBattleStartPartyInvalid = "ErrorMessageBattleStartPartyInvalid";
	public static string ErrorMessageEventTimeOutCommon = "ErrorMessageEventTimeOutCommon";
	public static string ErrorMessageEventTimeOutQuest = "ErrorMessageEventTimeOutQuest";
	public static string ErrorMessageEventTimeOutGacha = "ErrorMessageEventTimeOutGacha";
	/// <summary>
	/// The keys from here to ErrorMessageTimeOut cover device identification, two reboot cases, and
	/// time-out. Each is looked up independently.
	/// </summary>
	public static string ErrorMessageVerifyUdid = "ErrorMessageVerifyUdid";
	public static string ErrorMessageRebootClient = "ErrorMessageRebootClient";
	public static string ErrorMessageRebootNetwork = "ErrorMessageRebootNetwork";
	public static string ErrorMessageTimeOut = "ErrorMessageTimeOut";

	/// <summary>エラーメッセージ定数（クライアント側で実装するエラー系のみ追加する）</summary>
	public static string DistributionTime = "DistributionTime";
	/// <summary>
	/// These keys sit under the client-side error heading. The last two differ only in base versus
	/// material.
	/// </summary>
	public static string HaveMoneyShortage = "HaveMoneyShortage";
	public static string NotSelectedBase = "NotSelectedBase";
	public static string NotSelectedMaterial = "NotSelectedMaterial";

	/// 所持金
	public static string Zeni = "Zeni";
	/// <summary>
	/// Three currency keys share one group: Zeni, Diamond and FriendPoint. Their strings are the
	/// bare field names, with no prefix.
	/// </summary>
	public static string Diamond = "Diamond";
	public static string FriendPoint = "FriendPoint";

	/// <summary>戦闘初回クリアステージ名</summary>
	public static string StageFirstClearStageName = "StageFirstClearStageName";

	/// <summary>戦闘初回クリアエリア名</summary>
	public static string AreaCompleteAreaName = "AreaCompleteAreaName";

	/// <summary>進化時説明文</summary>
	public static string EvolutionDescriptionDefault = "EvolutionDescriptionDefault";

	/// <summary>進化時レベルマックス以上に進化する文</summary>
	public static string EvolutionDescriptionLevelMaxOver = "EvolutionDescriptionLevelMaxOver";

	/// <summary>進化警告文</summary>
	public static string EvolutionWarningNotEnoughLevel = "EvolutionWarningNotEnoughLevel";
	/// <summary>
	/// The evolution warnings come in three variants, for level, zeni and material. Each is a
	/// separate key, not a format applied to one shared string.
	/// </summary>
	public static string EvolutionWarningNotEnoughZeni = "EvolutionWarningNotEnoughZeni";
	public static string EvolutionWarningNotEnoughMaterial = "EvolutionWarningNotEnoughMaterial";

	/// <summary>イベント遷移時メッセージ固定タイトル</summary>
	public static string EventStageRequestTitle = "ErrorMessageEventStageRequestTitle";

	/// <summary>イベント遷移時メッセージ</summary>
	public static string EventStageRequest = "ErrorMessageEventStageRequest";

	// ******************************************

	// お知らせダイアログ(ホーム・ガチャ画面)
	public static string AnnouncementsTitleHome = "AnnouncementsTitleHome";
	/// <summary>
	/// The announcement dialog has three title variants, Home, Top and ReceivedGift.
	/// AnnouncementLimitText is a separate key kept in the same group.
	/// </summary>
	public static string AnnouncementsTitleTop = "AnnouncementsTitleTop";
	public static string AnnouncementsTitleReceivedGift = "AnnouncementsTitleReceivedGift";

	public static string AnnouncementLimitText = "AnnouncementLimitText";

	// =========================================
	// 特殊効果ダイアログ
	public static string Poison = "Poison";
	/// <summary>
	/// These special-effect keys share words with several BattleActionAilment keys further down,
	/// such as Poison and Sealing, but they are distinct strings. Editing one entry leaves the
	/// other unchanged.
	/// </summary>
	public static string Sealing = "Sealing";
	public static string Curse = "Curse";
	public static string IceFreezing = "IceFreezing";
	public static string Blessing = "Blessing";
	public static string Vitality = "Vitality";
	public static string Penetrate = "Penetrate";
	public static string Metalized = "Metalized";
	public static string Invincible = "Invincible";
	/// <summary>
	/// These last two keys in the special-effect group do not follow the single-word pattern of the
	/// ones above; like every key in the group, each value still equals its field name.
	/// </summary>
	public static string AddStunTurn = "AddStunTurn";
	public static string HealthTurnInfinity = "HealthTurnInfinity";

	// =========================================
	// 引継ぎパスワード設定画面(設定タブ)
	public static string PasswordSettingTitle = "PasswordSettingTitle";
	/// <summary>
	/// The password setting screen uses three keys: title, description and warning.
	/// </summary>
	public static string PasswordSettingDescription = "PasswordSettingDescription";
	public static string PasswordSettingWarning = "PasswordSettingWarning";

	// =========================================
	// プロフィールダイアログ
	public static string UserProfileView = "UserProfileView";

	// =========================================
	// ヘルプダイアログ
	public static string HelpView = "HelpView";

	// =========================================
	// クレジットダイアログ
	public static string CreatorCreditView = "CreatorCreditView";

	// =========================================
	// マルチプレイメッセージ
	// クエスト募集
	public static string MultiPlayQuest = "MultiPlayQuest";

	// 対戦募集
	public static string MultiPlayBattle = "MultiPlayBattle";

	// 参加時メッセージ
	public static string MultiPlayMessageJoinRoom = "MultiPlayMessageJoinRoom";

	// ホストが部屋をたてなおした時のメッセージ
	public static string MultiPlayMessageOwnerDestroyedRoom = "MultiPlayMessageOwnerDestroyedRoom";

	// 準備完了
	public static string MultiPlayStatusPrepared = "MultiPlayStatusPrepared";

	// 準備解除
	public static string MultiPlayStatusPreparedRelease = "MultiPlayStatusPreparedRelease";

	// 参加失敗メッセージ
	public static string MultiPlayErrorJoinRoom = "MultiPlayErrorJoinRoom";

	// 戦闘開始失敗メッセージ
	public static string MultiPlayErrorStartBattle = "MultiPlayErrorStartBattle";

	// 部屋が終了するメッセージ
	public static string MultiPlayRoomExitConfirm = "MultiPlayRoomExitConfirm";

	// 戦闘部屋画面の募集主の戦闘開始ボタン
	public static string MultiPlayStartButtonHost = "MultiPlayStartButtonHost";

	// 戦闘部屋画面の参加者の準備完了ボタン
	public static string MultiPlayStartButtonGuest = "MultiPlayStartButtonGuest";

	// 戦闘画面の募集主の終了ボタン
	public static string MultiBattleStartButtonHost = "MultiBattleStartButtonHost";

	// 戦闘画面の参加者の準備完了ボタン
	public static string MultiBattleStartButtonGuest = "MultiBattleStartButtonGuest";

	// =========================================
	// ログインボーナス
	public static string LoginBonusPageTitle = "LoginBonusPageTitle";
	public static string LoginBonusNextDayItemGuid = "LoginBonusNextDayItemGuid";		// 翌日以降の付与アイテムページ付与告知
	public static string LoginBonusMultiDayItemGuid = "LoginBonusMultiDayItemGuid";		// 複数日以降の付与アイテムページ退去告知
	public static string LoginBonusLastItemGuid = "LoginBonusLastItemGuid";				// 最終日以降の付与アイテムページ退去告知

	// キャンペーンログインボーナス
	public static string CampaignLoginBonusPageTitle = "CampaignLoginBonusPageTitle";

	// =========================================
	// ストア
	// 特商法
	public static string SpecifiedCommercialTransactions = "SpecifiedCommercialTransactions";
	// キャラクター
	public static string ExtendCharacterMaxOverTitle = "ExtendCharacterMaxOverTitle";
	/// <summary>
	/// The character-extension keys start with a MaxOver title/detail pair. They are followed by a
	/// Title, ConfirmDetail and ResultDetail triple, a pattern the action-recovery and
	/// battle-recovery groups below repeat.
	/// </summary>
	public static string ExtendCharacterMaxOverDetail = "ExtendCharacterMaxOverDetail";
	public static string ExtendCharacterTitle = "ExtendCharacterTitle";
	public static string ExtendCharacterConfirmDetail = "ExtendCharacterConfirmDetail";
   	public static string ExtendCharacterResultDetail = "ExtendCharacterResultDetail";
	// 行動力
	public static string ActionRecoverTitle = "ActionRecoverTitle";
	/// <summary>
	/// This follows the same Title, ConfirmDetail, ResultDetail order as the character-extension
	/// and battle-recovery groups.
	/// </summary>
	public static string ActionRecoverConfirmDetail = "ActionRecoverConfirmDetail";
	public static string ActionRecoverResultDetail = "ActionRecoverResultDetail";
	// バトルポイント
	public static string BattleRecoverTitle = "BattleRecoverTitle";
	public static string BattleRecoverConfirmDetail = "BattleRecoverConfirmDetail";
	public static string BattleRecoverResultDetail = "BattleRecoverResultDetail";
	// API Error文
	public static string ShopApiErrorTitle = "ShopApiErrorTitle";
	/// <summary>
	/// The shop API error uses a title/detail pair, like the diamond-shortage keys that follow.
	/// </summary>
	public static string ShopApiErrorDetail = "ShopApiErrorDetail";
	// ダイヤ不足通知
	public static string ShortageDiamondTitle = "ShortageDiamondTitle";
	public static string ShortageDiamondDetail = "ShortageDiamondDetail";
	/// ダイヤ購入
	public static string DiamondPurchase = "DiamondPurchase";
	public static string DiamondPurchaseComplete = "DiamondPurchaseComplete";
	/// <summary>
	/// The key string equals the field name exactly, so the data entry must use this same spelling.
	/// </summary>
	public static string DiamondPurchaseCansel = "DiamondPurchaseCansel";
	public static string DiamondPurchaseCanNotBuy = "DiamondPurchaseCanNotBuy";
	// ダイヤ復元
	public static string DiamondRestoreComplete = "DiamondRestoreComplete";
	// ダイヤ内訳
	public static string PossessionContentofDiamond = "PossessionContentofDiamond";
	/// <summary>
	/// The diamond breakdown keys are listed in one group: a heading, purchased and free amounts, a
	/// consumption-order note, and a generic Count key.
	/// </summary>
	public static string YourPoossessionDiamondBreakDownOfIsAsFollows = "YourPoossessionDiamondBreakDownOfIsAsFollows";
	public static string PurchaseWorth = "PurchaseWorth";
	public static string FreeDistributionAmount = "FreeDistributionAmount";
	public static string DiamondIsConsumedFromThePurchaseWorth = "DiamondIsConsumedFromThePurchaseWorth";
	/// <summary>
	/// Count is a short generic key kept in the diamond-breakdown group. Its string is just the
	/// field name, so any other data entry named Count would collide with it.
	/// </summary>
	public static string Count = "Count";

	// =========================================
	// ホーム・その他
	// 地区選択画面文言
	public static string PrefecturePlaza = "PrefecturePlaza";
	/// <summary>
	/// The bulletin board has three keys: question, chat and recruiting. They sit beside the
	/// prefecture plaza key.
	/// </summary>
	public static string BulletinBoardQuestion = "BulletinBoardQuestion";
	public static string BulletinBoardChat = "BulletinBoardChat";
	public static string BulletinBoardRecruiting = "BulletinBoardRecruiting";

	public static string PrefectureRanking = "PrefectureRanking";
	/// <summary>
	/// Ranking rewards are split into prefecture and contribution keys, followed by a
	/// degree-of-contribution key.
	/// </summary>
	public static string PrefectureRankingReward = "PrefectureRankingReward";
	public static string ContributionRankingReward = "ContributionRankingReward";
	public static string DegreeOfContribution = "DegreeOfContribution";

	public static string PrefectureStrongestCharacter = "PrefectureStrongestCharacter";
	/// <summary>
	/// OutsideTheRange sits between the strongest-character key and the plaza rank key, with no
	/// prefix.
	/// </summary>
	public static string OutsideTheRange = "OutsideTheRange";
	public static string PrefecturePlazaRank = "PrefecturePlazaRank";

	public static string PrefectureRankCutInTitle = "PrefectureRankCutInTitle";
	public static string PrefectureRank = "PrefectureRank";
	/// <summary>
	/// The training ranking view key ends the ranking group, after the rank cut-in title and rank
	/// keys.
	/// </summary>
	public static string TrainingRankingView = "TrainingRankingView";

	/// <summary>強制アップデートダイアログ</summary>
	public static string ForceUpdateTitle = "ForceUpdateTitle";
	/// <summary>
	/// The force-update dialog has a title and a message key. The maintenance dialog below has only
	/// a title key.
	/// </summary>
	public static string ForceUpdateMessage = "ForceUpdateMessage";

	/// <summary>メンテナンスダイアログ</summary>
	public static string MaintenanceTitle = "MaintenanceTitle";

	/// 魂共鳴（合体進化）ダイアログ
	public static string SoulResonanceBonusReward = "SoulResonanceBonusReward";
	/// <summary>
	/// Soul resonance has one reward key and two description keys, the second marked with a Second
	/// suffix.
	/// </summary>
	public static string SoulResonanceBonusRewardDescription = "SoulResonanceBonusRewardDescription";
	public static string SoulResonanceBonusRewardDescriptionSecond = "SoulResonanceBonusRewardDescriptionSecond";

	public static string MultiItemsContent = "MultiItemsContent";
	/// <summary>
	/// The matching dialog text comes in two keys, Former and Latter, next to a general multi-items
	/// key.
	/// </summary>
	public static string MatchingDialogFormer = "MatchingDialogFormer";
	public static string MatchingDialogLatter = "MatchingDialogLatter";

	/// 各種報告、お問い合わせ用キー
	public static string InquirySubject = "InquirySubject";
	/// <summary>
	/// The inquiry subject has one base key and three category keys. The UserInfo keys after it
	/// cover ID, version, OS version, device name, body and name.
	/// </summary>
	public static string InquirySubject_CategoryDiaBuy = "InquirySubject_CategoryDiaBuy";
	public static string InquirySubject_CategoryGameDemand = "InquirySubject_CategoryGameDemand";
	public static string InquirySubject_CategoryOthers = "InquirySubject_CategoryOthers";
	public static string UserInfo_ID = "UserInfo_ID";
	public static string UserInfo_Version = "UserInfo_Version";
	public static string UserInfo_OSVersion = "UserInfo_OSVersion";
	public static string UserInfo_DeviceName = "UserInfo_DeviceName";
	public static string UserInfo_Body = "UserInfo_Body";
	public static string UserInfo_Name = "UserInfo_Name";

	/// キャラストーリー　都道府県狂種
	public static string CharacterEventRewardTitle = "CharacterEventRewardTitle";
	/// <summary>
	/// The character event reward title has a plain key and an All variant.
	/// </summary>
	public static string CharacterEventRewardTitleAll = "CharacterEventRewardTitleAll";

	/// 編成画面
	public static string UnitPositionEditSave = "UnitPositionEditSave";

	/// <summary>
	/// 友達紹介
	/// </summary>
	public static string FriendInvitationNumber = "FriendInvitationNumber";
	/// <summary>
	/// The friend invitation group has one success key and two input-code error keys, for an empty
	/// code and for the user's own code.
	/// </summary>
	public static string SuccessInputCodeSend = "SuccessInputCodeSend";	
	public static string ErrorInputCodeEmpty = "ErrorInputCodeEmpty";
	public static string ErrorInputCodeFriendMyself = "ErrorInputCodeFriendMyself";

	/// <summary>
	/// 引き継ぎ
	/// </summary>
	public static string TakeoverKeyCreateComplete = "TakeoverKeyCreateComplete";
	/// <summary>
	/// The takeover keys cover completion of creating and changing a key, plus takeover completion
	/// and conflict. Then come the edit and post words and two button titles.
	/// </summary>
	public static string TakeoverKeyChangeComplete = "TakeoverKeyChangeComplete";
	public static string TakeoverComplete = "TakeoverComplete";
	public static string TakeoverConflict = "TakeoverConflict";
	public static string TakeoverForEditWord = "TakeoverForEditWord";
	public static string TakeoverForPost = "TakeoverForPost";
	public static string TakeoverSendButtonTitle = "TakeoverSendButtonTitle";
	public static string TakeoverChangeButtonTitle = "TakeoverChangeButtonTitle";
	/// <summary>
	/// Default menu and title keys come in passcode and password variants, so each of the two has a
	/// menu key and a title key.
	/// </summary>
	public static string TakeoverPasscodeDefaultMenu = "TakeoverPasscodeDefaultMenu";
	public static string TakeoverPasswordDefaultMenu = "TakeoverPasswordDefaultMenu";
	public static string TakeoverPasscodeDefaultTitle = "TakeoverPasscodeDefaultTitle";
	public static string TakeoverPasswordDefaultTitle = "TakeoverPasswordDefaultTitle";

	/// <summary>
	/// レア度5、6表示ダイアログ
	/// </summary>
	public static string RareCharacterDialogTitleComposition = "RareCharacterDialogTitleComposition";
	/// <summary>
	/// The rare character dialog has three title keys, for composition, evolution and sale. It has
	/// two body keys, for material and for sale.
	/// </summary>
	public static string RareCharacterDialogTitleEvolution = "RareCharacterDialogTitleEvolution";
	public static string RareCharacterDialogTitleSale = "RareCharacterDialogTitleSale";
	public static string RareCharacterDialogMaterialText = "RareCharacterDialogMaterialText";
	public static string RareCharacterDialogSaleText = "RareCharacterDialogSaleText";

	/// <summary>
	/// キャンペーン系文言
	/// </summary>
	public static string CampaignTextSmall = "CampaignTextSmall";
	/// <summary>
	/// Campaign keys have one small-text key, then medium-text keys, each named with the same
	/// Midium prefix plus a campaign type.
	/// </summary>
	public static string CampaignTextMidiumActionPointDown = "CampaignTextMidiumActionPointDown";
	public static string CampaignTextMidiumDiamondAppend = "CampaignTextMidiumDiamondAppend";
	public static string CampaignTextMidiumCompositionGreatSuccess = "CampaignTextMidiumCompositionGreatSuccess";
	public static string CampaignTextMidiumSpecialSkillLevelRateUp = "CampaignTextMidiumSpecialSkillLevelRateUp";
	public static string CampaignTextMidiumDailyEventOpen = "CampaignTextMidiumDailyEventOpen";
	public static string CampaignTextMidiumFriendPointUp = "CampaignTextMidiumFriendPointUp";

	/// <summary>
	/// These two keys form a pair for remaining days: a plural form and a last-day form.
	/// </summary>
	public static string CampaignTextAddLestDays = "CampaignTextAddLestDays";
	public static string CampaignTextAddLastDay = "CampaignTextAddLastDay";

	/// ユーザーID及び引き継ぎキーのコピー
	public static string UserIdCopyTitle = "UserIdCopyTitle";
	/// <summary>
	/// User ID copy uses a title key and a confirmation key.
	/// </summary>
	public static string UserIdCopyConfirm = "UserIdCopyConfirm";

	/// <summary>編成画面ユニット編集画面系警告文言/// </summary>
	public static string UnitCountOverDialogCaption = "UnitCountOverDialogCaption";
	/// <summary>
	/// The unit-edit warnings start with a unit count caption. They are followed by leader skill
	/// keys that separate a missing leader skill, no-move cases and missing-helper cases for quest
	/// and battle.
	/// </summary>
	public static string NotLeaderSkill = "NotLeaderSkill";
	public static string LeaderSkillNotMoveNoFriend = "LeaderSkillNotMoveNoFriend";
	public static string LeaderSkillNotMoveVs = "LeaderSkillNotMoveVs";
	public static string LeaderSkillNoHelperQuest = "LeaderSkillNoHelperQuest";
	public static string LeaderSkillNoHelperBattle = "LeaderSkillNoHelperBattle";
	
	/// <summary>戦闘異常内容</summary>
	public static string BattleActionOwnAreaHeal = "BattleActionOwnAreaHeal";
	/// <summary>
	/// The battle-action keys fall into groups by prefix after BattleAction: HPChange, NoOp,
	/// EveryTurn, Buff, Debuff, Ailment, Combo, SkillAll and GimmickBreak, with Smash and
	/// ReviveBlessing as standalone keys.
	/// </summary>
	public static string BattleActionHPChangeDamage = "BattleActionHPChangeDamage";
	public static string BattleActionHPChangeHeal = "BattleActionHPChangeHeal";
	public static string BattleActionHPChangeVitality = "BattleActionHPChangeVitality";
	public static string BattleActionNoOpTaunt = "BattleActionNoOpTaunt";
	public static string BattleActionEveryTurnDamage = "BattleActionEveryTurnDamage";
	/// <summary>
	/// Buff keys cover six stats: Attack, CastleAttack, Defence, Move, DamageUp and DamageDown. The
	/// Debuff keys below list the same six in the same order.
	/// </summary>
	public static string BattleActionBuffAttack = "BattleActionBuffAttack";
	public static string BattleActionBuffCastleAttack = "BattleActionBuffCastleAttack";
	public static string BattleActionBuffDefence = "BattleActionBuffDefence";
	public static string BattleActionBuffMove = "BattleActionBuffMove";
	public static string BattleActionBuffDamageUp = "BattleActionBuffDamageUp";
	public static string BattleActionBuffDamageDown = "BattleActionBuffDamageDown";
	/// <summary>
	/// This mirrors the Buff group one for one, so adding a stat to one side usually calls for a
	/// matching key on the other.
	/// </summary>
	public static string BattleActionDebuffAttack = "BattleActionDebuffAttack";
	public static string BattleActionDebuffCastleAttack = "BattleActionDebuffCastleAttack";
	public static string BattleActionDebuffDefence = "BattleActionDebuffDefence";
	public static string BattleActionDebuffMove = "BattleActionDebuffMove";
	public static string BattleActionDebuffDamageUp = "BattleActionDebuffDamageUp";
	public static string BattleActionDebuffDamageDown = "BattleActionDebuffDamageDown";
	/// <summary>
	/// Each ailment key is a separate string from the similarly named special-effect key above.
	/// Both sets have to be kept in data independently.
	/// </summary>
	public static string BattleActionAilmentPoison = "BattleActionAilmentPoison";
	public static string BattleActionAilmentCurse = "BattleActionAilmentCurse";
	public static string BattleActionAilmentBlessing = "BattleActionAilmentBlessing";
	public static string BattleActionAilmentCounter = "BattleActionAilmentCounter";
	public static string BattleActionAilmentSealing = "BattleActionAilmentSealing";
	public static string BattleActionAilmentIceFreezing = "BattleActionAilmentIceFreezing";
	public static string BattleActionAilmentInvincible = "BattleActionAilmentInvincible";
	public static string BattleActionAilmentVitality = "BattleActionAilmentVitality";
	public static string BattleActionAilmentTaunt = "BattleActionAilmentTaunt";
	public static string BattleActionAilmentMetalized = "BattleActionAilmentMetalized";
	/// <summary>
	/// Metalized and Penetrate each have a second, longer-named variant next to the base key. They
	/// are separate strings, not suffixes added at run time.
	/// </summary>
	public static string BattleActionAilmentMetalizedSpecialEnemy = "BattleActionAilmentMetalizedSpecialEnemy";
	public static string BattleActionAilmentPenetrate = "BattleActionAilmentPenetrate";
	public static string BattleActionAilmentPenetratePermanence = "BattleActionAilmentPenetratePermanence";
	public static string BattleActionAilmentCommonAction = "BattleActionAilmentCommonAction";
	/// <summary>
	/// Combo keys exist only for 3, 5 and 10 hits, so a hit count without its own key has no combo
	/// string here.
	/// </summary>
	public static string BattleActionCombo3Hit = "BattleActionCombo3Hit";
	public static string BattleActionCombo5Hit = "BattleActionCombo5Hit";
	public static string BattleActionCombo10Hit = "BattleActionCombo10Hit";
	public static string BattleActionSkillAllEffect = "BattleActionSkillAllEffect";
	public static string BattleActionSkillAllDamage = "BattleActionSkillAllDamage";
	public static string BattleActionSkillAllHeal = "BattleActionSkillAllHeal";
	/// <summary>
	/// The gimmick break keys are one per object: grass, fence, fire fence, wood box and mine.
	/// </summary>
	public static string BattleActionGimmickBreakGrass = "BattleActionGimmickBreakGrass";
	public static string BattleActionGimmickBreakFence = "BattleActionGimmickBreakFence";
	public static string BattleActionGimmickBreakFireFence = "BattleActionGimmickBreakFireFence";
	public static string BattleActionGimmickBreakWoodBox = "BattleActionGimmickBreakWoodBox";
	public static string BattleActionGimmickBreakMine = "BattleActionGimmickBreakMine";
	public static string BattleActionSmash = "BattleActionSmash";
	public static string BattleActionReviveBlessing = "BattleActionReviveBlessing";

	/// <summary>戦闘切断文言</summary>
	public static string BattleDisconnectHostGiveupQuest = "BattleDisconnectHostGiveupQuest";
	/// <summary>
	/// The disconnect keys split quest from versus play. In versus, they also split the player's
	/// own host from the opposing host, each with give-up and connect variants.
	/// </summary>
	public static string BattleDisconnectHostConnectQuest = "BattleDisconnectHostConnectQuest";
	public static string BattleDisconnectOwnHostGiveupVs = "BattleDisconnectOwnHostGiveupVs";
	public static string BattleDisconnectOwnHostConnectVs = "BattleDisconnectOwnHostConnectVs";
	public static string BattleDisconnectAntiHostGiveupVs = "BattleDisconnectAntiHostGiveupVs";
	public static string BattleDisconnectAntiHostConnectVs = "BattleDisconnectAntiHostConnectVs";
	public static string BattleDisconnectGuestGiveup = "BattleDisconnectGuestGiveup";
	/// <summary>
	/// The InitialConnect variants exist only for versus play, again split into own host and
	/// opposing host.
	/// </summary>
	public static string BattleDisconnectOwnHostInitialConnectVs = "BattleDisconnectOwnHostInitialConnectVs";
	public static string BattleDisconnectAntiHostInitialConnectVs = "BattleDisconnectAntiHostInitialConnectVs";

	/// チュートリアル文言
	// 05
	public static string TutorialSelectPrefectureAndUnit = "TutorialSelectPrefectureAndUnit";
	/// <summary>
	/// The tutorial keys here include two player-name validation messages, one for an empty name
	/// and one for an incorrect name.
	/// </summary>
	public static string TutorialPlayerNameEmpty = "TutorialPlayerNameEmpty";
	public static string TutorialPlayerNameIncorrect = "TutorialPlayerNameIncorrect";

	// 15
	public static string Tutorial05First = "Tutorial05First";
	/// <summary>
	/// Three keys with ordinal suffixes, First, Second and Third, that share one prefix.
	/// </summary>
	public static string Tutorial05Second = "Tutorial05Second";
	public static string Tutorial05Third = "Tutorial05Third";

	// 20
	public static string TutorialGameOverQuestContinue = "TutorialGameOverQuestContinue";

	/// カットイン演出表示文言
	public static string CutinContentTitle = "CutinContentTitle";
	/// <summary>
	/// Cut-in keys have one title and six toggles: turn, special skill, dead, revive, player and
	/// enemy.
	/// </summary>
	public static string CutinToggleTurn = "CutinToggleTurn";
	public static string CutinToggleSpecialSkill = "CutinToggleSpecialSkill";
	public static string CutinToggleDead = "CutinToggleDead";
	public static string CutinToggleRevive = "CutinToggleRevive";
	public static string CutinTogglePlayer = "CutinTogglePlayer";
	public static string CutinToggleEnemy = "CutinToggleEnemy";
	
	/// 戦闘中断演出文言
	public static string MaxActionPointLessMessage = "MaxActionPointLessMessage";
	/// <summary>
	/// Action point shortage has two keys, one with a Max prefix. Battle point shortage has one.
	/// </summary>
	public static string ActionPointLessMessage = "ActionPointLessMessage";
	public static string BattlePointLessMessage = "BattlePointLessMessage";
	public static string PreloadingDownloadCounting = "PreloadingDownloadCounting";
	public static string QuestContinueConfirmMessage = "QuestContinueConfirmMessage";
	/// <summary>
	/// The continue group has a confirmation key and a not-enough-diamond key. The resumption keys
	/// follow it.
	/// </summary>
	public static string QuestContinueDiamondNotEnoughMessage = "QuestContinueDiamondNotEnoughMessage";
	public static string QuestStopDataResumption = "QuestStopDataResumption";
	public static string ResumptionConfirm = "ResumptionConfirm";
	public static string InterruptRequiredHPNotEnoughMessage = "InterruptRequiredHPNotEnoughMessage";
	public static string GameOverLimitTurnMessage = "GameOverLimitTurnMessage";
	/// <summary>
	/// This key is the last message in the interruption group, after the game-over limit-turn
	/// message.
	/// </summary>
	public static string WaitingHostChoiceForGameOverMessage = "WaitingHostChoiceForGameOverMessage";

	/// 友情キャラロック
	public static string CharacterLock = "CharacterLock";
	/// <summary>
	/// The character lock keys come as a lock/unlock pair.
	/// </summary>
	public static string CharacterUnLock = "CharacterUnLock";
	
	/// 絆レベル
	public static string BondLevel = "BondLevel";
	
	/// バトルランク
	public static string BattleRank = "BattleRank";

	/// スコアアタック
	public static string ScoreAttackEventHomeDescription = "ScoreAttackEventHomeDescription";
	/// <summary>
	/// The score attack keys cover a home description, a result title, a total and a point unit.
	/// </summary>
	public static string ScoreAttackEventResultTitle = "ScoreAttackEventResultTitle";
	public static string ScoreAttackEventTotalPoint = "ScoreAttackEventTotalPoint";
	public static string ScoreAttackEventPointUnit = "ScoreAttackEventPointUnit";
	public static string ScoreAttackEventNoDeadBonus = "ScoreAttackEventNoDeadBonus";
	/// <summary>
	/// The bonus keys cover no deaths, win steps, total overkill damage and total multi-kill, each
	/// a separate string.
	/// </summary>
	public static string ScoreAttackEventWinStepBonus = "ScoreAttackEventWinStepBonus";
	public static string ScoreAttackEventTotalOverKillDamageBonus = "ScoreAttackEventTotalOverKillDamageBonus";
	public static string ScoreAttackEventTotalMultiKillBonus = "ScoreAttackEventTotalMultiKillBonus";
	public static string ScoreAttackEventRewardGetMessage = "ScoreAttackEventRewardGetMessage";
	/// <summary>
	/// The fame keys come as a pair, one for fame gained and one for total fame, and close the
	/// class.
	/// </summary>
	public static string ScoreAttackEventGetFame = "ScoreAttackEventGetFame";
	public static string ScoreAttackEventTotalFame = "ScoreAttackEventTotalFame";
}
