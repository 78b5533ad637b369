/*
 * Wraps either a player-owned character or an enemy definition behind one read-only view, so
 * battle and menu code can ask for stats, skills and assets without checking which kind it holds.
 * Each constructor fills one of the two backing models plus the battle-only settings (role,
 * tactics, stun castle damage rate, buff, rewards). Every pass-through property routes through
 * isEnemyModel to pick a source. The icon loaders hand the matching model's coroutine to a
 * caller-supplied runner. The skill range loader polls the asset bundle callback and then keeps
 * the texture in a public field.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class Character
{
    /// <summary>
    /// Filled by the user-model and MstCharacter constructors; the enemy constructors leave it
    /// null, so user-branch reads need one of those constructors.
    /// </summary>
    public UserCharacterModel userCharacterModel;
    /// <summary>
    /// Filled by both enemy constructors; the properties only use it when its id is above zero.
    /// </summary>
    public MstCharacterEnemy enemyCharacterModel;

	/// <summary>
	/// Player characters always start on AutoPlay tactics, and take their role and the user-side
	/// stun rate from master data.
	/// </summary>
	public Character(UserCharacterModel model)
	{
		userCharacterModel = model;
        this.characterRole = model.mstCharacter.Role;
        this.stunCastleDamageRate = model.mstCharacter.mstCharacterRare.user_stun_castle_damage_hp_rate;
        tacticsCharacter = TacticsCharacter.AutoPlay;
	}

	/// <summary>
	/// Takes tactics and role as stored on the enemy master row and uses the enemy-side stun rate.
	/// </summary>
	public Character(MstCharacterEnemy model)
	{
		enemyCharacterModel = model;
        this.characterRole = model.role;
        this.tacticsCharacter = model.tacticsCharacter;
        this.initialBuffID = null;
        this.stunCastleDamageRate = model.mstCharacterRare.enemy_stun_castle_damage_hp_rate;
	}

	/// <summary>
	/// Builds a level-1 user model from master data. Role, tactics and stun rate are not set here,
	/// so they keep their field defaults: Attacker, Normal and 0.
	/// </summary>
	public Character(MstCharacter model)
	{
		userCharacterModel = UserCharacterModel.CreateCharacterForMstCharacter( model );
	}
    
    /// <summary>
    /// Places an enemy at a stage position. Fields the position leaves at their Invalid sentinel or
    /// null fall back to the enemy master row; the userIndex picks which reward entry applies.
    /// </summary>
    public Character(PositionModelForEnemy positionModel, int userIndex)
    {
        this.enemyCharacterModel = positionModel.mstCharacterEnemy;
        this.enemyBoss = positionModel.boss;
        this.enemyAce = positionModel.ace;
        this.enemyLeader = positionModel.leader;

        // Invalid means the position gives no override, so the enemy's own tactics are used.
        if ( positionModel.tacticsCharacter != TacticsCharacter.Invalid)
        {
            this.tacticsCharacter = positionModel.tacticsCharacter;
        }
        else
        {
            this.tacticsCharacter = this.enemyCharacterModel.tacticsCharacter;
        }

        if ( positionModel.characterRole != CharacterRole.Invalid )
        {
            this.characterRole = positionModel.characterRole;
        }
        else
        {
            this.characterRole = this.enemyCharacterModel.role;
        }

        // A rate set on the position wins; with none, the rare row's enemy rate applies.
        if ( positionModel.enemy_stun_castle_damage_hp_rate.HasValue )
        {
            if ( positionModel.enemy_stun_castle_damage_hp_rate.HasValue )
                this.stunCastleDamageRate = positionModel.enemy_stun_castle_damage_hp_rate.Value;
            else
                this.stunCastleDamageRate = enemyCharacterModel.mstCharacterRare.enemy_stun_castle_damage_hp_rate;       
        }
        else
        {
            this.stunCastleDamageRate = enemyCharacterModel.mstCharacterRare.enemy_stun_castle_damage_hp_rate;
        }

        this.initialBuffID = positionModel.initialBuffID;
        
        // With no reward for this user, zeni and battleTreasureBox stay null, which TreasureBox
        // and DropZeni read as nothing to drop.
        PositionRewardModel reward = positionModel.GetRewardModel(userIndex);
        if (reward != null)
        {
            this.battleTreasureBox = reward.mst_treasure_box;
            this.zeni = reward.zeni;
        }
    }

	/// <summary>
	/// An enemy model with id 0 or below counts as no enemy, and every property below then reads
	/// from userCharacterModel instead.
	/// </summary>
	public bool isEnemyModel{ get { if ( enemyCharacterModel != null && enemyCharacterModel.id > 0 ) return true; else return false; } }
	public string name { get { if ( isEnemyModel ) return enemyCharacterModel.name; else return userCharacterModel.mstCharacter.name; } }
    public string furigana { get { if ( isEnemyModel ) return enemyCharacterModel.furigana; else return userCharacterModel.mstCharacter.furigana; } }
	public int image_id	 { get { if ( isEnemyModel ) return enemyCharacterModel.image_id; else return userCharacterModel.mstCharacter.image_id;  } }
	public CharacterType type { get { if ( isEnemyModel ) return MstCharacterType.TypeIDToCharacterType( enemyCharacterModel.mst_character_type_id ); else return MstCharacterType.TypeIDToCharacterType( userCharacterModel.mstCharacter.mst_character_type_id ); } }
	public int rarity { get { if ( isEnemyModel ) return enemyCharacterModel.mst_character_rare_id; else return userCharacterModel.mstCharacter.mst_character_rare_id; } }
    public int respawn_turn { get { if ( isEnemyModel ) return enemyCharacterModel.respawn_turn; else return userCharacterModel.mstCharacter.respawn_turn; } }
    /// <summary>
    /// Enemies use their flat master stats, while user characters use base plus bonus totals from
    /// UserCharacterModel.
    /// </summary>
    public int maxHp { get { if ( isEnemyModel ) return enemyCharacterModel.hp; else return userCharacterModel.totalHp; } }
    public int attack { get { if ( isEnemyModel ) return enemyCharacterModel.attack; else return userCharacterModel.totalAttack; } }
    public int castleAttack { get { if ( isEnemyModel ) return enemyCharacterModel.castle_attack; else return userCharacterModel.totalCastleAttack; } }
    public int defense { get { if ( isEnemyModel ) return enemyCharacterModel.defense; else return userCharacterModel.totalDefense; } }
    public int move { get { if ( isEnemyModel ) return enemyCharacterModel.move; else return userCharacterModel.totalMove; } }
    public MstCharacterLeaderSkill mstLeaderSkill { get { if ( isEnemyModel ) return enemyCharacterModel.mstCharacterLeaderSkill; else return userCharacterModel.mstCharacter.mstCharacterLeaderSkill; } }
    public MstCharacterComboSkill mstComboSkill { get { if ( isEnemyModel ) return enemyCharacterModel.mstCharacterComboSkill; else return userCharacterModel.mstCharacter.mstCharacterComboSkill; } }
    public MstCharacterSpecialSkill mstSpecialSkill 
    { 
        get 
        { 
            if ( isEnemyModel )
            {
                if ( enemyCharacterModel == null ) return null;
                return enemyCharacterModel.mstCharacterSpecialSkill; 
            }
            
            if ( userCharacterModel.mstCharacter == null ) return null;

            return userCharacterModel.mstCharacter.mstCharacterSpecialSkill; 
        } 
    }
    
    /// <summary>
    /// Enemies are fixed at skill level 1; user characters report their stored level.
    /// </summary>
    public int specialSkillLevel
    {
        get
        {
            if ( isEnemyModel ) return 1;
            
            return userCharacterModel.special_skill_level;
        }
    }
    public float move_coefficient { get { if ( isEnemyModel ) return enemyCharacterModel.move_coefficient; else return userCharacterModel.mstCharacter.move_coefficient; } }
    /// <summary>
    /// Enemies have no level, lock or cost of their own, so these return 0 or false for them.
    /// </summary>
    public int level { get { if ( isEnemyModel ) return 0; else return userCharacterModel.level; } }
    public bool locked { get { if ( isEnemyModel ) return false; else return userCharacterModel.locked; } }
    public int cost { get { if ( isEnemyModel ) return 0; else return userCharacterModel.mstCharacter.cost; } }
    public bool isNew { get { if ( isEnemyModel ) return false; else return false; } }
    public MstCharacterRare mstCharacterRare { get { if ( isEnemyModel ) return enemyCharacterModel.mstCharacterRare; else return userCharacterModel.mstCharacter.mstCharacterRare; } }
    /// <summary>
    /// Converts the master type row to the CharacterType enum; type above reaches the same enum
    /// from the type id.
    /// </summary>
    public CharacterType characterType { get { return MstCharacterType.MstToCharacterType( mstCharacterType ); } }
    public MstCharacterType mstCharacterType { get { if ( isEnemyModel ) return enemyCharacterModel.mstCharacterType; else return userCharacterModel.mstCharacter.mstCharacterType; } }
    public CharacterSubtype characterSubtype { get { return MstCharacterSubtype.MstToCharacterSubtype( mstCharacterSubtype ); } }
    public MstCharacterSubtype mstCharacterSubtype { get { if ( isEnemyModel ) return enemyCharacterModel.mstCharacterSubtype; else return userCharacterModel.mstCharacter.mstCharacterSubtype; } }
    /// <summary>
    /// Goes through mstPrefecture, so it needs a prefecture row on whichever model is active.
    /// </summary>
    public PrefectureRegion prefectureRegion { get { return MstPrefectureRegion.IdToPrefectureRegion( mstPrefecture.mst_prefecture_region_id ); } }
    public Prefecture prefecture { get { return MstPrefecture.MstToPrefecture( mstPrefecture ); } }
    public MstPrefecture mstPrefecture { get { if ( isEnemyModel ) return enemyCharacterModel.mstPrefecture; else return userCharacterModel.mstCharacter.mstPrefecture; } }
    /// <summary>
    /// For a user character this is the owned-character id, while mstId gives the master character
    /// id; for an enemy both are the enemy row id.
    /// </summary>
    public int entityId { get { if ( isEnemyModel ) return enemyCharacterModel.id; else return userCharacterModel.id; } }
    public int mstId { get { if ( isEnemyModel ) return enemyCharacterModel.id; else return userCharacterModel.mstCharacter.id; } }

    public float stunCastleDamageRate { get { return _stunCastleDamageRate; } private set { _stunCastleDamageRate = value; } }
    /// <summary>
    /// These flags only hold for enemies: the getters return false for a user character, whatever
    /// was stored.
    /// </summary>
    public bool enemyLeader { get { if ( isEnemyModel ) return _enemyLeader; else return false; } private set { _enemyLeader = value; } }
    public bool enemyBoss { get { if ( isEnemyModel ) return _enemyBoss; else return false; } private set { _enemyBoss = value; } }
    public bool enemyAce { get { if ( isEnemyModel ) return _enemyAce; else return false; } private set { _enemyAce = value; } }

    public CharacterRole characterRole { get { return _characterRole; } private set { _characterRole = value; } }
    public TacticsCharacter tacticsCharacter { get { return _tacticsCharacter; } private set { _tacticsCharacter = value; } }
    public int? initialBuffID { get { return _initialBuffID; } private set { _initialBuffID = value; } }
    
    #region 追加情報

    [SerializeField]
    private int? _zeni;
    [SerializeField]
    private BattleTreasureBoxModel _battleTreasureBox;

    public int? zeni { get { return _zeni; } private set { _zeni = value; } }
    public BattleTreasureBoxModel battleTreasureBox { get { return _battleTreasureBox; } private set { _battleTreasureBox = value; } }

    #endregion

    /// <summary>
    /// HTTPAPIから取得したキャラクターデータからアイコンデータをロードしCallbackする
    /// </summary>
    public IEnumerator LoadIcon( MonoBehaviour runner, Action<Sprite> onComplete )
    {
        if ( isEnemyModel )
        {
            yield return runner.StartCoroutine( enemyCharacterModel.LoadIcon( onComplete ) );
        }
        else
        {
            yield return runner.StartCoroutine( userCharacterModel.mstCharacter.LoadIcon( onComplete ) );
        }
    }

	/// <summary>
	/// HTTPAPIから取得したキャラクターデータからアイコンデータをロードしCallbackする
	/// </summary>
	public IEnumerator LoadFullIcon( MonoBehaviour runner, Action<Sprite> onComplete )
	{
		if ( isEnemyModel )
		{
			yield return runner.StartCoroutine( enemyCharacterModel.LoadFullIcon( onComplete ) );
		}
		else
		{
			yield return runner.StartCoroutine( userCharacterModel.mstCharacter.LoadFullIcon( onComplete ) );
		}
	}

	/// <summary>
	/// Only user characters load a thumbnail; for enemies it logs a warning, yields once and never
	/// invokes onComplete.
	/// </summary>
	public IEnumerator LoadUnitThumbnail( MonoBehaviour runner, Action<Sprite> onComplete )
	{
		if ( isEnemyModel )
		{
			Debug.LogWarning ("TODO:enemyCharacterModel.mstCharacter.LoadUnitThumbnail( onComplete )");
			yield return 0;
		}
		else
		{
			yield return runner.StartCoroutine( userCharacterModel.mstCharacter.LoadUnitThumbnail( onComplete ) );
		}
	}

    /// <summary>
    /// Builds the asset name with the id padded to two digits: 3 gives "SkillArea03", 12 gives
    /// "SkillArea12", 123 gives "SkillArea123".
    /// </summary>
    public IEnumerator LoadSpecialSkillRangeMenu( int rangeID, Action<Texture> onComplete )
    {
        Texture tex = null;
        bool isLoad = false;
        SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<Texture>(
			string.Format("SkillAreaPicture/SkillArea{0:00}", rangeID ), 
		        (Texture t) => { isLoad = true; tex = t; return; }
        );

        // Yields one frame at a time until the asset bundle callback sets isLoad, so the coroutine
        // ends only after that callback has run.
        while (!isLoad) { yield return 0; }
        // The texture is stored before onComplete runs, so the callback can already read
        // skillRangeIconMenu. onComplete itself must not be null.
        skillRangeIconMenu = tex;
        onComplete(tex);
    }
    
    
    #region METHOD_CACHE
    // シリアライズができない弊害としてロードした物だけフィールドに保存して次からはフィールデッドの物を表示するようにする
    public Texture skillRangeIconMenu;                      // スキルレンジの画像
    #endregion

    /// <summary>
    /// Defaults that stay in place when a constructor does not set role or tactics.
    /// </summary>
    private CharacterRole _characterRole = CharacterRole.Attacker;
    private TacticsCharacter _tacticsCharacter = TacticsCharacter.Normal;

    private float _stunCastleDamageRate;

    private bool _enemyLeader;
    private bool _enemyBoss;
    private bool _enemyAce;

	private int? _initialBuffID;
}
