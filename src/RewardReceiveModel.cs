/*
 * Holds reward payloads returned by the server: each UserRewardReceiveModel carries optional item,
 * currency and point amounts plus granted characters, and ReceiveUserCharacter describes one such
 * character. Nullable ids resolve to master records through lookup properties that return null
 * when the id is absent, and two static helpers scan an array of rewards for any character or any
 * item.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// ランクアップ、Gacha :　/users/own/update_tutorial_status 　で共通
/// </summary> 
[Serializable]
public class UserRewardReceiveModel : BaseModel {
	public int? mst_item_id;
    public int? item_count;
    public int? free_diamond;
    public int? zeni;
	public int? friend_point;
    public ReceiveUserCharacter[] user_characters;
    
    public UserRewardReceiveModel() { }

    public MstItem mstItem{
        get{
            if(mst_item_id == null){
                return null;
            }
            // Looked up on every access; nothing is cached.
            return MstItem.FindByID(mst_item_id.Value);
        }
    }
    /// <summary>
    /// UserRewardReceiveModelが配列にUserCharacterを含むかどうか
    /// </summary>
    public static bool ContainCharacter(UserRewardReceiveModel[] receives){
        if(receives == null){
            return false;
        }
        foreach(var receive in receives) {
            if(receive.user_characters == null){
                continue;
            }
            foreach(var character in receive.user_characters){
                // A character entry counts only if its mst_character_id is set; entries with a
                // null id are passed over.
                if(character.mst_character_id != null){
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// UserRewardReceiveModelが配列にItemを含むかどうか
    /// </summary>
    public static bool ContainItem(UserRewardReceiveModel[] receives){
        // Expects a non-null array of non-null elements; a reward counts as an item only by its
        // mst_item_id, not by its amounts.
        foreach(var receive in receives) {
            if(receive.mst_item_id != null){
                return true;
            }
        }
        return false;
    }
}
[Serializable]
public class ReceiveUserCharacter : BaseModel{

    public int? user_character_id;
    public int? mst_character_id;
    public bool? new_character;
	public SoulResonanceModel soul_resonance;
    
    public ReceiveUserCharacter() { }

    public MstCharacter mstCharacter{
        get{
            if(mst_character_id == null){
                return null;
            }
            return MstCharacter.FindByID(mst_character_id.Value);
        }
    }
    
}
