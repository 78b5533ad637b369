/*
 * Plain data row for one top-ranked entry, with its owner, score, rank and the user character
 * itself.
 */
using System.Runtime.Serialization.Json;
using UnityEngine;

public class TopCharacterModel
{
    public int? rank;
    public int? score;
    public int? user_id;
    public string name;
    public string code;
    public int mst_prefecture_id;
    public int? mst_character_id;
    public UserCharacterModel user_character;
}
