/*
 * Fills a pre-battle info screen and can remove it after a delay. It sets the win and lose
 * condition texts from the current map, and the text for what decides the match when the turn
 * limit runs out. Initialize is the entry point. It sets up the step progress display, reads
 * everything from the BattleController singleton through UpdateView, and starts the removal timer
 * only when the display time is positive. Each label is set only when a case matches; otherwise it
 * keeps the text it already had.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ゲーム開始前の情報を表示する画面
/// </summary>
public class GameStartView : NavigationView
{
    [SerializeField] UILabel winConditionLabel;
    [SerializeField] UILabel loseConditionLabel;

    [SerializeField] UILabel zeroTurnLabel;

    [SerializeField] StepProgressController stepController;

    /// <summary>
    /// dispTime is in seconds. Zero or a negative value starts no timer, so the view stays until
    /// something else removes it.
    /// </summary>
    public void Initialize(float dispTime)
    {
        stepController.Initialize(true);

        UpdateView();

        if (dispTime > 0)
        {
            StartCoroutine(RemoveAtTimeRoutine(dispTime));
        }
    }

    IEnumerator RemoveAtTimeRoutine(float dispTime)
    {
        // WaitForSeconds counts scaled time, so a lowered Time.timeScale also delays the removal.
        yield return new WaitForSeconds(dispTime);
        Remove();
    }

    void UpdateView()
    {
        BattleController battleController = SingletonMonoBehaviour<BattleController>.Instance;

        // The win label always comes from formerWinCondition and the lose label from
        // latterWinCondition, whichever side the player is on. KillCastle is tested first, so if
        // both states are active the castle text is shown.
        if (battleController.currentMapInfo.formerWinCondition.IsActive(WinCondition.State.KillCastle))
        {
            winConditionLabel.text = Localization.Format(LocalizationKey.WinConditionKillCastle);
        }
        else if (battleController.currentMapInfo.formerWinCondition.IsActive(WinCondition.State.KillUnitAll))
        {
            winConditionLabel.text = Localization.Format(LocalizationKey.WinConditionKillAllUnit);
        }

        if (battleController.currentMapInfo.latterWinCondition.IsActive(WinCondition.State.KillCastle))
        {
            loseConditionLabel.text = Localization.Format(LocalizationKey.LoseConditionKillCastle);
        }
        else if (battleController.currentMapInfo.latterWinCondition.IsActive(WinCondition.State.KillUnitAll))
        {
            loseConditionLabel.text = Localization.Format(LocalizationKey.LoseConditionKillAllUnit);
        }

        // The limit type comes from the current stage step, and the controller is passed along for
        // the side check.
        UpdateZeroTurnLabel(battleController.currentMstStageStep.limitTurnEndtype, battleController);
    }

    void UpdateZeroTurnLabel(MstStageStep.LimitTurnEndType type, BattleController battleController)
    {
        // Only FormerWin and LatterWin depend on the player's side. For example, with FormerWin
        // and ownSide Latter, the lose text is shown. Any value not listed leaves the label
        // unchanged.
        switch (type)
        {
            //0ターン経過時勝利条件を満たした方が勝ち
            case MstStageStep.LimitTurnEndType.FormerWin:
                if (battleController.battle.setting.ownSide == Battle.Side.Former)
                    zeroTurnLabel.text = Localization.Format(LocalizationKey.TurnZeroConditionWinPlayer);    // 勝ち 
                else
                    zeroTurnLabel.text = Localization.Format(LocalizationKey.TurnZeroConditionLosePlayer);    // 負け 
                break;
            //0ターン経過時勝利条件を満たした方が勝ち
            case MstStageStep.LimitTurnEndType.LatterWin:
                if (battleController.battle.setting.ownSide == Battle.Side.Latter)
                    zeroTurnLabel.text = Localization.Format(LocalizationKey.TurnZeroConditionWinPlayer);    // 勝ち 
                else
                    zeroTurnLabel.text = Localization.Format(LocalizationKey.TurnZeroConditionLosePlayer);    // 負け 
                break;
            //0ターン経過時お互いの城のHPが相手より多い方が勝ち
            case MstStageStep.LimitTurnEndType.CastleHPRate:
                zeroTurnLabel.text = Localization.Format(LocalizationKey.TurnZeroConditionCastleHpHigher);    // 城のHP勝利
                break;
            //0ターン経過時お互いのユニットの残りHP割合が相手より多い方が勝ち
            case MstStageStep.LimitTurnEndType.UnitHPRate:
                zeroTurnLabel.text = Localization.Format(LocalizationKey.TurnZeroConditionUnitHpHigher);    // 部隊HP勝利
                break;
            //0ターン経過時お互いのユニット数が相手より多い方が勝ち
            case MstStageStep.LimitTurnEndType.UnitCount:
                zeroTurnLabel.text = Localization.Format(LocalizationKey.TurnZeroConditionUnitSurvival);    // 部隊生存数勝利
                break;
        }
    }
}
