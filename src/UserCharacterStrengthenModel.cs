/*
 * Extends the owned-character model with a great-success flag to hold a strengthening result. One
 * static call sends the material character ids to the base character's strengthen route and parses
 * the reply as this type. The other wraps an existing character in this type, copying its fields
 * one by one.
 */
using UnityEngine;
using System;
using Net;

//強化結果
[Serializable]
public class UserCharacterStrengthenModel : UserCharacterModel
{
	/// <summary>
	/// 強化を大成功したかどうか
	/// </summary>
	public bool strengthening_great_success;

	/// <summary>
	/// キャラクターのユーザーを破棄して、自身に経験値が溜まるAPIを呼ぶ
	/// 
	/// 
	/// <param name="baseId">合成する強化元キャラクターID</param>
	/// <param name="materialCharacters">経験値の素材にするユーザーキャラクターの配列</param>
	/// <param name="onSuccess">APIリクエスト成功時に呼ぶメソッド</param>
	/// <param name="onError">APIリクエスト失敗時に呼ぶメソッド</param>
	public static void PostUserCharacterStrengthen(int baseId, UserCharacterModel[] materialCharacters, Action<UserCharacterStrengthenModel> onSuccess, Action onError)
	{
		WWWForm form = new WWWForm();
		foreach(UserCharacterModel userCharacter in materialCharacters)
		{
			// Ids are sent as strings under the repeated "ids[]" field, one entry per material
			// character.
			form.AddField("ids[]", userCharacter.id.ToString());
		}
		Func<ZaldeTia.HTTP, bool> failure = http =>
		{
			// onError takes no arguments, so the HTTP response details are not passed to the
			// caller.
			if (onError != null) onError();
			return true;
		};
		Net.HTTP.PutAndParse<UserCharacterStrengthenModel>(UserCharacterModel.ResourcePath + "/own/" + baseId.ToString() + "/strengthen", form, model => { if (onSuccess != null) onSuccess(model); return true; }, onError: failure);
	}

	public static UserCharacterStrengthenModel CreateCharacterStrengthenInstance(UserCharacterModel userCharacter, bool strentheningGreatSuccess = false)
	{
		// Every public stat field is copied by value; the cached master row is not, so it is
		// looked up again on first use.
		return new UserCharacterStrengthenModel(){strengthening_great_success = strentheningGreatSuccess, id = userCharacter.id,
												user_id = userCharacter.user_id, mst_character_id = userCharacter.mst_character_id, level = userCharacter.level,
												level_max_plus = userCharacter.level_max_plus, exp = userCharacter.exp, hp = userCharacter.hp, hp_plus = userCharacter.hp_plus,
												attack = userCharacter.attack, attack_plus = userCharacter.attack_plus, castle_attack = userCharacter.castle_attack,
												castle_attack_plus = userCharacter.castle_attack_plus, defense = userCharacter.defense, defense_plus = userCharacter.defense_plus,
												move = userCharacter.move, move_plus = userCharacter.move_plus, special_skill_level = userCharacter.special_skill_level, locked = userCharacter.locked,
												created_at = userCharacter.created_at, updated_at = userCharacter.updated_at};
	}
}
