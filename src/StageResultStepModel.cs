/*
 * Holds the ten result steps of a stage as fixed numbered fields and exposes them as one array in
 * step order.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using UnityEngine;

public class StageResultStepModel : BaseModel
{
	public ResultStepPositionModel step1;
	public ResultStepPositionModel step2;
	public ResultStepPositionModel step3;
	public ResultStepPositionModel step4;
	public ResultStepPositionModel step5;
	public ResultStepPositionModel step6;
	public ResultStepPositionModel step7;
	public ResultStepPositionModel step8;
	public ResultStepPositionModel step9;
	public ResultStepPositionModel step10;

	[JsonIgnore]
	public ResultStepPositionModel[] steps{
		get{ 
			return new List<ResultStepPositionModel>(){step1, step2, step3, step4, step5, step6, step7, step8, step9, step10}.ToArray(); 
		}
	}
}
