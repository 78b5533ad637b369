/*
 * Holds the zeni and treasure box reward for one result position.
 */
using UnityEngine;
using ZaldeTia;
using Net;
using Newtonsoft.Json;

public class ResultPositionModel : BaseModel {
	public int zeni;
	public TreasureBoxRewardModel treasure_box_reward;
}
