/*
 * Builds unit records from sheet 0 of a spreadsheet workbook and keeps them on one MonoBehaviour
 * that persists across scenes. Awake keeps the first instance and destroys any later copy, so
 * GetMstUnit always reads the surviving instance. UpdateSpreadsheet reads each row in a fixed
 * column order, skips rows whose first cell starts with "#", and stops at an "[EOF]" row. It runs
 * Verify on every unit and then replaces the whole mstUnits array. Verify only logs errors, so
 * invalid units are still kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MstUnit
{
    public int id;
    public string name;
    public int max_hp;
    public int base_attack;
    public int base_defense;
    public int skill_turn;
    public int respawn_turn;
    public int castle_hp;
    public int charge_skill;
    public int receive_skill;
    public int tap_skill;
    public int leader_skill;
    public float move;
    public int dead_penalty;

    public TacticsCharacter tacticsCharacter;

    public string serif;
}

public class MstUnitData : MonoBehaviour
{
    public MstUnit[] mstUnits;

    public static MstUnitData instance { get; private set; }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void UpdateSpreadsheet(SpreadsheetWorkbook book)
    {
        var arr = new List<MstUnit>();
        // Reading starts at row index 2, so the first two rows are never read as units.
        for (int rowIndex = 2, rowCount = book.GetRowCount(0); rowIndex < rowCount; rowIndex++)
        {
            if (book.GetString(0, rowIndex, 0).StartsWith("#"))
            {
                continue;
            }

            if (book.GetString(0, rowIndex, 0).StartsWith("[EOF]"))
            {
                break;
            }

            // The post-incremented index ties each field to a column: id is column 0, name is 1,
            // dead_penalty is 13, tacticsCharacter is 14 and serif is 15. Inserting a column in
            // the sheet shifts every later field.
            var columnIndex = 0;
            var mstUnit = new MstUnit();
            mstUnit.id = book.GetInteger(0, rowIndex, columnIndex++);
            mstUnit.name = book.GetString(0, rowIndex, columnIndex++);
            mstUnit.max_hp = book.GetInteger(0, rowIndex, columnIndex++);
            mstUnit.base_attack = book.GetInteger(0, rowIndex, columnIndex++);
            mstUnit.base_defense = book.GetInteger(0, rowIndex, columnIndex++);
            mstUnit.skill_turn = book.GetInteger(0, rowIndex, columnIndex++);
            mstUnit.respawn_turn = book.GetInteger(0, rowIndex, columnIndex++);
            mstUnit.castle_hp = book.GetInteger(0, rowIndex, columnIndex++);
            mstUnit.charge_skill = book.GetInteger(0, rowIndex, columnIndex++);
            mstUnit.receive_skill = book.GetInteger(0, rowIndex, columnIndex++);
            mstUnit.tap_skill = book.GetInteger(0, rowIndex, columnIndex++);
            mstUnit.leader_skill = book.GetInteger(0, rowIndex, columnIndex++);
            mstUnit.move = book.GetFloat(0, rowIndex, columnIndex++);
            mstUnit.dead_penalty = book.GetInteger(0, rowIndex, columnIndex++);
            // A cell that is not a TacticsCharacter name is logged and the field keeps its
            // default. The index was already advanced while the argument was built, so serif still
            // reads column 15.
            try
            {
                mstUnit.tacticsCharacter = (TacticsCharacter)Enum.Parse(typeof(TacticsCharacter), book.GetString(0, rowIndex, columnIndex++));
            }
            catch (Exception e)
            {
                Debug.LogError(mstUnit.name + ":" + e.Message);
            }

            mstUnit.serif = book.GetString(0, rowIndex, columnIndex++);
            columnIndex++;
            Verify(mstUnit);
            arr.Add(mstUnit);
        }

        // The array is assigned only after the loop, so an exception partway through the sheet
        // leaves the previous units in place.
        mstUnits = arr.ToArray();
    }

    public static MstUnit GetMstUnit(int id)
    {
        // This returns null when no unit has the id, and throws if no instance has run Awake yet.
        return Array.Find(instance.mstUnits, u => u.id == id);
    }

    /// <summary>
    /// The checks require id and respawn_turn above zero, and castle_hp and move at zero or above,
    /// so a castle_hp of 0 passes.
    /// </summary>
    void Verify(MstUnit mstUnit)
    {
        if (mstUnit.id <= 0)
        {
            Debug.LogError("MstUnitData : 無効なIDが指定されています");
        }

        if (mstUnit.respawn_turn <= 0)
        {
            Debug.LogError("MstUnitData : 無効なrespawn_turnが指定されています id:" + mstUnit.id);
        }

        if (mstUnit.castle_hp < 0)
        {
            Debug.LogError("MstUnitData : 無効なcastle_hpが指定されています id:" + mstUnit.id);
        }

        if (mstUnit.move < 0)
        {
            Debug.LogError("MstUnitData : 無効なmoveが指定されています id:" + mstUnit.id);
        }
    }
}
