/*
 * Describes one room slot: its number, the joined user's profile and that user's party. The nested
 * User resolves prefecture and character ids to master records.
 */
using System;
using Newtonsoft.Json;

// 部屋毎の人数管理モデル.
[Serializable]
public class RoomSlotModel
{
    public int slot_no;
    public User user;
    public int leader_number;
    public UserCharacterModel[] party_characters; // パーティ

    /// <summary>
    /// Builds a dummy with slot 1 and a dummy user; leader_number stays 0 and party_characters
    /// stays null.
    /// </summary>
    public static RoomSlotModel CreateDummy()
    {
        return new RoomSlotModel
        {
            slot_no = 1,
            user = User.CreateDummy()
        };
    }

    public override string ToString() {
        // Calls user.ToString(), so user must be non-null here.
        return string.Format("[RoomSlotModel] slot_no={0}, user={1}", slot_no, user.ToString());
    }

    // 部屋参加者情報モデル.
    [Serializable]
    public class User
    {
        public int id;
        public int level;
        public int mst_prefecture_id;
        public string name;
        public int ring_rank;
        public int mst_character_id;
        public int character_level;

        public string comment;

        /// <summary>
        /// JsonIgnore keeps these lookups out of serialized output, and each read does a fresh
        /// FindByID.
        /// </summary>
        [JsonIgnore]
        public MstPrefecture mstPrefecture
        {
            get { return MstPrefecture.FindByID(mst_prefecture_id); }
        }

        [JsonIgnore]
        public MstCharacter mstCharacter
        {
            get { return MstCharacter.FindByID(mst_character_id); }
        }

        public override string ToString() {
            return string.Format("[User] level={0}, name={1} mst_chara_id={2}", level, name, mst_character_id);
        }

        /// <summary>
        /// Leaves id at 0 and comment null.
        /// </summary>
        public static User CreateDummy()
        {
            return new User
            {
                level = 1,
                mst_prefecture_id = 1,
                name = "Dummy Room User Model",
                ring_rank = 1,
                mst_character_id = 1,
                character_level = 1
            };
        }
    }
}
