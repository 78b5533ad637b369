/*
 * Checks that a character record survives a JSON-to-MessagePack round trip. An embedded JSON
 * string is unescaped, deserialized with Json.NET, packed and unpacked with an ObjectPacker, and
 * then the nullable fields are logged. The public fields expose each intermediate result in the
 * Inspector. MPTestMstCharacter mirrors the JSON keys and uses int?, float?, double? and bool? on
 * its first four fields to exercise nullable types.
 */
using System;
using MsgPack;
using Newtonsoft.Json;
using UnityEngine;
using System.Text.RegularExpressions;

public class MsgPackTest : MonoBehaviour {
	public string unescapedSource;
	public MPTestMstCharacter jsonDeserializedModel;
	public MPTestMstCharacter msgpackDeserializedModel;
	public string msgpackSerialized;
	/// <summary>
	/// In this sample record the four leading values are a whole number, two decimals and a
	/// boolean, which match the nullable field types declared below.
	/// </summary>
	readonly string source = "{\"mst_prefecture_id\":123,\"mst_character_type_id\":234.1,\"mst_character_subtype_id\":456.2,\"mst_character_rare_id\":true,\"category_id\":1,\"part_id\":1,\"mst_character_group_id\":1001,\"name\":\"ヒグマ\",\"short_name\":\"ヒグマ\",\"furigana\":\"ひぐま\",\"image_id\":100103,\"description\":\"日本では北海道にのみ生息する大型のクマ。\nクマ科の中では最大の体長を誇っており、その大きさはホッキョクグマと並ぶほどである。現在では、観光のマスコットとしてキタキツネとともによく知られており、鮭をくわえた木彫りのクマをはじめ北海道土産としてよく知られている。\",\"hp_base\":2230,\"attack_base\":947,\"castle_attack_base\":179,\"defense_base\":526,\"move_base\":1412,\"cost\":13,\"level_max\":40,\"respawn_turn\":10,\"sale_zeni\":100,\"strengthening_exp\":100,\"mst_character_leader_skill_id\":154,\"mst_character_special_skill_id\":154,\"mst_character_combo_skill_id\":1,\"move_coefficient\":1.0,\"serif_turn\":\"俺の力をみせてやろう！\",\"serif_turn_special_skill\":\"俺の一撃は、よく効くぞ！\",\"serif_strengthening\":\"力、強くなったぞ！\n俺に任せておけ！\",\"serif_receive\":\"エサ、くれるか？\nならお前に力貸してやるぞ。\",\"serif_evolution\":\"（なし）\",\"serif_soul_resonance\":\"野生の力が増していくぞ！\",\"mst_character_id\":100104,\"mst_character_evolution_id\":3007,\"tutorial\":true,\"id\":100103}";

	void Start () 
	{
		// Regex.Unescape turns any backslash escape sequences in the source into their literal
		// characters before parsing.
		unescapedSource = Regex.Unescape(source);
		jsonDeserializedModel = JsonConvert.DeserializeObject<MPTestMstCharacter>(unescapedSource);
		var packer = new ObjectPacker();
		var packed = packer.Pack(jsonDeserializedModel);
		// Unpacking into a fresh instance lets the logged values be compared against
		// jsonDeserializedModel.
		msgpackDeserializedModel = packer.Unpack<MPTestMstCharacter>(packed);

		// Logs only the four nullable fields, whose JSON values are 123, 234.1, 456.2 and true.
		Debug.Log(msgpackDeserializedModel.mst_prefecture_id);
		Debug.Log(msgpackDeserializedModel.mst_character_type_id);
		Debug.Log(msgpackDeserializedModel.mst_character_subtype_id);
		Debug.Log(msgpackDeserializedModel.mst_character_rare_id);
	}
}

[Serializable]
public class MPTestMstCharacter : BaseModel
{
	/// <summary>
	/// Nullable types let these four fields hold a missing value as null instead of zero or false.
	/// </summary>
	public int?         mst_prefecture_id;
	public float?       mst_character_type_id;
	public double?      mst_character_subtype_id;
	public bool?        mst_character_rare_id;
	public int          category_id;
	public int          part_id;
	public int          mst_character_group_id;
	public string       name;
	public string       short_name;
	public string       furigana;
	public int          image_id;
	public string       description;
	public int          hp_base;
	public int          attack_base;
	public int          castle_attack_base;
	public int          defense_base;
	public int          move_base;
	public int          cost;
	public int          level_max;
	public int          respawn_turn;
	public int          sale_zeni;
	public int          strengthening_exp;
	public int          mst_character_leader_skill_id;
	public int          mst_character_special_skill_id;
	public int          mst_character_combo_skill_id;
	public float        move_coefficient;
	public string       serif_turn;
	public string       serif_turn_special_skill;
	public string       serif_strengthening;
	public string       serif_receive;
	public string       serif_evolution;
	public string       serif_soul_resonance;
	public int          mst_character_id;
	public int          mst_character_evolution_id;
	public bool         tutorial;
}
