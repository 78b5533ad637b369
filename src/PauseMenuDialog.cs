/*
 * A pause menu during battle. The top page repeats the stage information: name, step progress, win
 * and lose conditions, treasure and zeni counts, and score-attack points. Its buttons switch to
 * reference sub-pages. Initialize selects the top page, decides whether giving up is allowed from
 * the battle state, hides the point widget outside score-attack events, and then fills the labels;
 * UpdateBattlePoint relies on that widget state. Close, give-up and settings hand off to Actions
 * set by the caller, and only Close also calls Remove.
 */
using System;
using UnityEngine;

/// <summary>
/// ポーズメニュー
/// </summary>
public class PauseMenuDialog : NavigationView
{
    /// <summary>
    /// Each value is used as an index into menus, so the array must follow this order: Top at 0
    /// through SpecialSkillList at 4.
    /// </summary>
    private enum MenuType
    {
        Top,    // 初期画面
        TypeDiagram,    // 属性図
        AnomallyStatusList, // 状態異常一覧
        ChangingStatusList, // ステータス変化一覧
        SpecialSkillList,   // スペシャルスキル一覧
    }

    [SerializeField]
    private GameObject navigationBar;

    [SerializeField]
    private UILabel sceneNameLabel;

    // 開始時の情報
    [SerializeField] StepProgressController progressController;
    [SerializeField] UILabel stageNameLabel;
    [SerializeField] UILabel zeniCountLabel;
    [SerializeField] UILabel winConditionLabel;
    [SerializeField] UILabel loseConditionLabel;
    [SerializeField] UILabel zeroTurnLabel;
    [SerializeField] UILabel normalTreasureCountLabel;
    [SerializeField] UILabel middleTreasureCountLabel;
    [SerializeField] UILabel goldTreasureCountLabel;
    [SerializeField] UILabel battlePointCountLabel;
    [SerializeField] UIWidget battlePointWidget;

    // メニュー
    [SerializeField]
    private GameObject[] menus;
    [SerializeField]
    private UIButton giveupButton;

    [SerializeField] UIButton debugMenuButton;

    /// <summary>
    /// 閉じるボタン処理
    /// </summary>
    public System.Action onClickCloseButton;

    /// <summary>
    /// やめるボタン処理
    /// </summary>
    public System.Action onClickGiveUpButton;

    /// <summary>
    /// せっていボタン処理
    /// </summary>
    public System.Action onClickSettingButton;

    public void Initialize()
    {
        SwitchMenu(MenuType.Top);

        progressController.Initialize(false);

        stageNameLabel.text = SingletonMonoBehaviour<BattleController>.Instance.battle.setting.stageSetting.mstStage.name;

        var currentState = SingletonMonoBehaviour<BattleController>.Instance.state;
        // Giving up is disabled while initializing, while waiting for the other player, and after
        // the game is cleared. Every other state enables it.
        var allowGiveUpFlag = currentState != Battle.State.Initializing && currentState != Battle.State.WaitOtherPlayer && currentState != Battle.State.GameClear;
        giveupButton.isEnabled = allowGiveUpFlag;

        // The widget is only ever hidden here, never shown. During an event its visibility is
        // whatever the prefab set.
        if (!SingletonMonoBehaviour<BattleController>.Instance.isScoreAttackEvent)
        {
            // ポイント表示部を非表示にする
            battlePointWidget.gameObject.SetActive(false);
        }

        // In debug builds a missing debug button throws. In other builds the button's active state
        // is left untouched.
        if (Debug.isDebugBuild)
        {
            if (debugMenuButton == null)
            {
                throw new UnityException("PauseMenuDialog -- debugMenuButton is null");
            }
            debugMenuButton.gameObject.SetActive(true);
        }
        UpdateCondition();
        UpdateDropItem();
        UpdateBattlePoint();
    }

    void UpdateCondition()
    {
        BattleController battleController = SingletonMonoBehaviour<BattleController>.Instance;

        // This follows the same rule as the start screen: the former condition gives the win text,
        // the latter gives the lose text, and KillCastle takes precedence.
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
    }

    void UpdateDropItem()
    {
        BattleTreasure treasure = SingletonMonoBehaviour<BattleController>.Instance.battle.treasure;

        // Without treasure data the zeni and chest labels keep their prefab text.
        if (treasure == null)
        {
            return;
        }

        zeniCountLabel.text = treasure.zeniCount.ToString();
        normalTreasureCountLabel.text = treasure.woodNum.ToString();
        middleTreasureCountLabel.text = treasure.silverNum.ToString();
        goldTreasureCountLabel.text = treasure.goldNum.ToString();
    }

    void UpdateBattlePoint()
    {
        // The widget's own active flag, set in Initialize, decides whether points are shown. This
        // call must therefore come after that step.
        if (!battlePointWidget.gameObject.activeSelf)
        {
            return;
        }

        if (battlePointCountLabel != null)
        {
            battlePointCountLabel.text = SingletonMonoBehaviour<BattleController>.Instance.stageTotalBattlePoint.ToString();
        }
    }

    public void OnClickCloseButton()
    {
        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }

        Remove();
    }

    public void OnClickBackButton()
    {
        SwitchMenu(MenuType.Top);
    }

    /// <summary>
    /// Unlike the close button, this does not call Remove, so the dialog stays open until the
    /// callback's owner acts.
    /// </summary>
    public void OnClickGiveUpButton()
    {
        if (onClickGiveUpButton != null)
        {
            onClickGiveUpButton();
        }
    }

    public void OnClickTypeDiagramButton()
    {
        SwitchMenu(MenuType.TypeDiagram);
        // The title is set only on sub-pages. The top page hides the navigation bar, so the stale
        // title is never reset.
        sceneNameLabel.text = Localization.Format(LocalizationKey.BattleMenuTypeDiagram);
    }

    public void OnClickAnomallyStatusButton()
    {
        SwitchMenu(MenuType.AnomallyStatusList);
        sceneNameLabel.text = Localization.Format(LocalizationKey.BattleMenuAnomallyStatusList);
    }

    public void OnClickChangingStatusButton()
    {
        SwitchMenu(MenuType.ChangingStatusList);
        sceneNameLabel.text = Localization.Format(LocalizationKey.BattleMenuChangingStatusList);
    }

    public void OnClickSpecialSkillInfoButton()
    {
        SwitchMenu(MenuType.SpecialSkillList);
        sceneNameLabel.text = Localization.Format(LocalizationKey.BattleMenuSpecialSkillList);
    }

    public void OnClickSettingButton()
    {
        if (onClickSettingButton != null)
        {
            onClickSettingButton();
        }
    }

    private void SwitchMenu(MenuType type)
    {
        // Example: SwitchMenu(MenuType.TypeDiagram) shows the bar and activates only menus[1]. Any
        // array element past index 4 is always switched off.
        navigationBar.SetActive(type != MenuType.Top);

        for (int i = 0; i < menus.Length; ++i)
        {
            menus[i].SetActive(i == (int)type);
        }
    }

    public void OnClickDebugMenu() {
        SingletonMonoBehaviour<DebugManager>.Instance.ShowDebugWindow();
    }
}
