/*
 * Models the result of a soul resonance on a user character: its status before and after, plus any
 * bonus rewards, with test builders for both classes. SoulResonanceModel resolves its IDs through
 * the current user and the master character table on every property read. BonusRewardModel does
 * the same for its optional character and item IDs and returns null when an ID is absent.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class SoulResonanceModel: BaseModel
{
    public int user_character_id;
    /// <summary>
    /// Looked up anew on each read, so it reflects the user's current character list rather than a
    /// stored reference.
    /// </summary>
    public UserCharacterModel userCharacter  { get { return GameController.Instance.user.FindCharacterByID(user_character_id); } }

    public int mst_character_id;
    public MstCharacter mstCharacter         { get { return MstCharacter.FindByID( mst_character_id); } }

    public ResonanceStatusModel before_status;
    public ResonanceStatusModel after_status;
    public BonusRewardModel[] bonus_rewards;

    /// <summary>
    /// True exactly when bonus_rewards is null; an empty array still counts as having no
    /// efficiency.
    /// </summary>
    public bool hasEfficiency()
    {
        return bonus_rewards == null ? true : false;
    }

    public static SoulResonanceModel CreateInstanceForTest(UserCharacterModel baseCharacter, bool hasEfficiency){
        SoulResonanceModel soulResonance = new SoulResonanceModel();
        soulResonance.user_character_id = baseCharacter.id;
        // With hasEfficiency false, four rewards are made: character 2, three of item 1, 10 zeni
        // and 20 diamonds.
        if(!hasEfficiency) soulResonance.bonus_rewards = new BonusRewardModel[] {
            BonusRewardModel.CreateDummy(2,null,0,0,0),
            BonusRewardModel.CreateDummy(null,1,3,0,0),
            BonusRewardModel.CreateDummy(null,null,0,10,0),
            BonusRewardModel.CreateDummy(null,null,0,0,20),
        };
        // The before status is always built with false, so only after_status reflects the
        // requested flag.
        soulResonance.before_status = ResonanceStatusModel.CreateInstanceForTest(baseCharacter,        false);
        soulResonance.after_status  = ResonanceStatusModel.CreateInstanceForTest(baseCharacter, hasEfficiency);
        return soulResonance;
    }
}

[Serializable]
public class BonusRewardModel : BaseModel
{
    public int? mst_character_id;
    public MstCharacter mstCharacter {get{
        if(mst_character_id != null){
            return MstCharacter.FindByID((int)mst_character_id);
        }else{
            return null;
        }
    }}
    
    public int? mst_item_id;
    public MstItem mstItem {get{
        if(mst_item_id != null){
            return MstItem.FindByID((int)mst_item_id);
        }else{
            return null;
        }
    }}

    public int? character_level;
    public int? count;
    public int? zeni;
    public int? diamond;

    /// <summary>
    /// character_level is never set here and stays null.
    /// </summary>
    public static BonusRewardModel CreateDummy(int? mstCharacterId, int? mstItemId, int count, int zeni, int diamond){
        BonusRewardModel bonusReward = new BonusRewardModel{
            mst_character_id = mstCharacterId,
            mst_item_id = mstItemId,
            count = count,
            zeni = zeni,
            diamond = diamond,
        };
        return bonusReward;
    }
}
