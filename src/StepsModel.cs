/*
 * Describes a stage's ten steps, each with up to four enemy positions, optional gimmicks, a
 * treasure box and zeni. Both classes store fixed numbered fields for serialization and expose
 * JSON-ignored array views that are rebuilt on every read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class StepPositionsModel: BaseModel
{
	public BattleTreasureBoxModel mst_treasure_box;
	public int? zeni;

	public PositionModelForEnemy  position1;
	public PositionModelForEnemy  position2;
	public PositionModelForEnemy  position3;
	public PositionModelForEnemy  position4;
    public PositionModelForGimmick[] gimmicks;

    [JsonIgnore]
	public PositionModelForEnemy[] positionArray {
		get{ 
			return new List<PositionModelForEnemy>(){position1, position2, position3, position4}.ToArray(); 
		}
	}

	/// <summary>
	/// Valid indices are 0 to 3, and anything else throws IndexOutOfRangeException. Each call
	/// allocates a fresh array.
	/// </summary>
	public new PositionModelForEnemy GetPosition(int index){
		return positionArray[index];
	}
}
[Serializable]
public class StepsModel : BaseModel
{
	public StepPositionsModel step1;
	public StepPositionsModel step2;
	public StepPositionsModel step3;
	public StepPositionsModel step4;
	public StepPositionsModel step5;
	public StepPositionsModel step6;
	public StepPositionsModel step7;
	public StepPositionsModel step8;
	public StepPositionsModel step9;
	public StepPositionsModel step10;

	[JsonIgnore]
	public StepPositionsModel[] stepPositionArray {
		get{ 
			return new List<StepPositionsModel>(){step1, step2, step3, step4, step5, step6, step7, step8, step9, step10}.ToArray(); 
		}
	}
}
