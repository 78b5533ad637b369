/*
 * Pairs the prefecture ranking data of the two rooms in a battle.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable]
public class RoomRankingModel : BaseModel
{
    public RankingPrefectureModel room1;
    public RankingPrefectureModel room2;
}
