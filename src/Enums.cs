// The game's enums for the menu flow, the tutorial and the master data. Where an array or a
// master id is indexed by the value, the order follows that array or id.

/// <summary>
/// Quest play mode chosen in the quest mode select view.
/// </summary>
public enum QuestMode
{
	Solo,
	Multi,
}

/// <summary>
/// Root tabs of the menu scene, in footer order.
/// </summary>
public enum RootMenuState
{
	None,
	Home,
	QuestSelect,
	Character,
	Gacha,
	OtherMenu,
}

/// <summary>
/// How the player enters a multi room: a new room, joining one, and the role inside it.
/// </summary>
public enum RoomMode
{
	New,
	Join,
	Host,
	Visitor,
}

/// <summary>
/// The view the menu scene opens first.
/// </summary>
public enum MenuInitView
{
	Default,
	MultiPlayer,
	GachaDiamond,
	GachaFriend,
	GachaLimited,
	GachaTicket,
}

/// <summary>
/// Help page anchors; the order is that of the array in HelpUrlListExt.GetUrlName.
/// </summary>
public enum HelpUrlList
{
	Misson,
	Quest,
	RecruitPass,
	Supporter,
	Strengthen,
	Evolve,
	Party,
	FirstPosition,
	Sell,
	Gacha,
	Board,
	PrefectureRanking,
	Contribution,
	Battle,
	BattleRanking,
	BattleRank,
	NationalBattle,
	FriendBattle,
	HelperBattle,
	NationalRecruitPass,
	FriendRecruitPass,
	Friend,
	Comment,
	GrowthRanking,
	DataTransfer,
	FriendInvite,
	ScoreAttackEventMain,
	BondLevel,
	DefaultUrl,
}

/// <summary>
/// Which recruit-pass help page the entry condition dialog links to.
/// </summary>
public enum HelpUrlParamType
{
	DEFAULT,
	RecruitPass,
	NationalRecruitPass,
	FriendRecruitPass,
}

/// <summary>
/// Tutorial views in the order of their prefabs ("Tutorial_01" onwards, TutorialViewListExt).
/// </summary>
public enum TutorialViewList
{
	SlideShow,
	AreaSelect,
	PrefectureSelect,
	LeaderSelect,
	SelectionComplete,
	GachaFocus,
	GachaPage,
}

/// <summary>
/// Description textures, in the order of TutorialTextureListExt.GetTextureName.
/// </summary>
public enum TutorialTextureList
{
	AttackTexture,
	SpecialSkillTexture,
	ComboStopTexture,
	CastleGateTexture,
	UnitPositionEditTexture,
	PartyEditTexture,
	UnitCompositionTexture,
	UnitEvolutionTexture,
}

/// <summary>
/// Prefectures by master id: 1 to 47 in the usual order of Japan's prefectures.
/// </summary>
public enum Prefecture
{
	Invalid = 0,
	Hokkaido, Aomori, Iwate, Miyagi, Akita, Yamagata, Fukushima,
	Ibaraki, Tochigi, Gunma, Saitama, Chiba, Tokyo, Kanagawa,
	Nigata, Toyama, Ishikawa, Fukui, Yamanashi, Nagano, Gifu, Shizuoka, Aichi,
	Mie, Shiga, Kyoto, Osaka, Hyogo, Nara, Wakayama,
	Tottori, Shimane, Okayama, Hiroshima, Yamaguchi,
	Tokushima, Kagawa, Ehime, Kochi,
	Fukuoka, Saga, Nagasaki, Kumamoto, Oita, Miyazaki, Kagoshima, Okinawa,
}

/// <summary>
/// Prefecture regions by master id.
/// </summary>
public enum PrefectureRegion
{
	Hokkaido_Tohoku = 1,
	Kanto,
	Chubu,
	Kinki,
	Chugoku_Shikoku,
	Kyushu_Okinawa,
	Overseas,
	Independent,
}

/// <summary>
/// Character types by master id (実在, 特産, 神秘).
/// </summary>
public enum CharacterType
{
	Jitsuzai = 1,
	Tokusan,
	Shinpi,
}

/// <summary>
/// Character roles by part id; no part id is Invalid.
/// </summary>
public enum CharacterRole
{
	Invalid = 0,
	Attacker,
	Healer,
	Supporter,
}

/// <summary>
/// Character categories by master category id.
/// </summary>
public enum CharacterCategory
{
	Normal = 1,
	Evolution,
	StatusUp,
	Sell,
}

/// <summary>
/// Character subtypes by master id; the values are the master's ids and carry no names here.
/// </summary>
public enum CharacterSubtype
{
}

/// <summary>
/// Character list sort keys; _Max is the count. The sort dialog's buttons follow this order.
/// </summary>
public enum StatusSortMode
{
	Type,
	Prefectures,
	Level,
	Hp,
	Attack,
	Defence,
	Move,
	Rarity,
	GetOrder,
	Cost,
	_Max,
}

/// <summary>
/// Sort orders; button 0 of the sort dialog is Descending.
/// </summary>
public enum OrderSortMode
{
	Descending,
	Ascending,
	MyPrefectures,
	_Max,
}

/// <summary>
/// Friend list sort keys.
/// </summary>
public enum FriendStatusSortMode
{
	AddFriend,
	LastLogin,
	UserLevel,
	UserPrefecture,
	_Max,
}

/// <summary>
/// Whether locked characters are put first in the character list.
/// </summary>
public enum LockSortMode
{
	Off,
	On,
}

/// <summary>
/// Scroll behaviour of an InfiniteScrollBase list.
/// </summary>
public enum ScrollMode
{
	InfiniteMode,
	LimitedMode,
}

/// <summary>
/// Banner image families.
/// </summary>
public enum BannerType
{
	Gacha,
	Event,
}

/// <summary>
/// Where a banner leads, by link id; a banner with no link id is INVALID.
/// </summary>
public enum BannerLink
{
	INVALID = 0,
	Gacha,
	QuestSelect,
	Character,
	DiamondPurchase,
}

/// <summary>
/// How a gimmick wears out.
/// </summary>
public enum GimmickAgingType
{
	Invalid,
	DontVanish,
	HitAging,
	PassingAging,
	TurnAging,
}

/// <summary>
/// The reward kinds of a treasure box; the values match IconSlot.IconType.
/// </summary>
public enum TreasureType
{
	Character = IconSlot.IconType.Character,
	Item = IconSlot.IconType.Item,
	Zeni = IconSlot.IconType.Zeni,
}

/// <summary>
/// Stage event types by MstStageEvent.type_id (score attack is 5 in UserStagesModel, the
/// deposit event with bond levels 6 in QuestResultView).
/// </summary>
public enum MstStageEventTypeId
{
	ScoreAttack = 5,
	ドロップアイテム預かり = 6,
}
