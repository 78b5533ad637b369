/*
 * Enemy character master data. MstCharacterEnemyBase carries the row fields plus EnemyField, which
 * maps each field to a column position. MstCharacterEnemy builds an instance in one of two ways:
 * from a positional object row, or by copying a base model. It resolves related rows by id and
 * loads icon and full-size sprites the same way player characters do. Nothing here writes
 * converted instances back into a shared array.
 */
using System;
using System.Collections;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class MstCharacterEnemyBase : BaseModel
{
    public int mst_prefecture_id;
    public int mst_character_type_id;
    public int mst_character_subtype_id;
    public int part_id;
    public int person_id;
    public string name;
    public string furigana;
    public int image_id;
    public int respawn_turn;
    public int hp;
    public int attack;
    public int castle_attack;
    public int defense;
    public int move;
    /// <summary>
    /// Defaults to 1. The positional row has no rarity column, so rows built from an array keep
    /// this value.
    /// </summary>
    public int mst_character_rare_id = 1;
    public int? mst_character_leader_skill_id;
    public int? mst_character_special_skill_id;
    public int? mst_character_combo_skill_id;
    public float move_coefficient;

    /// <summary>
    /// Each member's implicit value is its column index, from MstCharacterEnemyID = 0 to
    /// MoveCoefficient = 18, so a row needs at least 19 entries. Reordering or inserting members
    /// shifts every later column.
    /// </summary>
    public enum EnemyField
    {
        MstCharacterEnemyID           ,
        MstPrefectureID               ,
        MstCharacterTypeID            ,
        MstCharacterSubtypeID          ,
        PartID                          ,
        PersonID                       ,
        Name                          ,
        Furigana                      ,
        ImageID                       ,
        RespawnTurn                   ,
        HP                            ,
        Attack                        ,
        CastleAttack                  ,
        Defense                       ,
        Move                          ,
        MstCharacterLeaderSkillID      ,
        MstCharacterSpecialSkillID     ,
        MstCharacterComboSkillID       ,
        MoveCoefficient              ,
    }
}

[Serializable]
public class MstCharacterEnemy : MstCharacterEnemyBase
{
    [JsonIgnore]
    public Sprite icon;
    [JsonIgnore]
    public Sprite fullIcon;

    [JsonIgnore]
    public MstPrefecture mstPrefecture
    {
        get{ return MstPrefecture.FindByID(mst_prefecture_id);}
    }
    [JsonIgnore]
    public MstCharacterType mstCharacterType
    {
        get{ return MstCharacterType.FindByID(mst_character_type_id);}
    }
    [JsonIgnore]
    public MstCharacterSubtype mstCharacterSubtype
    {
        get{ return MstCharacterSubtype.FindByID(mst_character_subtype_id);}
    }

    /// <summary>
    /// Despite the name, it takes object values, and each column goes through Convert.
    /// Convert.ToInt32 rounds doubles to the nearest even number, so 3.0 becomes 3 and 2.5 becomes
    /// 2. A row that is too short throws IndexOutOfRangeException.
    /// </summary>
    public static MstCharacterEnemy CreateMstCharacterEnemyFromFloatArray(object[] array)
    {
        var mstCharacterEnemy = new MstCharacterEnemy();

        mstCharacterEnemy.id                          = Convert.ToInt32 (array[(int)EnemyField.MstCharacterEnemyID          ]);
        mstCharacterEnemy.mst_prefecture_id              = Convert.ToInt32 (array[(int)EnemyField.MstPrefectureID              ]);
        mstCharacterEnemy.mst_character_type_id           = Convert.ToInt32 (array[(int)EnemyField.MstCharacterTypeID           ]);
        mstCharacterEnemy.mst_character_subtype_id        = Convert.ToInt32 (array[(int)EnemyField.MstCharacterSubtypeID        ]);
        mstCharacterEnemy.part_id = Convert.ToInt32(array[(int)EnemyField.PartID]);
        mstCharacterEnemy.person_id                      = Convert.ToInt32 (array[(int)EnemyField.PersonID                     ]);
        mstCharacterEnemy.name                         = Convert.ToString(array[(int)EnemyField.Name                         ]);
        mstCharacterEnemy.furigana                     = Convert.ToString(array[(int)EnemyField.Furigana                     ]);
        mstCharacterEnemy.image_id                       = Convert.ToInt32 (array[(int)EnemyField.ImageID                      ]);
        mstCharacterEnemy.respawn_turn                  = Convert.ToInt32 (array[(int)EnemyField.RespawnTurn                  ]);
        mstCharacterEnemy.hp                           = Convert.ToInt32 (array[(int)EnemyField.HP                           ]);
        mstCharacterEnemy.attack                       = Convert.ToInt32 (array[(int)EnemyField.Attack                       ]);
        mstCharacterEnemy.castle_attack                  = Convert.ToInt32 (array[(int)EnemyField.CastleAttack                 ]);
        mstCharacterEnemy.defense                      = Convert.ToInt32 (array[(int)EnemyField.Defense                      ]);
        mstCharacterEnemy.move                      = Convert.ToInt32(array[(int)EnemyField.Move]);
        // A skill id of zero or below means no skill. For example, 0 gives null and 12 gives 12.
        // The column is converted twice, once to test and once to store.
        if(Convert.ToInt32 (array[(int)EnemyField.MstCharacterLeaderSkillID   ]) > 0)
        {
            mstCharacterEnemy.mst_character_leader_skill_id = Convert.ToInt32 (array[(int)EnemyField.MstCharacterLeaderSkillID   ]);
        }
        else
        {
            mstCharacterEnemy.mst_character_leader_skill_id = null;
        }
        if(Convert.ToInt32 (array[(int)EnemyField.MstCharacterSpecialSkillID  ]) > 0)
        {
            mstCharacterEnemy.mst_character_special_skill_id = Convert.ToInt32 (array[(int)EnemyField.MstCharacterSpecialSkillID  ]);
        }
        else
        {
            mstCharacterEnemy.mst_character_special_skill_id = null;
        }
        // Read as a float with Convert.ToSingle, unlike the integer columns.
        mstCharacterEnemy.move_coefficient               = Convert.ToSingle(array[(int)EnemyField.MoveCoefficient              ]);
        // Uses the same rule as the other skill columns: only positive ids are kept.
        if(Convert.ToInt32 (array[(int)EnemyField.MstCharacterComboSkillID    ]) > 0)
        {
            mstCharacterEnemy.mst_character_combo_skill_id = Convert.ToInt32 (array[(int)EnemyField.MstCharacterComboSkillID    ]);
        }
        else
        {
            mstCharacterEnemy.mst_character_combo_skill_id = null;
        }
        return mstCharacterEnemy;
	}

