/*
 * Holds invitation reward rows and converts each one to the richer subclass only when it is first
 * needed, inside the shared Mst.Instance.mstInvitationRewards array. FindByID finds an entry's
 * index, and CreateFromBaseAndCaching swaps a plain base entry in place for a copied
 * MstInvitationReward, so later lookups return that same object. GetAll walks the array, reusing
 * entries that are already converted and sending the rest through FindByID. The JsonIgnore
 * properties look up the related character, item and invitation on every read rather than storing
 * them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class MstInvitationRewardBase : BaseModel
{
    public int mst_invitation_id;
    public int? mst_character_id;
    public int? mst_item_id;
    public int? character_level;
    public int? count;
    public int? zeni;
    public int? diamond;
    public int? friend_point;
}

public class MstInvitationReward : MstInvitationRewardBase
{
    [JsonIgnore]
    public MstCharacter mstCharacter
    {
        get
        {
            if (mst_character_id.HasValue)
            {
                return MstCharacter.FindByID(mst_character_id.Value);
            }
            return null;
        }
    }

    [JsonIgnore]
    public MstItem mstItem
    {
        get
        {
            if (mst_item_id.HasValue)
            {
                return MstItem.FindByID(mst_item_id.Value);
            }
            return null;
        }
    }

    [JsonIgnore]
    public MstInvitation mstInvitation
    {
        get { return MstInvitation.FindByID(mst_invitation_id); }
    }

    public static MstInvitationReward FindByID(int id)
    {
        // FindIndex yields -1 when no id matches, and CreateFromBaseAndCaching turns that into a
        // null result.
        var index = Array.FindIndex(Mst.Instance.mstInvitationRewards, reward => reward.id == id);
        return CreateFromBaseAndCaching(index);
    }

    public static MstInvitationReward[] GetAll()
    {
        return CreateArrayFromBase(Mst.Instance.mstInvitationRewards);
    }


    public static MstInvitationReward CreateFromBase(MstInvitationRewardBase baseModel)
    {
        return new MstInvitationReward()
        {
            id = baseModel.id,
            mst_invitation_id = baseModel.mst_invitation_id,
            mst_character_id = baseModel.mst_character_id,
            mst_item_id = baseModel.mst_item_id,
            character_level = baseModel.character_level,
            count = baseModel.count,
            zeni = baseModel.zeni,
            diamond = baseModel.diamond,
            friend_point = baseModel.friend_point
        };
    }

    private static MstInvitationReward CreateFromBaseAndCaching(int index)
    {
        if (index < 0 || Mst.Instance.mstInvitationRewards.Length <= index)
        {
            return null;
        }
        // The converted copy is written back into the shared array, so later calls for this index
        // skip the copy and return the stored object.
        if (!(Mst.Instance.mstInvitationRewards[index] is MstInvitationReward))
        {
            Mst.Instance.mstInvitationRewards[index] = CreateFromBase(Mst.Instance.mstInvitationRewards[index]);
        }
        return (MstInvitationReward) Mst.Instance.mstInvitationRewards[index];
    }

    private static MstInvitationReward[] CreateArrayFromBase(MstInvitationRewardBase[] baseModels)
    {
        var models = new List<MstInvitationReward>();
        foreach (var baseModel in baseModels)
        {
            if (baseModel is MstInvitationReward)
            {
                models.Add((MstInvitationReward)baseModel);
            }
            else
            {
                // FindByID matches the first entry with this id, so if two entries share an id,
                // the second one gets the first one's converted object and itself stays
                // unconverted.
                models.Add(FindByID(baseModel.id));
            }
        }
        return models.ToArray();
    }
}
