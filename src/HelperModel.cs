/*
 * Describes a helper player offered for a battle and works out the friend points that helper
 * awards. The points come from a MstFriendPoint row chosen by friendType. One of four columns in
 * that row is then picked by comparing the helper's prefecture with the current user's and by
 * checking the friend flag. SetFriendPoint must run before SetFriendPointCoefficient, which scales
 * the stored result. Static factories build helpers from a user record, from a fixed test setup,
 * or as a reduced copy for serialization.
 */
using System;
using System.Collections.Generic;

public class HelperModel : BaseModel
{
    private const string ResourcePath = "/api/users/own/helper";

    public string name;
    public int level;
    public int mst_prefecture_id;
    public bool friend;
    public UserCharacterModel leader_character;
    public bool friend_point_display;
    public MstFriendPoint.Type friendType;

    public string comment = string.Empty;

    public HelperModel() { }

    public int friendPoint { get; private set; }

    /// <summary>
    /// Excluded from JSON, and looked up again from the master table on every read.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public MstPrefecture mstPrefecture
    {
        get
        {
            return MstPrefecture.FindByID(mst_prefecture_id);
        }
    }

    /// <summary>
    /// A null array throws inside the foreach, while null elements become null entries in the
    /// result.
    /// </summary>
    public static HelperModel[] CreateCopyForSerialize(HelperModel[] fromModels)
    {
        List<HelperModel> helpers = new List<HelperModel>();

        foreach(var fromModel in fromModels)
        {
            helpers.Add(CreateCopyForSerialize(fromModel));
        }

        return helpers.ToArray();
    }

    public static HelperModel CreateCopyForSerialize(HelperModel fromModel)
    {
        if(fromModel == null)
        {
            return null;
        }

        // Only these fields are copied. id, comment, friend_point_display and friendPoint are not
        // carried over, so in the copy comment is empty and friendPoint is 0.
        return new HelperModel()
        {
            name = fromModel.name,
            level = fromModel.level,
            mst_prefecture_id = fromModel.mst_prefecture_id,
            friend = fromModel.friend,
            leader_character = UserCharacterModel.CreateCopyForSerialize(fromModel.leader_character),
            friendType = fromModel.friendType
        };
    }

    public void SetFriendPoint()
    {
        friendPoint = CalculateFriendPoint((int)friendType);
    }

    public void SetFriendPointCoefficient(float campaignHelperCoefficient)
    {
        // Scales whatever value is stored and truncates: 15 with a coefficient of 1.5 gives 22.
        // Calling this twice compounds the factor.
        friendPoint = (int)(friendPoint * campaignHelperCoefficient);
    }

    private int CalculateFriendPoint(int friendPointType)
    {
        var mstFriendPoint = MstFriendPoint.FindByTypeId(friendPointType);

        if(mstFriendPoint == null)
        {
            return 0;
        }

        // A user without a prefecture never matches, so the different-prefecture columns apply.
        // Each unset column gives 0, and so does a missing master row.
        if(SingletonMonoBehaviour<GameController>.Instance.user.mst_prefecture_id.HasValue &&
           SingletonMonoBehaviour<GameController>.Instance.user.mst_prefecture_id.Value == mst_prefecture_id)
        {
            if(friend)
            {
                return mstFriendPoint.same_prefecture_friend_point.HasValue ? mstFriendPoint.same_prefecture_friend_point.Value : 0;
            }

            return mstFriendPoint.same_prefecture_not_friend_point.HasValue ? mstFriendPoint.same_prefecture_not_friend_point.Value : 0;
        }

        if(friend)
        {
            return mstFriendPoint.diff_prefecture_friend_point.HasValue ? mstFriendPoint.diff_prefecture_friend_point.Value : 0;
        }

        return mstFriendPoint.diff_prefecture_not_friend_point.HasValue ? mstFriendPoint.diff_prefecture_not_friend_point.Value : 0;
    }

    public static HelperModel CreateHelperModelFromUserModel(UserModel userModel)
    {
        return new HelperModel()
        {
            id = userModel.id,
            name = userModel.name,
            level = userModel.level,
            mst_prefecture_id = userModel.mst_prefecture_id.HasValue ? userModel.mst_prefecture_id.Value : 1,
            leader_character = userModel.characters[0],
            comment = userModel.comment,
        };
    }

    public static HelperModel CreateDummy(UserCharacterModel leaderCharacter)
    {
        var model = new HelperModel();
        model.name = "helper_test";
        model.level = 1;
        model.friend = false;
        model.mst_prefecture_id = 1;
        model.leader_character = leaderCharacter;
        model.friendType = MstFriendPoint.Type.SoloQuestHelper;
        return model;
    }
}
