/*
 * Keeps one persistent scene object that holds the MstTacticsCharacter list and a SkillCorrect
 * value, with static lookups by id or by TacticsCharacter.
 */
using System.Collections.Generic;
using UnityEngine;

public class MstTacticsCharacterData : MonoBehaviour {


    public static MstTacticsCharacterData instance { get; private set; }

    [ReadOnlyField]
    [SerializeField] List<MstTacticsCharacter> mstTacticsCharacters;

    public int SkillCorrect
    {
        get
        {
            return _SkillCorrect;
        }
    }
    [SerializeField] int _SkillCorrect;

    /// <summary>
    /// The first instance to wake becomes the singleton and survives scene loads; later copies
    /// destroy themselves, so lookups always read the first instance's list.
    /// </summary>
    void Awake() {
        if(instance == null) {
            instance = this;
            GameObject.DontDestroyOnLoad(this.gameObject);
        } else {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// List.Find returns null when no entry matches, and both lookups throw if called before any
    /// instance has run Awake.
    /// </summary>
    public static MstTacticsCharacter GetMstTacticsCharacter(int id)
    {
        return instance.mstTacticsCharacters.Find(u => u.id == id);
    }

    public static MstTacticsCharacter GetTable(TacticsCharacter tacticsCharacter)
    {
        return instance.mstTacticsCharacters.Find(u => u.character == tacticsCharacter);
    }
}
