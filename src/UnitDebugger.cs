/*
 * Provides inspector switches for testing a unit in play. Ticking a box in the Inspector makes
 * OnValidate run the matching action on the sibling UnitController and untick the box, so each box
 * works as a one-shot button. The exception is reserveDeath, which Update holds until the battle
 * reaches a matching moment.
 */
using UnityEngine;
using static Battle;

[RequireComponent(typeof(UnitController))]
public class UnitDebugger : MonoBehaviour {

    [SerializeField]
    private int mstSpecialSkillId;

    [SerializeField]
    private int mstComboSkillId;


    [SerializeField]
    private bool specialSkillTest;

    [SerializeField]
    private bool comboSkillTest;

    [SerializeField]
    private bool reviveTest;

    [SerializeField]
    private bool reserveSkillReady;

    [SerializeField]
    private bool reserveDeath;

    [SerializeField]
    private UnitHealth health;

    [SerializeField]
    private bool addHealth;

    private UnitController unitController;

    //-------------------------------------------------------------------------
    #region unity messages and callbacks

    private void Awake()
    {
        // The component looks up its sibling UnitController as soon as it wakes.
        unitController = GetComponent<UnitController>();
    }

    private void Update()
    {
        if (reserveDeath)
        {
            // The kill waits until the battle's current side equals this unit's antiSide and the
            // battle state is Shooting. Until both hold, the flag stays set and is checked again
            // every frame.
            if (SingletonMonoBehaviour<BattleController>.Instance.side == unitController.antiSide &&
                SingletonMonoBehaviour<BattleController>.Instance.state == State.Shooting)
            {
                // A raw value of 999999 is routed through CalcDamage so the usual damage
                // calculation applies before DealFixedDamage. The flag is then cleared, so the
                // kill happens only once per tick of the box.
                var damage = unitController.CalcDamage(999999, 0.0f, 1.0f, CharacterType.Jitsuzai, unitController.isLatter);
                unitController.DealFixedDamage(damage);
                reserveDeath = false;
            }
        }
    }

    private void OnValidate()
    {
        // OnValidate can run in the editor before Awake has cached the controller, so the lookup
        // is repeated here.
        if (unitController == null)
        {
            unitController = GetComponent<UnitController>();
        }

        if (specialSkillTest)
        {
            if (unitController.specialSkill != null)
            {
                unitController.specialSkill.DebugEmit();
            }
            specialSkillTest = false;
        }

        if (comboSkillTest)
        {
            if (unitController.comboSkill != null)
            {
                unitController.comboSkill.DebugEmit();
            }
            comboSkillTest = false;
        }

        if (reviveTest)
        {
            unitController.Revive(false);
            reviveTest = false;
        }

        if (reserveSkillReady)
        {
            // Setting the remaining turns to 1 leaves the skill one turn short of ready.
            unitController.unit.status.skillRemainTurn = 1;
            reserveSkillReady = false;
        }

        if (addHealth)
        {
            unitController.healthController.SetUnitHealth(new UnitHealth(health), null, SetUnitHealthSync.SourceTiming.ByDebug);
            Debug.Log("状態異常/Buffを追加しました。");
            addHealth = false;
        }

        // This runs on every validation, whether or not a switch was ticked. It keeps the
        // inspector's health entry at its full turn count before it is next added.
        health.currentTurn = health.maxTurn;
    }

    #endregion


}
