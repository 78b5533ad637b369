/*
 * Defines a battle unit that wraps a Character and a mutable Status, plus extension predicates on
 * the status state. Base stats come from the character. Each buffered stat applies the totals that
 * UnitHealth computes from status.healths as base times rate plus add, truncated to int. Skill and
 * respawn countdowns live in Status and are reset from the required turns adjusted by buffs.
 * AdjustStatusToProgressData restores saved progress onto a unit.
 */
using System;
using UnityEngine;
using UniRx;

public static class UnitStatusStateExtension
{
    public static bool IsAttack(this Unit.Status.State state){
        return state == Unit.Status.State.Attack;
    }
    public static bool IsNotAttack(this Unit.Status.State state){
        return !IsAttack(state);
    }

    public static bool IsWillStun(this Unit.Status.State state){
        return state == Unit.Status.State.WillStun;
    }

    public static bool IsStun(this Unit.Status.State state){
        return state == Unit.Status.State.Stun;
    }
    public static bool IsNotStun(this Unit.Status.State state){
        return state != Unit.Status.State.Stun;
    }

    public static bool IsWillRetreat(this Unit.Status.State state){
        return state == Unit.Status.State.WillRetreat;
    }

    public static bool IsRetreat(this Unit.Status.State state){
        return state == Unit.Status.State.Retreat;
    }
    public static bool IsNotRetreat(this Unit.Status.State state){
        return state != Unit.Status.State.Retreat;
    }

    public static bool IsIdle(this Unit.Status.State state){
        return state == Unit.Status.State.Idle;
    }
    public static bool IsNotIdle(this Unit.Status.State state){
        return state != Unit.Status.State.Idle;
    }

    public static bool IsFakeIdle(this Unit.Status.State state){
        return state == Unit.Status.State.FakeIdle;
    }

    public static bool IsSkillEmit(this Unit.Status.State state){
        return state == Unit.Status.State.SkillEmit;
    }

    public static bool IsWillIdle(this Unit.Status.State state){
        return state == Unit.Status.State.WillIdle;
    }


    /// <summary>
    /// Silent covers Stun, Retreat and Idle only; the Will states, SkillEmit and FakeIdle are not
    /// silent here.
    /// </summary>
    public static bool IsSilent(this Unit.Status.State state){
        return IsStun(state) || IsRetreat(state) || IsIdle(state);
    }
    /// <summary>
    /// Adds FakeIdle, so a unit in that state also counts as silent here.
    /// </summary>
    public static bool IsSuperficiallySilent(this Unit.Status.State state){
        return IsSilent(state) || IsFakeIdle(state);
    }
}

[Serializable]
public partial class Unit
{
	[ReadOnlyField]
	public Character character;
	[SerializeField]
	private Status mUnitStatus;
    
	public Status status 
	{
		get{return this.mUnitStatus;}
		private set{this.mUnitStatus = value;}
	}

	private const float BUFFER_MAX_RATE = 10f;

	#region Basic Constructers

	/// <summary>
	/// HP starts at the unbuffered max because status.healths is still null. respawnRemainTurn
	/// starts at 0, and the skill countdown stays at 0 until skillRequireTurn is assigned.
	/// </summary>
	public Unit( Character characterModel)
	{
        this.status = new Status();
		character = characterModel;
		status.hp = this.baseMaxHp;
        this.status.respawnRemainTurn = 0;
	}

	#endregion

	#region MyCharacterModel Properties

	public int assetID { get { return character.image_id;                              } }
	public string name { get { return character.name;                                 } }
	public CharacterType type { get { return character.type;                           } }

	public int rarity { get { return character.rarity;                                 } }



	public int baseMaxHp { get { return character.maxHp;                               } }
	public int baseAttack { get { return character.attack;                             } }
	public int baseDefense { get { return character.defense;                           } }
	public int baseCastleAttack { get { return character.castleAttack;                 } }

