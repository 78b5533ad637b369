/*
 * Serializable record of one battle's results: counters, logs for four character slots, a step
 * report, fame points and the not_hp0_clear flag.
 */
using UnityEngine;
using System;

[Serializable]
public class BattleReport
{
	public bool not_hp0_clear;
	public int tap_count;
	public int good_count;
	public int cut_count;
	public int fence_count;
	public StageUnitLog chara1;
	public StageUnitLog chara2;
	public StageUnitLog chara3;
	public StageUnitLog chara4;
	public StageReport  steps;
	public int fame_point;
}
