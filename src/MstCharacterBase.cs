/*
 * Player character master data. MstCharacterBase carries the plain row fields. MstCharacter adds
 * cached sprites and properties that resolve related rows by id. The shared
 * Mst.Instance.mstCharacter array starts with base entries, and each one is replaced in place by
 * an MstCharacter the first time FindByID reaches it, with line breaks normalized during that
 * conversion. Later lookups return that same instance, together with any sprites loaded into it.
 * The Load coroutines fetch images from AssetBundleManager by image_id, and ReleaseAssets drops
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class MstCharacterBase : BaseModel
{
	public int mst_prefecture_id;
	public int mst_character_type_id;
    public int mst_character_subtype_id;
    public int mst_character_rare_id;
    public int category_id;
    public int? part_id;
    public int mst_character_group_id;
    public string name;
    public string short_name;
    public string furigana;
    public int image_id;
    public string description;
    public int hp_base;
    public int attack_base;
    public int castle_attack_base;
    public int defense_base;
    public int move_base;
    public int cost;
    public int level_max;
    public int respawn_turn;
    public int? sale_zeni;
    public int? strengthening_exp;
    public int? mst_character_leader_skill_id;
    public int? mst_character_special_skill_id;
    public int? mst_character_combo_skill_id;
    public float move_coefficient;
    public string serif_turn;
    public string serif_turn_special_skill;
    public string serif_strengthening;
    public string serif_receive;
    public string serif_evolution;
    public string serif_soul_resonance;
    public int? mst_character_id;
    public int? mst_character_evolution_id;
    public bool? tutorial;

    /// <summary>
    /// Does nothing on the base type. MstCharacter overrides it to clear its three cached sprites.
    /// </summary>
    public virtual void ReleaseAssets(){}
}

[Serializable]
public class MstCharacter : MstCharacterBase
{
    /// <summary>
    /// Runtime sprite kept out of both Unity serialization and JSON. Nothing is assigned until a
    /// Load coroutine finishes.
    /// </summary>
    [NonSerialized][JsonIgnore]
    public Sprite icon;
    [NonSerialized][JsonIgnore]
    public Sprite fullIcon;
    [NonSerialized][JsonIgnore]
    public Sprite unitThumbnail;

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
    [JsonIgnore]
    public MstCharacterRare mstCharacterRare
    {
        get{ return MstCharacterRare.FindByID(mst_character_rare_id);}
    }
    [JsonIgnore]
    public MstCharacterGroup mstCharacterGroup
    {
        get{ return MstCharacterGroup.FindByID(mst_character_group_id);}
    }
    [JsonIgnore]
    public MstPrefectureRegion mstPrefectureRegion
    {
        // Resolves the prefecture and then its region on every read; no result is stored.
        get{ return MstPrefectureRegion.FindRegion(MstPrefecture.FindByID(mst_prefecture_id));}
    }
    [JsonIgnore]
    public int? mstLevelUpGroupID
    {
        get
        {
            var mstCharacterGroup = this.mstCharacterGroup;
            // Null when the group row is missing, so callers get null rather than an exception.
            return mstCharacterGroup == null ? null : mstCharacterGroup.level_up_group_id;
        }
    }
    [JsonIgnore]
    public MstCharacterLeaderSkill mstCharacterLeaderSkill
    {
        // A null id short-circuits to null without searching. The same pattern holds for the other
        // skill and evolution properties.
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
    public MstCharacter afterEvolutionMstCharacter
    {
        // Goes through FindByID, so the evolved form is converted and cached in the shared array
        // like any other lookup.
        get{return mst_character_id == null ? null : FindByID(mst_character_id.Value);}
    }
    [JsonIgnore]
    public MstCharacterEvolution mstCharacterEvolution
    {
        get { return mst_character_evolution_id == null ? null : MstCharacterEvolution.FindByID(mst_character_evolution_id.Value); }
    }

    public static MstCharacter FindByID(int id)
    {
		// FindIndex gives -1 when nothing matches. CreateFromBaseAndCaching turns that into a null
		// return.
		int index = Array.FindIndex(Mst.Instance.mstCharacter, (character) => { return character.id == id; });
        return CreateFromBaseAndCaching(index);
	}

    public static MstCharacter[] FindByGroupID(int id)
    {
        // Filters the raw base entries first; CreateArrayFromBase then converts only the matches.
        MstCharacterBase[] baseModels = Array.FindAll(Mst.Instance.mstCharacter, (character) => { return character.mst_character_group_id == id; });
        return CreateArrayFromBase(baseModels);
    }

    public static MstCharacter[] TutorialInitialCharactersByRegionID(int regionId)
    {
        // The && short-circuits, so the prefecture and region lookups run only for tutorial
        // characters. The region must exist for each of them, because its id is read directly.
        MstCharacterBase[] baseModels = Array.FindAll(Mst.Instance.mstCharacter, (character) => { bool isTutorial = true; return character.tutorial == isTutorial && character.tutorial != null && MstPrefectureRegion.FindRegion(MstPrefecture.FindByID(character.mst_prefecture_id)).id == regionId; });
        return CreateArrayFromBase(baseModels);
    }

    public static MstCharacter[] GetAll()
    {
        // Converting every entry also replaces each entry in the shared array, as a side effect.
        return CreateArrayFromBase(Mst.Instance.mstCharacter);
    }
    
	private static bool IsLoadedIconSprite(MstCharacter mstCharacter)
    {
        return mstCharacter.icon != null;
    }

    private static bool IsLoadedFullIconTexture(MstCharacter mstCharacter)
    {
        return mstCharacter.fullIcon != null;
    }

    private static bool IsLoadedUnitThumbnailSprite(MstCharacter mstCharacter)
    {
        return mstCharacter.unitThumbnail != null;
    }

    public static CharacterCategory CategoryIDToCharacterCategory(int id)
    {
        // A plain enum cast with no range check. An id with no matching member stays a raw numeric
        // value.
        return (CharacterCategory)id;
    }

    public static CharacterCategory MstToCharacterCategory(MstCharacter mst)
    {
        return MstCharacter.CategoryIDToCharacterCategory(mst.category_id);
    }

    public bool CompareCategory(CharacterCategory category)
    {
        return (category == MstCharacter.CategoryIDToCharacterCategory(this.category_id));
    }

    [JsonIgnore]
    public CharacterRole Role
    {
        get
        {
            // A missing part_id maps to Invalid. Any other value is cast without validation.
            if(this.part_id == null) return CharacterRole.Invalid;
            return ((CharacterRole)this.part_id);
        }
    }

    public IEnumerator LoadIcon(Action<Sprite> onComplete)
    {
        bool isLoad = false;
        // {0:000000} zero-pads the id to six digits; for example, image_id 123 gives
        // UnitImages/Icon/Icon000123.
        var format = "UnitImages/Icon/Icon{0:000000}";
        // The texture becomes a sprite covering the whole image, with its pivot at the bottom-left
        // and 100 pixels per unit. Here the field and onComplete are set inside the load callback.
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
		// Loads a Sprite directly, so no texture conversion is needed.
		SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<Sprite>(string.Format("UnitImages/Full/Full{0:000000}", image_id), s => 
        {
            isLoad = true;
			spr = s;
		});
        while(isLoad == false) yield return 0;

        // Assigned after the wait, so fullIcon is set before onComplete runs.
        this.fullIcon = spr;
        if(onComplete != null) onComplete(spr);
    }

    public IEnumerator LoadUnitThumbnail(Action<Sprite> onComplete)
    {
        Sprite spr = null;
        bool isLoad = false;
        SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<Texture2D>(string.Format("UnitImages/UnitThumbnail/UnitThumb{0:000000}", image_id), tex =>
        {
            isLoad = true;
            if(tex != null)
            {
                // Uses 120 pixels per unit rather than the icon's 100, so the thumbnail is drawn
                // smaller in world units.
                spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero, 120f);
            }
        });
        while(isLoad == false) yield return 0;

        this.unitThumbnail = spr;
        if(onComplete != null) onComplete(spr);
    }

    public override void ReleaseAssets()
    {
        // Only the references are cleared here. The Load methods do not check these fields and
        // always fetch again.
        this.icon = null;
        this.fullIcon = null;
        this.unitThumbnail = null;
    }


    /// <summary>
    /// Each carriage return becomes a line feed. For example, "A\rB" becomes "A\nB", and "A\r\nB"
    /// becomes "A\n\nB". Null or empty fields are skipped.
    /// </summary>
    public void ReplaceLineFeedCode()
    {
        if(!string.IsNullOrEmpty(description))
        {
            description = description.Replace("\r", "\n");
        }
        if(!string.IsNullOrEmpty(serif_turn))
        {
            serif_turn = serif_turn.Replace("\r", "\n");
        }
        if(!string.IsNullOrEmpty(serif_turn_special_skill))
        {
            serif_turn_special_skill = serif_turn_special_skill.Replace("\r", "\n");
        }
        if(!string.IsNullOrEmpty(serif_strengthening))
        {
            serif_strengthening = serif_strengthening.Replace("\r", "\n");
        }
        if(!string.IsNullOrEmpty(serif_receive))
        {
            serif_receive = serif_receive.Replace("\r", "\n");
        }
        if(!string.IsNullOrEmpty(serif_evolution))
        {
            serif_evolution = serif_evolution.Replace("\r", "\n");
        }
        if(!string.IsNullOrEmpty(serif_soul_resonance))
        {
            serif_soul_resonance = serif_soul_resonance.Replace("\r", "\n");
        }
    }

    /// <summary>
    /// Copies each base field by hand. A field added to MstCharacterBase must be added here as
    /// well, or the cached MstCharacter will lose it.
    /// </summary>
    public static MstCharacter CreateFromBase(MstCharacterBase baseModel)
    {
        var mst = new MstCharacter();
        mst.id = baseModel.id;
        mst.mst_prefecture_id = baseModel.mst_prefecture_id;
        mst.mst_character_type_id = baseModel.mst_character_type_id;
        mst.mst_character_subtype_id = baseModel.mst_character_subtype_id;
        mst.mst_character_rare_id = baseModel.mst_character_rare_id;
        mst.category_id = baseModel.category_id;
        mst.part_id = baseModel.part_id;
        mst.mst_character_group_id = baseModel.mst_character_group_id;
        mst.name = baseModel.name;
        mst.short_name = baseModel.short_name;
        mst.furigana = baseModel.furigana;
        mst.image_id = baseModel.image_id;
        mst.description = baseModel.description;
        mst.hp_base = baseModel.hp_base;
        mst.attack_base = baseModel.attack_base;
        mst.castle_attack_base = baseModel.castle_attack_base;
        mst.defense_base = baseModel.defense_base;
        mst.move_base = baseModel.move_base;
        mst.cost = baseModel.cost;
        mst.level_max = baseModel.level_max;
        mst.respawn_turn = baseModel.respawn_turn;
        mst.sale_zeni = baseModel.sale_zeni;
        mst.strengthening_exp = baseModel.strengthening_exp;
        mst.mst_character_leader_skill_id = baseModel.mst_character_leader_skill_id;
        mst.mst_character_special_skill_id = baseModel.mst_character_special_skill_id;
        mst.mst_character_combo_skill_id = baseModel.mst_character_combo_skill_id;
        mst.move_coefficient = baseModel.move_coefficient;
        mst.serif_turn = baseModel.serif_turn;
        mst.serif_turn_special_skill = baseModel.serif_turn_special_skill;
        mst.serif_strengthening = baseModel.serif_strengthening;
        mst.serif_receive = baseModel.serif_receive;
        mst.serif_evolution = baseModel.serif_evolution;
        mst.serif_soul_resonance = baseModel.serif_soul_resonance;
        mst.mst_character_id = baseModel.mst_character_id;
        mst.mst_character_evolution_id = baseModel.mst_character_evolution_id;
        mst.tutorial = baseModel.tutorial;

        // Run once at conversion time. Cached instances are not converted again, so they are not
        // normalized twice.
        mst.ReplaceLineFeedCode();
        return mst;
    }

    private static MstCharacter CreateFromBaseAndCaching(int index)
    {
        // Catches the -1 from FindIndex as well as any index past the end.
        if(index < 0 || Mst.Instance.mstCharacter.Length <= index) return null;
        // An entry that was already converted is returned as is, so repeated lookups share one
        // instance and its loaded sprites.
        if(Mst.Instance.mstCharacter[index] is MstCharacter) return (MstCharacter)(Mst.Instance.mstCharacter[index]);
        // Replaces the shared array entry, so every later reader of the array sees the
        // MstCharacter.
        Mst.Instance.mstCharacter[index] = CreateFromBase(Mst.Instance.mstCharacter[index]);
        return (MstCharacter)(Mst.Instance.mstCharacter[index]);
    }

    private static MstCharacter[] CreateArrayFromBase(MstCharacterBase[] baseModels)
    {
        var characterList = new List<MstCharacter>();
        foreach(var baseModel in baseModels)
        {
            // Converted entries are reused directly. Others go through FindByID by id, which
            // caches them. If two entries share an id, both resolve to the first one.
            if(baseModel is MstCharacter)
            {
                characterList.Add((MstCharacter)baseModel);
            }
            else
            {
                characterList.Add(FindByID(baseModel.id));
            }
        }
        return characterList.ToArray();
    }
}