    /// <summary>
    /// Assigning this also resets the skill countdown and clears isSkillStandby, so the value in
    /// effect is whatever skillRemainTurnAdd gives at that moment.
    /// </summary>
    public int skillRequireTurn{
        get{ return _skillRequireTurn;}
        set{
            _skillRequireTurn = value;
            this.ResetSkillTurn();
        }
    }
    public int respawnRequireTurn { get { return character.respawn_turn;               } }
    private int _skillRequireTurn;


	public int comboSkillID { get { return character.mstComboSkill == null ? 0 : character.mstComboSkill.id; } }
    public int turnSkillID { get { return character.mstSpecialSkill  == null ? 0 : character.mstSpecialSkill.id;} }
    public int turnSkillLevel { get { return character.specialSkillLevel; } }
	/// <summary>
	/// Stored move is in hundredths, so move 250 gives 2.5.
	/// </summary>
	public float moveMeter { get { return character.move / 100f;                       } }
	public int leaderSkillID { get { return character.mstLeaderSkill == null ? 0 :character.mstLeaderSkill.id ;} }

	public float move_coefficient { get { return character.move_coefficient;           } }

	public int deadPenalty { get { return 200; } }


#endregion

    /// <summary>
    /// Available once the countdown reaches zero or below.
    /// </summary>
    public bool isSpecialSkillAvailable{
        get { return status.skillRemainTurn <= 0; }
    }

	#region UserCharacterModel Properties

	/// <summary>
	/// Shows the special-skill line when the skill is ready and the ordinary turn line otherwise.
	/// </summary>
	public string serif { get { return isSpecialSkillAvailable ? character.userCharacterModel.mstCharacter.serif_turn_special_skill : character.userCharacterModel.mstCharacter.serif_turn; } }

	#endregion

	public void ResetHP()
	{
        // Uses the buffered maximum, so active max-HP buffs are filled too.
        status.hp = bufferedMaxHp;
	}

    /// <summary>
    /// Example: required 5 and a buff add of -2 give 3, while an add of -7 gives -2, which is
    /// clamped to 0. The float add is truncated toward zero first, so -1.5 counts as -1.
    /// </summary>
    public void ResetSkillTurn(){
        status.skillRemainTurn = skillRequireTurn + (int)skillRemainTurnAdd;
        if( status.skillRemainTurn < 0 ) status.skillRemainTurn = 0;
        status.isSkillStandby = false;
    }
    /// <summary>
    /// Follows the same rule as ResetSkillTurn, using the respawn requirement and the revive turn
    /// buff, floored at 0.
    /// </summary>
    public void ResetRespawnTurn(){
        this.status.respawnRemainTurn = this.respawnRequireTurn + (int)reviveRemainTurnAdd;
        if( this.status.respawnRemainTurn < 0 ) this.status.respawnRemainTurn = 0;
    }


    public int hp
    {
        // Taking the minimum means a shrunken buffered maximum caps the reported HP without
        // rewriting status.hp.
        get { 
            return Mathf.Min(status.hp, bufferedMaxHp); 
        }    
        set { 
            // The stored value is clamped to 0 through bufferedMaxHp, so overheal and negative HP
            // are dropped.
            status.hp = Mathf.Clamp( value, 0 , bufferedMaxHp);
        }
    }

    public bool isDeadDamage(int damage){
        // Compares the raw stored HP, not the capped getter, and counts exactly lethal damage as
        // death.
        return status.hp <= damage;
    }

    public float hpRate { get { return Mathf.Clamp01((float)hp / (float)(bufferedMaxHp)); } }

    public bool isStayOwnDefenceArea {
        get{ return status.isStayOwnDefenceArea; }
        set{ status.isStayOwnDefenceArea = value; }
    }
    public bool isStayAntiDefenceArea {
        get{ return status.isStayAntiDefenceArea; }
        set{ status.isStayAntiDefenceArea = value; }
    }

    /// <summary>
    /// Requires a stun and a respawn countdown at zero or below.
    /// </summary>
    public bool CanRevive() {
        return status.isStun && !(status.respawnRemainTurn > 0);
    }


    /// <summary>
    /// True for any array, even an empty one.
    /// </summary>
    public bool hasSomeHealth { get { return status.healths != null;}}