    [JsonIgnore]
    public MstCharacterLeaderSkill mstCharacterLeaderSkill
    {
        get{return mst_character_leader_skill_id == null ? null : MstCharacterLeaderSkill.FindByID(mst_character_leader_skill_id.Value);}
    }
    [JsonIgnore]
    public MstCharacterSpecialSkill mstCharacterSpecialSkill
    {
        get{return mst_character_special_skill_id == null ? null : MstCharacterSpecialSkill.FindByID(mst_character_special_skill_id.Value);}
    }
    [JsonIgnore]
    public MstCharacterComboSkill mstCharacterComboSkill
    {
        get{return mst_character_combo_skill_id == null ? null : MstCharacterComboSkill.FindByID(mst_character_combo_skill_id.Value);}
    }
    [JsonIgnore]
    public CharacterRole role
    {
        // part_id cannot be null here, so there is no Invalid branch. Any value is cast without a
        // range check.
        get { return (CharacterRole)part_id; }
    }

    [JsonIgnore]
    public TacticsCharacter tacticsCharacter
    {
        // A direct enum cast of person_id with no validation.
        get { return (TacticsCharacter)person_id; }
    }

    [JsonIgnore]
    public MstCharacterRare mstCharacterRare
    {
        // Resolved from mst_character_rare_id, which is 1 unless the data sets another value.
        get { return MstCharacterRare.FindByID(mst_character_rare_id); }
    }

    private static bool IsLoadedIconSprite(MstCharacterEnemy mstCharacterEnemy)
    {
        return mstCharacterEnemy.icon != null;
    }

    private static bool IsLoadedFullIconSprite(MstCharacterEnemy mstCharacterEnemy)
    {
        return mstCharacterEnemy.fullIcon != null;
    }

    public IEnumerator LoadIcon(Action<Sprite> onComplete)
    {
        bool isLoad = false;
        var format = "UnitImages/Icon/Icon{0:000000}";
        // Builds the same six-digit icon path as player characters and converts the texture to a
        // sprite at 100 pixels per unit. A null texture yields a null icon.
        SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<Texture2D>(string.Format(format, image_id), tex =>
        {
            isLoad = true;
            Sprite spr = null;
            if(tex != null)
            {
                spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero, 100f);
            }
            this.icon = spr;
            if(onComplete != null) onComplete(spr);
        });
        while(isLoad == false) yield return 0;
    }

    public IEnumerator LoadFullIcon(Action<Sprite> onComplete)
    {
        Sprite spr = null;
        bool isLoad = false;
		SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<Sprite>(string.Format("UnitImages/Full/Full{0:000000}", image_id), s => 
        {
            isLoad = true;
			spr = s;
		});
        while(isLoad == false) yield return 0;

        // Stored after the wait, before onComplete is invoked.
        this.fullIcon = spr;
        if(onComplete != null) onComplete(spr);
    }

    /// <summary>
    /// Clears both cached sprite references. The Load methods always fetch again regardless.
    /// </summary>
    public void ReleaseAssets()
    {
        this.icon = null;
        this.fullIcon = null;
    }

    /// <summary>
    /// Copies fields by hand, rarity included. Skill ids are copied as they are, without the rule
    /// that turns zero or below into null. New base fields must be added here too.
    /// </summary>
    public static MstCharacterEnemy CreateFromBase(MstCharacterEnemyBase baseModel)
    {
        var mst = new MstCharacterEnemy();
        mst.id = baseModel.id;
        mst.mst_prefecture_id = baseModel.mst_prefecture_id;
        mst.mst_character_type_id = baseModel.mst_character_type_id;
        mst.mst_character_subtype_id = baseModel.mst_character_subtype_id;
        mst.mst_character_rare_id = baseModel.mst_character_rare_id;
        mst.part_id = baseModel.part_id;
        mst.person_id = baseModel.person_id;
        mst.name = baseModel.name;
        mst.furigana = baseModel.furigana;
        mst.image_id = baseModel.image_id;
        mst.respawn_turn = baseModel.respawn_turn;
        mst.hp = baseModel.hp;
        mst.attack = baseModel.attack;
        mst.castle_attack = baseModel.castle_attack;
        mst.defense = baseModel.defense;
        mst.move = baseModel.move;
        mst.mst_character_leader_skill_id = baseModel.mst_character_leader_skill_id;
        mst.mst_character_special_skill_id = baseModel.mst_character_special_skill_id;
        mst.mst_character_combo_skill_id = baseModel.mst_character_combo_skill_id;
        mst.move_coefficient = baseModel.move_coefficient;
        return mst;
    }
}
