/*
 * Holds tutorial settings: three step prefabs, zeni per battle step and for the stage clear, a
 * gacha banner and a helper character looked up on each read.
 */
using UnityEngine;
using System;

[System.Serializable]
public class MstTutorial : BaseModel {
	public const int	STEP_COUNT	= 3;

	public int			step_prefab_id_1;
	public int			step_prefab_id_2;
	public int			step_prefab_id_3;

	public int			battle_zeni_step_1;
	public int			battle_zeni_step_2;
	public int			battle_zeni_step_3;

	public int			battle_zeni_stage_clear;

	public int			gacha_banner_id;

	public int			helper_mst_character_id;

	/// <summary>
	/// Steps 1 to 3 match STEP_COUNT; any other number, 0 included, gives 0. With the test dummy,
	/// step 2 gives 20.
	/// </summary>
	public int GetStepZeni (int stepNumber) {
		switch (stepNumber) 
		{
			case 1:
				return battle_zeni_step_1;
			case 2:
				return battle_zeni_step_2;
			case 3:
				return battle_zeni_step_3;
			default :
				return 0;					
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public MstCharacter helperCharacter {
		get {
			return MstCharacter.FindByID(helper_mst_character_id);
		}
	}

	public static MstTutorial CreateDummyForTest() {
		return new MstTutorial() {
			step_prefab_id_1 = 1,
			step_prefab_id_2 = 2,
			step_prefab_id_3 = 3,
			battle_zeni_step_1 = 10,
			battle_zeni_step_2 = 20,
			battle_zeni_step_3 = 30,
			battle_zeni_stage_clear = 40,
			gacha_banner_id = 1,
			helper_mst_character_id = 5,
		};
	}
}
