/*
 * Serializable record of one unit's spawn: character, position split into x and y, boss and ace
 * flags, and an optional initial buff.
 */
using System;

using UnityEngine;


[Serializable]
public class UnitSpawnerSetting
{
    public Character character;
    public float positionX;
    public float positionY;
    public bool boss;
    public bool ace;
    public int? initialBuffID;

    /// <summary>
    /// relation marks positions from default or party layouts; absolute marks positions read from a
    /// step position model.
    /// </summary>
    public Coordinate coordinate;
    public enum Coordinate
    {
        relation = 0,
        absolute = 0x1,
    }

    public UnitSpawnerSetting(Vector2 pos, Character character, Coordinate coord, bool boss = false, bool ace = false, int? initBuffID = null)
    {
        this.character = character;
        this.positionX = pos.x;
        this.positionY = pos.y;
        this.boss = boss;
        this.ace = ace;
        this.initialBuffID = initBuffID;
        this.coordinate = coord;
    }
}
