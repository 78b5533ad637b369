/*
 * Holds a step result: its reward and zeni, four positions and gimmick positions.
 */
using System.Collections.Generic;
using UnityEngine;
using ZaldeTia;
using Net;
using Newtonsoft.Json;

public class ResultStepPositionModel : BaseModel {
	public TreasureBoxRewardModel treasure_box_reward;
	public int zeni;
	public ResultPositionModel position1;
	public ResultPositionModel position2;
	public ResultPositionModel position3;
	public ResultPositionModel position4;
	public ResultPositionModel[] gimmicks;


	// 位置情報
	[JsonIgnore]
	public ResultPositionModel[] positions {
		get {
			// Builds a new array in the order position1 to position4 on each call; unset positions
			// stay null in it.
			return new List<ResultPositionModel>() { position1, position2, position3, position4 }.ToArray();
		}
	}
}
