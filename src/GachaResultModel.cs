/*
 * Holds one gacha draw result as deserialized fields and resolves them on read: the master
 * character by ID, the owned user character through GameController's user, and a presentation tier
 * from direction_id. CreateInstanceForTest builds a result from an existing user character or,
 * given null, a new-character result for master ID 1.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GachaResultModel : BaseModel {
	/// <summary>
	/// 演出の種類ID
	/// </summary>
	public enum EffectType
	{
		/// <summary>
		/// 超演出
		/// </summary>
		High = 1,
		/// <summary>
		/// 中演出
		/// </summary>
		Middle = 2,
		/// <summary>
		/// 小演出
		/// </summary>
		Low = 3,
		/// <summary>
		/// 中間(高・中)演出 
		/// </summary>
		MiddleHigh = 4,
		/// <summary>
		/// 小中高(低・中・高)演出
		/// </summary>
		LowMiddleHigh = 5,
		/// <summary>
		/// 小高(低・高)演出
		/// </summary>
		LowHigh = 6,
		/// <summary>
		/// 小中(低・中)演出
		/// </summary>
		LowMiddle = 7,
	}

	public int direction_id;
	/// <summary>
	/// Nullable; when it is null, userCharacter returns null without querying the user.
	/// </summary>
	public int? user_character_id;
	public int mst_character_id;
	public bool new_character;
	public SoulResonanceModel soul_resonance;

	public GachaResultModel() {
	}

	public MstCharacter mstCharacter {
		get {
			return MstCharacter.FindByID(mst_character_id);
		}
	}

	public UserCharacterModel userCharacter {
		get {
			if (user_character_id == null) {
				return null;
			}
			return SingletonMonoBehaviour<GameController>.Instance.user.FindCharacterByID(user_character_id.Value);
		}
	}

	public EffectType effectType {
		get {
			// Values outside the defined 1–7 fall back to Low, so a direction_id of 0 or 9 yields
			// EffectType.Low rather than an undefined enum value.
			return Enum.IsDefined(typeof(EffectType), direction_id) ? (EffectType)direction_id : EffectType.Low;
		}
	}

	public static GachaResultModel CreateInstanceForTest(UserCharacterModel baseCharacter) {
		GachaResultModel model = new GachaResultModel();
		// Through effectType this maps to EffectType.High.
		model.direction_id = 1;  // 大

		// どのキャラでも良かったので、ソルジエロもしくはIDが1のキャラ
		model.mst_character_id = (baseCharacter != null) ? baseCharacter.mst_character_id : 1;

		// ソルジエロまたはすでに持っているキャラならnew_character = false
		model.new_character = (baseCharacter != null) ? false : true;

		// 当たった（かもしれない）キャラがあるならそのキャラのIDを入れておく
		if (baseCharacter != null) {
			model.user_character_id = baseCharacter.id;
		} else {
			model.user_character_id = null;
		}

		return model;
	}

}