    /// <summary>
    /// Example: attack 100 with rate 1.2 and add 15 gives 135; fractions are dropped by the cast.
    /// </summary>
    public int bufferedAttack{ get { return (int)(baseAttack * attackBuffRate + attackBuffAdd); } }
    public float attackBuffRate {
        get { return UnitHealth.CalcBufferTotalRate(status.healths, UnitHealth.BufferKind.Attack);}
    }
    public float attackBuffAdd {
        get { return UnitHealth.CalcBufferTotalAdd (status.healths, UnitHealth.BufferKind.Attack);}
    }

    public int bufferedDefense{ get { return (int)(baseDefense * defenseBuffRate + defenseBuffAdd); } }
    public float defenseBuffRate {
        get { return UnitHealth.CalcBufferTotalRate(status.healths, UnitHealth.BufferKind.Defense);}
    }
    public float defenseBuffAdd {
        get { return UnitHealth.CalcBufferTotalAdd (status.healths, UnitHealth.BufferKind.Defense);}
    }

    public float maxHpBuffAdd {
        get { return UnitHealth.CalcBufferTotalAdd (status.healths, UnitHealth.BufferKind.Hp);}
    }
    public float maxHpBuffRate {
        get { return UnitHealth.CalcBufferTotalRate(status.healths, UnitHealth.BufferKind.Hp);}
    }
    /// <summary>
    /// Both hp accessors and ResetHP clamp against this value, so changing healths changes
    /// effective HP.
    /// </summary>
    public int bufferedMaxHp{get {return (int)(baseMaxHp * maxHpBuffRate + maxHpBuffAdd); }}
    

    public float castleAttackBuffAdd {
        get { return UnitHealth.CalcBufferTotalAdd (status.healths, UnitHealth.BufferKind.CastleAttack);}
    }
    public float castleAttackBuffRate {
        get { return UnitHealth.CalcBufferTotalRate(status.healths, UnitHealth.BufferKind.CastleAttack);}
    }
    public int bufferedCastleAttack{ get { return (int)(baseCastleAttack * castleAttackBuffRate + castleAttackBuffAdd); } }


    public float moveBuffAdd {
        get { return UnitHealth.CalcBufferTotalAdd (status.healths, UnitHealth.BufferKind.Move);}
    }
    public float moveBuffRate {
        get { return UnitHealth.CalcBufferTotalRate(status.healths, UnitHealth.BufferKind.Move);}
    }
    /// <summary>
    /// Starts from the meter value, so move 250 with rate 1 and add 0 truncates to 2.
    /// </summary>
    public int bufferedMove{ get { return (int)(moveMeter * moveBuffRate + moveBuffAdd); } }

    /// <summary>
    /// The two damage modifiers use only the summed rate; there is no additive part.
    /// </summary>
    public float bufferedCauseDamageIncrease {
        get { return UnitHealth.CalcBufferTotalRate(status.healths, UnitHealth.BufferKind.CauseDamageIncrease);}
    }

    public float bufferedReceiveDamageDecrease {
        get { return UnitHealth.CalcBufferTotalRate(status.healths, UnitHealth.BufferKind.ReceiveDamageDecrease);}
    }

    public float skillRemainTurnAdd {
        get { return UnitHealth.CalcBufferTotalAdd (status.healths, UnitHealth.BufferKind.SkillRemainTurn);}
    }

    public float reviveRemainTurnAdd {
        get { return UnitHealth.CalcBufferTotalAdd (status.healths, UnitHealth.BufferKind.ReviveRemainTurn);}
    }


    /// <summary>
    /// Healths are restored first so that the hp setter clamps against the restored buffered
    /// maximum. status.side must already be set, since the conversion reads it. The turn counters
    /// are copied directly, bypassing the floor at 0 that the Reset methods apply.
    /// </summary>
    public void AdjustStatusToProgressData(UnitDataForSerialize data){
        status.healths = UnitDataForSerialize.ConvertDataToUnitHealths(data.unitHealths, status.side);
        hp = data.remainHP;
        status.skillRemainTurn = data.skillWaitTurn;
        status.respawnRemainTurn = data.reviveWaitTurn;
    }



}
