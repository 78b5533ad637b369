/*
 * Carries a character's resonance stats and turns them into a UserCharacterModel: userCharacter
 * builds a fresh character from the master record of mst_character_id, then overwrites its level,
 * exp and combat stats with these values. CreateInstanceForTest builds the reverse, a status from
 * an existing character.
 */
using System;

[Serializable]
public class ResonanceStatusModel : BaseModel {

	public int mst_character_id;
	public int level;
	public int level_max_plus;
	public int exp;
	public int hp;
	public int attack;
	public int castle_attack;
	public int defense;
	public int move;

	// ベースキャラ取得
	public MstCharacter mstCharacter {
		get{ 
			return MstCharacter.FindByID( this.mst_character_id );
		}	
	}

	// UserCharacterModel取得
	public UserCharacterModel userCharacter {
		get {
			// Each access creates a new UserCharacterModel, so changes made to a returned object
			// are not kept by this model.
			UserCharacterModel user_character = UserCharacterModel.CreateCharacterForMstCharacter( this.mstCharacter );
			user_character.level = this.level;
			user_character.level_max_plus = this.level_max_plus;
			user_character.exp = this.exp;
			user_character.hp = this.hp;
			user_character.attack = this.attack;
			user_character.castle_attack = this.castle_attack;
			user_character.defense = this.defense;
			user_character.move = this.move;
			return user_character;
		}
	}

	/// <summary>
	/// Copies the base character's stats, adding 1 to every one when hasEfficiency is true; e.g.
	/// level 10 becomes 11, and stays 10 otherwise.
	/// </summary>
	public static ResonanceStatusModel CreateInstanceForTest( UserCharacterModel baseCharacter, bool hasEfficiency ) {
		return new ResonanceStatusModel() {
			mst_character_id = baseCharacter.mst_character_id,
			level = hasEfficiency ? baseCharacter.level + 1 : baseCharacter.level,
			level_max_plus = hasEfficiency ? baseCharacter.level_max_plus + 1 : baseCharacter.level_max_plus,
			exp = hasEfficiency ? baseCharacter.exp + 1 : baseCharacter.exp,
			hp = hasEfficiency ? baseCharacter.hp + 1 : baseCharacter.hp,
			attack = hasEfficiency ? baseCharacter.attack + 1 : baseCharacter.attack,
			castle_attack = hasEfficiency ? baseCharacter.castle_attack + 1 : baseCharacter.castle_attack,
			defense = hasEfficiency ? baseCharacter.defense + 1 : baseCharacter.defense,
			move = hasEfficiency ? baseCharacter.move + 1 : baseCharacter.move,
		};
	}
}
