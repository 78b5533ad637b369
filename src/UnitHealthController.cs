/*
 * Manages a unit's list of status effects (ailments and buffers), which lives in
 * uc.unit.status.healths and is read through the healths property rather than copied. Every change
 * builds a new array and commits it through UpdateHealths: adding in ApplyHealth, curing in
 * RemoveUnitHealth, expiring in ProgressTurn, or clearing on zero HP. UpdateHealths turns an empty
 * array into null, raises current HP when buffered max HP grows, and re-applies the penetrate
 * effect. Effects arriving outside synchronised timings pass an invincibility filter and an
 * incidence check in SetUnitHealth, and only the client responsible for the turn broadcasts them
 * instead of applying them locally. The Apply…HealthEffect methods find a matching entry and carry
 * out its effect on HP, respawn turns or revival.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using rallaren;
using UnityEngine;
using Object = UnityEngine.Object;

#endregion

public class UnitHealthController : MonoBehaviour
{
    /// <summary>
    /// Null until Initialize runs; every member reaches the health list through it, so Initialize
    /// must come first.
    /// </summary>
    private UnitController uc;

    /// <summary>
    /// Returns the unit's stored array itself; it is null rather than empty when there are no
    /// entries, because UpdateHealths stores null for empty arrays.
    /// </summary>
    public UnitHealth[] healths
    {
        get { return uc.unit.status.healths; }
    }

    public Action onUpdatedHealths;

    public void Initialize()
    {
        uc = gameObject.GetComponent<UnitController>();
    }

    public void UpdateHealths(UnitHealth[] healths)
    {
        // Read before the list is replaced so the change in bufferedMaxHp caused by the new list
        // can be measured. Example: max HP going from 100 to 120 with 60 HP left raises HP to 80.
        // A drop in max HP leaves HP alone, and a unit at 0 HP is not raised.
        var beforeMaxHp = uc.unit.bufferedMaxHp;

        uc.unit.status.healths = healths;
        // Empty arrays are stored as null, which is why nearly every reader checks for both null
        // and zero length.
        if (uc.unit.status.healths != null && uc.unit.status.healths.Length == 0)
            uc.unit.status.healths = null;

        // 最大HPが増えた
        if (beforeMaxHp < uc.unit.bufferedMaxHp && uc.unit.hp > 0)
            uc.unit.hp += uc.unit.bufferedMaxHp - beforeMaxHp;

        // Runs after every list change so a newly added Penetrate entry marks the unit penetrable
        // at once; nothing here clears that flag when Penetrate goes away.
        ApplyPenetrateAilmentHealthEffect();
    }

    public void FlushAllBuffer()
    {
        // Passing null drops every entry, forever ones included, unlike CleanUnitHealth which
        // keeps them.
        UpdateHealths(null);
    }

    public void SetUnitHealthOnStartStep(UnitHealth unitHealth)
    {
        // Using a synchronised timing makes SetUnitHealth apply the effect at once, with no
        // incidence check and no broadcast.
        SetUnitHealth(unitHealth, null, SetUnitHealthSync.SourceTiming.AtStartStep);
    }

    public void SetUnitHealthFromConversation(UnitHealth unitHealth)
    {
        SetUnitHealth(unitHealth, null, SetUnitHealthSync.SourceTiming.InConversation);
    }

    // ステップ開始時以外のタイミングで付与する場合は、
    // タイミングに各クライアントで差異がでる
    // 例）会話中に付与した場合、各クライアントにパケットが到達する時間差が発生する
    // そのため、一旦ステップ開始時に付与することとする
    public void SetUnitHealthFromOtherTiming(UnitHealth unitHealth, UnitController taunterUnit)
    {
        // In start-step, wait-other-player and game-clear states the effect counts as a
        // start-of-step effect and is applied locally at once. In any other state it takes the
        // Other path, with its incidence check and broadcast.
        if (SingletonMonoBehaviour<BattleController>.Instance.state == Battle.State.StartStep ||
            SingletonMonoBehaviour<BattleController>.Instance.state == Battle.State.WaitOtherPlayer ||
            SingletonMonoBehaviour<BattleController>.Instance.state == Battle.State.GameClear)
            SetUnitHealth(unitHealth, taunterUnit, SetUnitHealthSync.SourceTiming.AtStartStep);
        else
            SetUnitHealth(unitHealth, taunterUnit, SetUnitHealthSync.SourceTiming.Other);
    }

    /// <summary>
    /// 引き継ぐことができる表記があるか？
    /// </summary>
    /// <param name="_controller"></param>
    /// <returns></returns>
    public bool HasTransableHealth(UnitHealthController _controller)
    {
        // Reads the other controller's list; this controller's own entries play no part in the
        // answer.
        var healths = _controller.healths;
        if (healths == null || (healths != null && healths.Length <= 0))
            return false;

        var ret = true;
        foreach (var _health in healths)
        {
            if (_health.isForever)
                ret = false;
            else
                ret = true;
        }

        return ret;
    }

    /// <summary>
    /// バトル進行中、状態異常バフ・デバフを付与する
    /// </summary>
    /// <param name="unitHealth"></param>
    /// <param name="taunterUnit"></param>
    /// <param name="timing"></param>
    public void SetUnitHealth(UnitHealth unitHealth, UnitController taunterUnit, SetUnitHealthSync.SourceTiming timing)
    {
        // source をcloneしないと、2P側の場合、パケット送信時にvalueChangeが変更されてしまう。
        var health = new UnitHealth(unitHealth);

        // Synchronised timings call ApplyHealth with beforeStart true, which suppresses the
        // on-screen ailment notice and bypasses the incidence check below.
        switch (timing)
        {
            case SetUnitHealthSync.SourceTiming.AtStartStep:
            case SetUnitHealthSync.SourceTiming.InConversation:
            case SetUnitHealthSync.SourceTiming.ByDebug:
                // 同期タイミングで実行
                ApplyHealth(health, taunterUnit, true);
                break;
            case SetUnitHealthSync.SourceTiming.Other:
                // The invincibility filter runs before the incidence check, so a blocked effect
                // never reaches it.
                if (InvalidHealth(health)) return;

                // The chance comes from UnitHealth.CalcIncidenceRate, given the new effect and the
                // current list; if the check fails, the effect is dropped and nothing is sent.
                if (!Util.IsSuccessRate(UnitHealth.CalcIncidenceRate(health, healths), 1)) return;

                // ブロードキャスト対象の場合、同期するまで同期しない
                var battleController = SingletonMonoBehaviour<BattleController>.Instance;

                // 1P : ローカルでApplyHealthを呼ばない。同期パケットが届いたら処理する
                // 2P : ローカルでApplyHealthを呼ばない。同期パケットが届いたら処理する
                if (battleController.liveBattleReporter.IsResponsibleForThisTurn())
                    battleController.liveBattleReporter.BroadcastSetUnitHealth(uc, health, taunterUnit);
                // A client that is not responsible for this turn neither applies nor sends the
                // effect on this path.
                break;
            default:
                // Any unlisted timing throws, so a new SourceTiming value needs a case here.
                throw new UnityException(timing.ToString());
        }
    }

    /// <summary>
    /// バトル進行中、状態異常バフ・デバフを付与する
    /// </summary>
    /// <param name="health"></param>
    /// <param name="taunterUnit"></param>
    /// <param name="beforeStart"></param>
    public void ApplyHealth(UnitHealth health, UnitController taunterUnit, bool beforeStart = false)
    {
        // Invincibility is checked here too, because the synchronised timings in SetUnitHealth
        // reach this method without filtering.
        if (InvalidHealth(health)) return;

        if (health != null) SingletonMonoBehaviour<BattleLogController>.Instance.OnApplyUnitHealth(health);

        // ゲームの仕様上のエラー対応(？)
        if (health.currentTurn == 0)
            health.currentTurn = health.maxTurn;

        // 同種のAilment既存状態異常のチェック
        var foundClone = UnitHealth.GetAilment(healths, health);
        // An entry of the same ailment already exists, as matched by UnitHealth.GetAilment; the
        // new one either replaces it or is discarded.
        if (foundClone != null)
        {
            // A second taunt never replaces the first, so the original taunter stays; this return
            // also skips the apply effect.
            if (health.ailmentKind == UnitHealth.AilmentKind.Taunt)
                return;

            // 現在ターンが大きいほうで残す
            if (foundClone.currentTurn < health.currentTurn)
            {
                // Example: an existing poison with 1 turn left is replaced by a new one with 3. If
                // the new one has 1 and the existing one 3, the list stays as it is, but the apply
                // effect below still shows.
                var newHealthsList = new List<UnitHealth>(healths);
                newHealthsList.Remove(foundClone);
                newHealthsList.Add(health);
                UpdateHealths(newHealthsList.ToArray());
            }
        }
        else
        {
            // The notice shows only for effects that are new to the unit, and not for those
            // applied at synchronised timings.
            if (!beforeStart)
                // 状態異常付与通知
                SingletonMonoBehaviour<BattleActionDispController>.Instance.OnGetAilment(health, uc.side);

            // For a new Invincible entry, the purge below commits through UpdateHealths first, so
            // the list copied afterwards is the purged one and the Invincible entry is added to
            // it.
            List<UnitHealth> newHealthsList = null;
            // 無敵時にすでに不利な状態異常がついている場合は取り除く
            if (health.ailmentKind == UnitHealth.AilmentKind.Invincible && healths != null && healths.Length > 0)
                InvincibleRemoveUnitHealth();

            // 新規のAilment状態異常
            if (healths != null)
                newHealthsList = new List<UnitHealth>(healths);
            else
                newHealthsList = new List<UnitHealth>();

            // Only taunts record their source unit; ProgressTurn later drops a taunt whose taunter
            // is missing, stunned or retreated.
            if (health.ailmentKind == UnitHealth.AilmentKind.Taunt)
                health.taunterUnit = taunterUnit;

            // New entries are appended, so lookups that take the first match still find older
            // entries of the same kind first.
            newHealthsList.Add(health);
            UpdateHealths(newHealthsList.ToArray());
        }

        // 付与するエフェクト
        ShowApplyEffect(health);
    }

    /// <summary>
    /// 不利な状態異常
    /// </summary>
    /// <returns><c>true</c>, if disadvantage ailment was ised, <c>false</c> otherwise.</returns>
    /// <param name="health">Health.</param>
    private bool IsDisadvantageAilment(UnitHealth health)
    {
        // These are the same five kinds that InvalidHealth blocks while the unit is invincible.
        if (health.ailmentKind == UnitHealth.AilmentKind.Poison ||
            health.ailmentKind == UnitHealth.AilmentKind.Curse ||
            health.ailmentKind == UnitHealth.AilmentKind.IceFreezing ||
            health.ailmentKind == UnitHealth.AilmentKind.Sealing ||
            health.ailmentKind == UnitHealth.AilmentKind.Taunt)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 無敵時に不利な状態異常を取り除く
    /// </summary>
    private void InvincibleRemoveUnitHealth()
    {
        // Called from ApplyHealth only when the list is non-null and non-empty.
        if (healths != null && healths.Length <= 0)
            return;

        // Entries are removed from a copy, so the stored array stays untouched until the final
        // commit.
        var forSourceList = new List<UnitHealth>();
        for (var i = 0; i < healths.Length; i++)
        {
            forSourceList.Add(healths[i]);
        }

        UnitHealth health = null;
        for (var i = 0; i < forSourceList.Count; i++)
        {
            health = forSourceList[i];
            // Forever entries always survive an invincibility purge.
            if (health.isForever == true)
                continue;

            // An entry with a set ailmentKind is judged only by IsDisadvantageAilment and is never
            // checked as a buffer.
            if (health.ailmentKind != 0)
            {
                if (IsDisadvantageAilment(health) == true)
                {
                    forSourceList.Remove(health);
                    // Setting i to -1 restarts the scan at index 0 after the loop increment,
                    // because Remove shifts the later entries down; no entry is skipped.
                    i = -1;
                }

                continue;
            }

            if (health.bufferKind != 0)
            {
                // Any buffer kind with valueChange of zero or less counts as harmful here, a wider
                // rule than InvalidHealth, which blocks only negative values on four kinds.
                if (health.valueChange <= 0)
                {
                    forSourceList.Remove(health);
                    i = -1;
                }
                continue;
            }
        }

        // Commits even when nothing was removed, so UpdateHealths' HP and penetrate handling still
        // runs.
        UpdateHealths(forSourceList.ToArray());
    }

    /// <summary>
    /// 状態異常・バフ・デバフを治療する
    /// </summary>
    /// <param name="_health"></param>
    public void RemoveUnitHealth(UnitHealth _health)
    {
        // _health is a cure request, not an entry to find: if its bufferKind is set it selects
        // which buffers go, otherwise its ailmentKind selects ailments.
        if (healths == null || (healths != null && healths.Length <= 0))
            return;

        var forSourceList = new List<UnitHealth>();
        for (var i = 0; i < healths.Length; i++)
        {
            forSourceList.Add(healths[i]);
        }

        UnitHealth health = null;
        if (_health.bufferKind != 0)
        {
            for (var i = 0; i < forSourceList.Count; i++)
            {
                health = forSourceList[i];
                if (health.bufferKind == 0)
                    continue;
                if (health.isForever == true)
                    continue;

                var isFind = false;
                // All removes every non-forever buffer, and AllOfBuffer and AllOfDebuffer defer to
                // CheckBuffer and CheckDebuffer. Any other bufferKind in the request matches
                // nothing, so nothing is removed.
                if (_health.bufferKind == UnitHealth.BufferKind.All)
                {
                    // 治療対象のバフが見つかったら
                    isFind = true;
                }
                else if (_health.bufferKind == UnitHealth.BufferKind.AllOfBuffer)
                {
                    if (CheckBuffer(health))
                    {
                        // 治療対象のバフが見つかったら
                        isFind = true;
                    }
                }
                else if (_health.bufferKind == UnitHealth.BufferKind.AllOfDebuffer)
                {
                    if (CheckDebuffer(health))
                    {
                        // 治療対象のデバフが見つかったら
                        isFind = true;
                    }
                }

                if (isFind == true)
                {
                    forSourceList.Remove(health);
                    // Restarts the scan from the start after each removal, since Remove shifts the
                    // later entries down.
                    i = -1;
                }
            }
        }
        else if (_health.ailmentKind != 0)
        {
            for (var i = 0; i < forSourceList.Count; i++)
            {
                health = forSourceList[i];
                if (health.ailmentKind == 0)
                    continue;
                if (health.isForever == true)
                    continue;

                // Ailment All cures every non-forever ailment; any other kind cures only entries
                // of exactly that kind.
                if (_health.ailmentKind == UnitHealth.AilmentKind.All ||
                    _health.ailmentKind != UnitHealth.AilmentKind.All && health.ailmentKind == _health.ailmentKind)
                {
                    forSourceList.Remove(health);
                    i = -1;
                }
            }
        }

        // Commits even when nothing matched, or when the request set neither kind.
        UpdateHealths(forSourceList.ToArray());
    }

    /// <summary>
    /// Buffチェック
    /// </summary>
    /// <param name="health"></param>
    /// <returns></returns>
    private bool CheckBuffer(UnitHealth health)
    {
        // EveryTurnHeal, CauseDamageIncrease and ReceiveDamageDecrease count as buffs whatever
        // their value; any other buffer counts when its valueChange is zero or more.
        if (health.bufferKind == 0)
            return false;

        // 1ターン毎のダメージ・回復系
        if (health.bufferKind == UnitHealth.BufferKind.EveryTurnHeal ||
            health.bufferKind == UnitHealth.BufferKind.CauseDamageIncrease ||
            health.bufferKind == UnitHealth.BufferKind.ReceiveDamageDecrease ||
            health.valueChange >= 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Debuffチェック
    /// </summary>
    /// <param name="health"></param>
    /// <returns></returns>
    private bool CheckDebuffer(UnitHealth health)
    {
        // EveryTurnDamage counts as a debuff whatever its value; any other buffer counts when its
        // valueChange is zero or less, so a zero-valued buffer matches both this and CheckBuffer.
        if (health.bufferKind == 0)
            return false;

        // 1ターン毎のダメージ・回復系
        if (health.bufferKind == UnitHealth.BufferKind.EveryTurnDamage ||
            health.valueChange <= 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Ignore以外の状態異常を引き継ぐ
    /// </summary>
    /// <param name="_healthController"></param>
    /// <param name="_unit"></param>
    public void TransUnitHealth(UnitHealthController _healthController, UnitController _unit)
    {
        // Each non-forever entry of the other controller goes through
        // SetUnitHealthFromOtherTiming, so the battle state decides between immediate apply and
        // the checked, broadcast path. SetUnitHealth clones each entry, and _unit is passed as
        // taunter for all of them.
        var healths = _healthController.healths;
        for (int i = 0; i < healths.Length; i++)
        {
            if (healths[i].isForever)
                continue;

            SetUnitHealthFromOtherTiming(healths[i], _unit);
        }
    }

    /// <summary>
    /// 非ForeverなHealthを取り除く
    /// </summary>
    public void CleanUnitHealth()
    {
        if (healths == null || (healths != null && healths.Length <= 0))
            return;

        var forSourceList = new List<UnitHealth>();
        for (var i = 0; i < healths.Length; i++)
        {
            forSourceList.Add(healths[i]);
        }

        // Only forever entries survive; the scan restarts after each removal, as in the methods
        // above.
        for (var i = 0; i < forSourceList.Count; i++)
        {
            if (forSourceList[i].isForever == false)
            {
                forSourceList.Remove(forSourceList[i]);
                i = -1;
            }
        }

        UpdateHealths(forSourceList.ToArray());
    }

    public void RemoveHealthByOwner(string ownerGUID)
    {
        if (healths == null) return;
        // With no entry from that owner, the method returns before UpdateHealths, so no commit
        // happens.
        if (!ContainHealthByOwner(ownerGUID)) return;

        // UnitHealth.RemoveHealthByOwner produces the filtered array that is committed.
        UpdateHealths(UnitHealth.RemoveHealthByOwner(healths, ownerGUID));
    }

    // HPが0になった場合に実行される
    public void RemoveHealthByEmptyHP(bool isStun)
    {
        if (healths == null || healths.Length <= 0)
            return;

        // Removal happens on a copy while the loop walks the original array, so the iteration is
        // not disturbed.
        var newHealthsList = new List<UnitHealth>(healths);
        foreach (var health in healths)
        {
            // While stunned, Blessing and Curse are kept whatever their flags. Otherwise every
            // entry goes unless it is forever, and forever entries go too when isReleasedByEmptyHP
            // is set.
            if (health.ailmentKind == UnitHealth.AilmentKind.Blessing || health.ailmentKind == UnitHealth.AilmentKind.Curse)
            {
                if (isStun == false)
                {
                    if (health.isForever == false || health.isReleasedByEmptyHP == true)
                        newHealthsList.Remove(health);
                }
            }
            else
            {
                if (health.isForever == false || health.isReleasedByEmptyHP == true)
                    newHealthsList.Remove(health);
            }
        }

        UpdateHealths(newHealthsList.ToArray());
    }

    //---------------------------------------------------------------------
    // HELPER METHODS
    //---------------------------------------------------------------------

    public bool ContainHealthByOwner(string ownerGUID)
    {
        if (healths == null) return false;

        // Plain string equality, so a null ownerGUID matches entries whose owner is also null.
        return Array.Exists(healths, health => health.ownerGUID == ownerGUID);
    }

    public void ProgressTurn()
    {
        // 1ターン毎の効果表現表示
        ShowEffectEveryTurn();

        if (healths == null) return;

        var newHealths = new List<UnitHealth>();
        foreach (var health in uc.unit.status.healths)
        {
            // Every entry loses a turn, including those kept below only because they are Blessing
            // or forever.
            health.DecreaseTurn();

            // Example: an entry at 1 turn drops to 0 and is discarded unless it is Blessing or
            // forever; Blessing therefore stays with a zero or negative count.
            if (health.currentTurn > 0 || health.ailmentKind == UnitHealth.AilmentKind.Blessing || health.isForever == true)
            {
                newHealths.Add(health);

                // 追加 挑発生存チェック
                if (health.ailmentKind == UnitHealth.AilmentKind.Taunt &&
                    TauntAliveCheck(health) == false)
                {
                    // A taunt that is otherwise kept is dropped once TauntAliveCheck fails.
                    newHealths.Remove(health);
                }
            }
        }

        // Iterates the stored array rather than the healths property, but it is the same array;
        // the commit stores null if nothing survived.
        UpdateHealths(newHealths.ToArray());
    }


    /// <summary>
    /// 追加 挑発が生存しているかのチェック
    /// </summary>
    /// <param name="health"></param>
    /// <returns></returns>
    private bool TauntAliveCheck(UnitHealth health)
    {
        // A taunt with no recorded taunter counts as dead, for example one applied through an
        // ailment counter, which passes null as taunter.
        if (health.taunterUnit == null)
            return false;

        // Unit Hpが0になったかの確認
        if (health.taunterUnit.unit.status.isStun ||
            health.taunterUnit.unit.status.isRetreat)
        {
            return false;
        }

        return true;
    }

    public void RemoveTaunt()
    {
        if (uc.unit.status.healths == null || (uc.unit.status.healths != null && uc.unit.status.healths.Length <= 0))
            return;

        var forSourceList = new List<UnitHealth>();
        for (var i = 0; i < uc.unit.status.healths.Length; i++)
        {
            forSourceList.Add(uc.unit.status.healths[i]);
        }

        // Only the first taunt is removed; breaking right after Remove also stops the foreach
        // before it would move on over the changed list.
        foreach (var health in forSourceList)
        {
            if (health.ailmentKind == UnitHealth.AilmentKind.Taunt)
            {
                forSourceList.Remove(health);
                break;
            }
        }

        UpdateHealths(forSourceList.ToArray());
    }

    //
    // Private Methods
    //

    private void ShowApplyEffect(UnitHealth newHealth)
    {
        // Only ailment-mode entries show the hit effect; buffers show nothing when applied.
        if (newHealth.disableEffect)
            return;

        if (newHealth.healthMode == UnitHealth.HelthMode.Ailment)
        {
            SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("normalHit", transform);
            return;
        }
    }

    private void ShowEffectEveryTurn()
    {
        var healthsAilments = UnitHealth.GetAilments(healths);
        if (healthsAilments == null) return;

        foreach (UnitHealth health in healthsAilments)
        {
            switch (health.ailmentKind)
            {
                case UnitHealth.AilmentKind.Poison:
                    continue;
            }
        }
    }

    private void ShowIcon(bool isShow)
    {
    }

    /// <summary>
    /// Returns the first match only, so when several entries share a kind, the oldest one drives
    /// the single-entry Apply…HealthEffect methods.
    /// </summary>
    private UnitHealth FindUnitHealth(UnitHealth.AilmentKind ailmentKind)
    {
        if (healths == null || healths.Length <= 0) return null;
        return healths.Find(h => h.ailmentKind == ailmentKind);
    }

    private UnitHealth FindUnitHealthBuffer(UnitHealth.BufferKind bufferKind)
    {
        if (healths == null || healths.Length <= 0) return null;
        return healths.Find(h => h.bufferKind == bufferKind);
    }

    /// <summary>
    /// Returns null for an empty list but an empty array when nothing matches; the caller checks
    /// for both.
    /// </summary>
    private UnitHealth[] FindUnitHealths(UnitHealth.AilmentKind ailmentKind)
    {
        if (healths == null || healths.Length <= 0) return null;
        return Array.FindAll(healths, h => h.ailmentKind == ailmentKind);
    }

    /// <summary>
    /// These wrappers report whether a matching entry exists, not whether it did anything: poison
    /// on a unit at 0 HP still returns true.
    /// </summary>
    public bool ApplyPoisonAilmentHealthEffect()
    {
        var health = FindUnitHealth(UnitHealth.AilmentKind.Poison);
        if (health == null) return false;

        ApplyPoisonEffect(health);
        return true;
    }

    public bool ApplyCurseAilmentHealthEffect()
    {
        var health = FindUnitHealth(UnitHealth.AilmentKind.Curse);
        if (health == null) return false;

        ApplyCurseEffect(health);
        return true;
    }

    public bool ApplyVitalityAilmentHealthEffect()
    {
        var health = FindUnitHealth(UnitHealth.AilmentKind.Vitality);
        if (health == null) return false;

        ApplyVitalityEffect(health);
        return true;
    }

    public bool ApplyBlessingAilmentHealthEffect()
    {
        var health = FindUnitHealth(UnitHealth.AilmentKind.Blessing);
        if (health == null) return false;

        ApplyBlessingEffect(health);
        return true;
    }

    /// <summary>
    /// Returns the damage amount from ApplyIceFreezingEffect, or 0 when there is no freeze entry.
    /// </summary>
    public int ApplyIceFreezingAilmentHealthEffect()
    {
        var health = FindUnitHealth(UnitHealth.AilmentKind.IceFreezing);
        if (health == null) return 0;

        var recoveredHp = ApplyIceFreezingEffect(health);
        return recoveredHp;
    }

    /// <summary>
    /// Unlike the single-entry wrappers, every AilmentCounter entry fires against hitUnit.
    /// </summary>
    public bool ApplyAilmentCounterAilmentHealthEffect(UnitController hitUnit)
    {
        var healths = FindUnitHealths(UnitHealth.AilmentKind.AilmentCounter);
        if (healths == null || healths.Length == 0) return false;

        foreach (var health in healths)
        {
            ApplyAilmentCounterEffect(health, hitUnit);
        }
        return true;
    }

    public bool ApplyPenetrateAilmentHealthEffect()
    {
        var health = FindUnitHealth(UnitHealth.AilmentKind.Penetrate);
        if (health == null) return false;

        ApplyPenetrateEffect(health);
        return true;
    }

    public bool ApplyEveryTurnDamageHealthEffect()
    {
        var health = FindUnitHealthBuffer(UnitHealth.BufferKind.EveryTurnDamage);
        if (health == null) return false;

        ApplyEveryTurnDamageEffect(health);
        return true;
    }

    /// <summary>
    /// Unlike the other wrappers, this one returns nothing, so callers cannot tell whether a heal
    /// entry was found.
    /// </summary>
    public void ApplyEveryTurnHealHealthEffect()
    {
        var health = FindUnitHealthBuffer(UnitHealth.BufferKind.EveryTurnHeal);
        if (health == null) return;

        ApplyEveryTurnHealEffect(health);
    }

    //
    // ailment effects
    //

    private void ApplyPoisonEffect(UnitHealth ailmentHealth)
    {
        if (uc.unit.hp <= 0)
            return;

        if (ailmentHealth == null || ailmentHealth.healthMode != UnitHealth.HelthMode.Ailment ||
            ailmentHealth.ailmentKind != UnitHealth.AilmentKind.Poison) return;

        // valueChange is a percentage of buffered max HP, truncated: 10 with 255 max HP is 25.5,
        // so 25 damage.
        var damage = (int)(ailmentHealth.valueChange / 100f * uc.unit.bufferedMaxHp);
        // The poison notice shows only for positive damage, but DealFixedDamage runs even when the
        // amount is 0.
        if (damage > 0)
            SingletonMonoBehaviour<BattleActionDispController>.Instance.OnDamageByPoison(uc.side);
        uc.DealFixedDamage(damage, true, false, false);
    }

    private void ApplyCurseEffect(UnitHealth ailmentHealth)
    {
        // A stunned unit neither has respawn turns added nor loses the curse entry here.
        if (uc.unit.status.isStun)
            return;

        if (ailmentHealth == null || ailmentHealth.healthMode != UnitHealth.HelthMode.Ailment ||
            ailmentHealth.ailmentKind != UnitHealth.AilmentKind.Curse) return;

        // valueChange is truncated and added to the respawn countdown; GetCurseAilmentTurn reports
        // the same number.
        uc.unit.status.respawnRemainTurn += (int)ailmentHealth.valueChange;

        // 復活状態異常を解除する
        if (healths != null && healths.Length > 0)
        {
            // Curse acts once: the entry is removed as soon as its turns are added.
            var newHealthsList = new List<UnitHealth>(healths);
            newHealthsList.Remove(ailmentHealth);
            UpdateHealths(newHealthsList.ToArray());
        }
    }

    private void ApplyVitalityEffect(UnitHealth ailmentHealth)
    {
        if (uc.unit.hp <= 0)
            return;

        if (ailmentHealth == null || ailmentHealth.healthMode != UnitHealth.HelthMode.Ailment ||
            ailmentHealth.ailmentKind != UnitHealth.AilmentKind.Vitality) return;

        // A unit already at or above buffered max HP gets no heal and no notice.
        if (uc.unit.hp >= uc.unit.bufferedMaxHp)
            return;

        // Same percentage maths as poison: 5 with 200 max HP heals 10.
        var healAmount = (int)(ailmentHealth.valueChange / 100f * uc.unit.bufferedMaxHp);
        if (healAmount > 0)
            SingletonMonoBehaviour<BattleActionDispController>.Instance.OnHealByVitality(uc.side);

        uc.ApplyHeal(healAmount, true, false);
    }

    private void ApplyBlessingEffect(UnitHealth ailmentHealth)
    {
        // Blessing acts only on a stunned unit; otherwise the entry waits, and ProgressTurn keeps
        // it whatever its turn count.
        if (uc.unit.status.isStun == false)
            return;

        if (ailmentHealth == null || ailmentHealth.healthMode != UnitHealth.HelthMode.Ailment ||
            ailmentHealth.ailmentKind != UnitHealth.AilmentKind.Blessing ||
            ailmentHealth.isEffectApplied == true) return;

        // Marked before any state changes, so another call with this same entry returns early at
        // the guard above.
        ailmentHealth.isEffectApplied = true;

        // The respawn countdown is cleared whether or not the unit is revived below.
        uc.unit.status.respawnRemainTurn = 0;
        SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("blessing", uc.transform);

        // Revival happens only at 0 HP, with a percentage heal: 30 with 150 max HP revives with
        // 45.
        if (uc.unit.hp <= 0)
        {
            var healAmount = (int)(ailmentHealth.valueChange / 100f * uc.unit.bufferedMaxHp);
            uc.Revive(false, false, healAmount, false);
        }

        // 死亡ステータスから復帰する
        var newStatusList = new List<UnitHealth>(healths);
        // The entry is used up once applied, so Blessing acts only once per entry.
        newStatusList.Remove(ailmentHealth);
        UpdateHealths(newStatusList.ToArray());

        SingletonMonoBehaviour<BattleActionDispController>.Instance.OnReviveByBlessing(uc.side);
    }

    private void ApplyEveryTurnDamageEffect(UnitHealth bufferHealth)
    {
        if (uc.unit.hp <= 0)
            return;

        if (bufferHealth == null || bufferHealth.healthMode != UnitHealth.HelthMode.Buffer ||
            bufferHealth.bufferKind != UnitHealth.BufferKind.EveryTurnDamage) return;

        var recoveredHp = 0;
        // Value bias deals a flat amount; any other bias takes a percentage of buffered max HP,
        // rounded up: 3 percent of 150 is 4.5, so 5.
        if (bufferHealth.biasType == UnitHealth.BiasType.Value)
            recoveredHp = (int)bufferHealth.valueChange;
        else
            recoveredHp = Mathf.CeilToInt(uc.unit.bufferedMaxHp * (bufferHealth.valueChange * 0.01f));

        uc.DealFixedDamage(recoveredHp, true, false, false);
    }

    private void ApplyEveryTurnHealEffect(UnitHealth bufferHealth)
    {
        if (uc.unit.hp <= 0)
            return;

        if (bufferHealth == null || bufferHealth.healthMode != UnitHealth.HelthMode.Buffer ||
            bufferHealth.bufferKind != UnitHealth.BufferKind.EveryTurnHeal) return;

        if (uc.unit.hp >= uc.unit.bufferedMaxHp)
            return;

        // Same maths as every-turn damage: Value is a flat amount, otherwise a percentage of
        // buffered max HP rounded up.
        var recoveredHp = 0;
        if (bufferHealth.biasType == UnitHealth.BiasType.Value)
            recoveredHp = (int)bufferHealth.valueChange;
        else
            recoveredHp = Mathf.CeilToInt(uc.unit.bufferedMaxHp * (bufferHealth.valueChange * 0.01f));

        uc.ApplyHeal(recoveredHp, false, false);
    }

    public bool hasSealingAilment()
    {
        if (healths == null || healths.Length <= 0) return false;
        var health = Array.Find(healths, ailment => ailment.ailmentKind == UnitHealth.AilmentKind.Sealing);
        return health != null;
    }

    public bool hasIceFreezingAilment()
    {
        if (healths == null || healths.Length <= 0) return false;
        var health = Array.Find(healths, ailment => ailment.ailmentKind == UnitHealth.AilmentKind.IceFreezing);
        return health != null;
    }

    private int ApplyIceFreezingEffect(UnitHealth ailmentHealth)
    {
        if (uc.unit.hp <= 0)
            return 0;

        if (ailmentHealth == null || ailmentHealth.healthMode != UnitHealth.HelthMode.Ailment ||
            ailmentHealth.ailmentKind != UnitHealth.AilmentKind.IceFreezing) return 0;

        // Requests damage equal to the unit's current HP, and the amount DealFixedDamage returns
        // is passed back to the caller.
        int damage = uc.DealFixedDamage(uc.unit.hp, true, false, false);

        // 冷却状態異常を解除する
        if (healths != null && healths.Length > 0)
        {
            // Freezing acts once: the entry is removed right after its damage.
            var newHealthsList = new List<UnitHealth>(healths);
            newHealthsList.Remove(ailmentHealth);
            UpdateHealths(newHealthsList.ToArray());
        }

        return damage;
    }

    private void ApplyAilmentCounterEffect(UnitHealth ailmentHealth, UnitController hitUnit)
    {
        AilmentCounter counter = ailmentHealth.ailmentCounter;
        // A counter whose own kind is AilmentCounter is ignored, so a counter cannot hand out
        // another counter.
        if (hitUnit == null || counter == null || counter.ailmentKind == UnitHealth.AilmentKind.AilmentCounter)
            return;

        // A fresh Rate-biased entry is built from the counter and goes through the hit unit's
        // timing choice with no taunter, so a counter taunt later fails TauntAliveCheck.
        hitUnit.healthController.SetUnitHealthFromOtherTiming(new UnitHealth(counter.ailmentKind, UnitHealth.BiasType.Rate, counter.valueChange, counter.maxTurn), null);
    }

    public bool HasTauntAilment()
    {
        if (healths == null || healths.Length <= 0) return false;
        var health = Array.Find(healths, ailment => ailment.ailmentKind == UnitHealth.AilmentKind.Taunt);
        return health != null;
    }

    public bool HasCurseAilment()
    {
        if (healths == null || healths.Length <= 0) return false;
        var health =
            Array.Find(healths, ailment => ailment.ailmentKind == UnitHealth.AilmentKind.Curse);
        return health != null;
    }

    public int GetCurseAilmentTurn()
    {
        int result = 0;

        if (healths == null || healths.Length <= 0)
            return 0;

        var health =
            Array.Find(healths, ailment => ailment.ailmentKind == UnitHealth.AilmentKind.Curse);
        if (health != null)
        {
            // Truncated the same way ApplyCurseEffect truncates it when adding to respawn turns.
            result = (int)health.valueChange;
        }

        return result;
    }

    private void ApplyPenetrateEffect(UnitHealth ailmentHealth)
    {
        if (uc.unit.hp <= 0)
            return;

        if (ailmentHealth == null || ailmentHealth.healthMode != UnitHealth.HelthMode.Ailment ||
            ailmentHealth.ailmentKind != UnitHealth.AilmentKind.Penetrate) return;

        // Only ever sets the flag; nothing in this class clears it.
        uc.isPenetrable = true;
    }

    public bool HasMetalizedAilment()
    {
        if (healths == null || healths.Length <= 0) return false;
        var health = Array.Find(healths, ailment => ailment.ailmentKind == UnitHealth.AilmentKind.Metalized);
        return health != null;
    }

    public bool HasInvincibleAilment()
    {
        if (healths == null || healths.Length <= 0) return false;
        var health = Array.Find(healths, ailment => ailment.ailmentKind == UnitHealth.AilmentKind.Invincible);
        return health != null;
    }

    /// <summary>
    /// 無敵状態にかかっていたら不利な状態異常とマイナス補正BUFFは付与されない
    /// </summary>
    /// <param name="health"></param>
    /// <returns></returns>
    private bool InvalidHealth(UnitHealth health)
    {
        // Only while Invincible is present: the disadvantage ailments are blocked, and Attack,
        // Defense, CastleAttack or Move buffers are blocked only when negative. For example,
        // Attack −10 is blocked, but Attack +10, Defense 0 and any EveryTurnDamage pass.
        if (HasInvincibleAilment())
        {
            // A set ailmentKind decides the result on its own; bufferKind is checked only when
            // ailmentKind is unset.
            if (health.ailmentKind != 0)
            {
                if (health.ailmentKind == UnitHealth.AilmentKind.Poison ||
                    health.ailmentKind == UnitHealth.AilmentKind.Curse ||
                    health.ailmentKind == UnitHealth.AilmentKind.IceFreezing ||
                    health.ailmentKind == UnitHealth.AilmentKind.Sealing ||
                    health.ailmentKind == UnitHealth.AilmentKind.Taunt)
                {
                    return true;
                }
            }
            else if (health.bufferKind != 0)
            {
                if (health.bufferKind == UnitHealth.BufferKind.Attack ||
                    health.bufferKind == UnitHealth.BufferKind.Defense ||
                    health.bufferKind == UnitHealth.BufferKind.CastleAttack ||
                    health.bufferKind == UnitHealth.BufferKind.Move)
                {
                    if (health.valueChange < 0) return true;
                }
            }
        }

        return false;
    }
}
