/*
 * Describes one treasure box reward and classifies it as item, character or zeni from which fields
 * are set. A test builder fills the fields for each kind using the current user's characters.
 */
using System.Linq;
using System.Runtime.Serialization.Json;
using UnityEngine;

public class TreasureBoxRewardModel : BaseModel
{
    public int? image_id;

    public int mst_item_id;
    public int item_count;

    public int zeni;

    public int? user_character_id;
    public int mst_character_id;

	public bool new_character;

    public SoulResonanceModel soul_resonance;

	/// <summary>
	/// Checks run in order: any positive item ID wins, then a positive character ID or a soul
	/// resonance, else zeni. For example, item 0 and character 0 with soul_resonance set gives
	/// Character.
	/// </summary>
	public TreasureType treasureType{
		get {
			if (mst_item_id > 0)
				return TreasureType.Item;
			else if(mst_character_id > 0 || soul_resonance != null)
				return TreasureType.Character;
			else
				return TreasureType.Zeni;
		}
	}
		

    public MstCharacter mstCharacter
    {
        get { return MstCharacter.FindByID(mst_character_id); }
    }
    public MstItem mstItem {
        get { return MstItem.FindByID(mst_item_id); }
    }

	public static TreasureBoxRewardModel CreateDummyForTest(TreasureType treasureType,bool soulResounance=false){
		TreasureBoxRewardModel rewardModel = new TreasureBoxRewardModel();
		if (treasureType == TreasureType.Item) {
			rewardModel.mst_item_id = 1;
			rewardModel.item_count = 5;
		} else if (treasureType == TreasureType.Character) {
            // The soul resonance case uses the user's first character with no user_character_id
            // and new_character false. Otherwise the last character is used and marked new. Either
            // way the user must have at least one character, or the lookup throws.
            rewardModel.mst_character_id = soulResounance ? GameController.Instance.user.characters[0].mst_character_id : GameController.Instance.user.characters.Last().mst_character_id;
            rewardModel.user_character_id = soulResounance ? (int?)null : GameController.Instance.user.characters.Last().id;
            rewardModel.soul_resonance = soulResounance ? SoulResonanceModel.CreateInstanceForTest(GameController.Instance.user.characters[0],true) : null;
			rewardModel.new_character = !soulResounance;
		}else{
			// The zeni case sets only zeni, so treasureType falls through to Zeni.
			rewardModel.zeni = 20;
		}
		return rewardModel;
	}
}
