/*
 * Shows one buff or ailment icon with its value and remaining turns. Assigning healthStatus drives
 * everything: a null value hides the item, otherwise Initialize picks the buffer or ailment layout
 * from the health mode and kind, and hides the item when neither applies. Labels, colours and the
 * sprite name all come from fields of the assigned UnitHealth.
 */
using UnityEngine;

/// <summary>
/// バトル画面で状態異常とバフを表示するView制御クラス
/// </summary>
public class UnitStatusItem : ViewController
{
    #region Variables

    // 残りターン数ラベル
    [SerializeField]
    UILabel turnCountLabel;

    [SerializeField]
    UILabel effectValueLabel;

    [SerializeField]
    UISprite statusIconSprite;

    // 状態異常とバフの管理クラス
    private UnitHealth _healthStatus;

    #endregion
    #region Properties

    public UnitHealth healthStatus
    {
        set 
        {
            _healthStatus = value;
            if (_healthStatus != null)
            {
                // Each non-null assignment rebuilds the labels and sprite from the new value.
                Initialize();
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
        get { return _healthStatus; }
    }

    #endregion

    # region Initialization

    private void Initialize()
    {
        // A buffer entry needs a non-Empty bufferKind and an ailment entry a non-Empty
        // ailmentKind; the buffer test runs first.
        if(healthStatus.healthMode == UnitHealth.HelthMode.Buffer && healthStatus.bufferKind != UnitHealth.BufferKind.Empty)
        {
            InitBufferStatusView();
            return;
        }

        if(healthStatus.healthMode == UnitHealth.HelthMode.Ailment && healthStatus.ailmentKind != UnitHealth.AilmentKind.Empty)
        {
            InitAbnormalStatusView();
            return;
        }
        // 状態異常とバフはどれも無い場合、非表示にします。
        this.gameObject.SetActive(false);
    }

    void InitBufferStatusView()
    {
        // valueChange is shown as a percent, e.g. 20 gives "20%" and -15 gives "-15%".
        effectValueLabel.text = healthStatus.valueChange + "%";

        // Turn text rule shared with the ailment view: infinite effects show the localized
        // infinity text, timed ones the current turn, and anything else hides the label.
        if (healthStatus.isForever)
        {
            turnCountLabel.text = Localization.Get (LocalizationKey.HealthTurnInfinity);
        }
        else if(healthStatus.maxTurn > 0)
        {
            // バフの効果時間が無限ではない場合、バフの残りターン数を更新します
            turnCountLabel.text = healthStatus.currentTurn.ToString();
        }
        else
        {
            turnCountLabel.gameObject.SetActive(false);
        }

        string statusIconName;
        // Damage increase and decrease use the buffer prefix with a fixed suffix, the two
        // every-turn kinds use fixed leader-skill icon names, and every other kind uses the
        // prefix, the kind name and a buff or debuff suffix.
        if(healthStatus.bufferKind == UnitHealth.BufferKind.CauseDamageIncrease)
        {
            statusIconName = UnitStatusView.BUFFER_ICON_NAME + "DamageIncrease";
        }
        else if(healthStatus.bufferKind == UnitHealth.BufferKind.ReceiveDamageDecrease)
        {
            statusIconName = UnitStatusView.BUFFER_ICON_NAME + "DamageDecrease";
        }
        else if (healthStatus.bufferKind == UnitHealth.BufferKind.EveryTurnDamage)
        {
            statusIconName = "LeaderSkillEffectIcon_EveryTurnDamage";
        }
        else if (healthStatus.bufferKind == UnitHealth.BufferKind.EveryTurnHeal)
        {
            statusIconName = "LeaderSkillEffectIcon_EveryTurnHeal";
        }
        else
        {
            statusIconName = UnitStatusView.BUFFER_ICON_NAME + healthStatus.bufferKind.ToString();
            // 通常ステータスアップはValueChangeがプラスなのかマイナスなのかで識別する
            if(healthStatus.valueChange >= 0)
            {
                statusIconName += UnitStatusView.BUFFER_ICON_NAME_BUFF;
            }
            else
            {
                statusIconName += UnitStatusView.BUFFER_ICON_NAME_DEBUFF;
            }
        }

        // Every-turn damage is red and every-turn heal cyan whatever the sign; other kinds are
        // cyan at zero or above and red below.
        if (healthStatus.bufferKind == UnitHealth.BufferKind.EveryTurnDamage)
        {
            effectValueLabel.color = Color.red;
        }
        else if(healthStatus.bufferKind == UnitHealth.BufferKind.EveryTurnHeal)
        {
            effectValueLabel.color = Color.cyan;
        }
        else if(healthStatus.valueChange >= 0)
        {
            // ステータスアップ
            effectValueLabel.color = Color.cyan;
        }
        else
        {
            // ステータスダウン
            effectValueLabel.color = Color.red;
        }
        statusIconSprite.spriteName = statusIconName;
    }

    void InitAbnormalStatusView()
    {
        if (healthStatus.isForever)
        {
            turnCountLabel.text = Localization.Get (LocalizationKey.HealthTurnInfinity);
        }
        else if(healthStatus.maxTurn > 0)
        {
            // 状態異常の効果時間が無限ではない場合、残りターン数を更新します
            turnCountLabel.text = healthStatus.currentTurn.ToString();
        }
        else
        {
            turnCountLabel.gameObject.SetActive(false);
        }

        string localizationKey;
        // Penetrate picks between two keys by whether the ailment is permanent; other kinds use
        // their enum name as the key.
        if(healthStatus.ailmentKind == UnitHealth.AilmentKind.Penetrate)
        {
            if(healthStatus.isForever)
            {
                localizationKey = "SpecialPenetration";
            }
            else
            {
                localizationKey = "Penetration";
            }
        }
        else
        {
            localizationKey = healthStatus.ailmentKind.ToString();
        }

        effectValueLabel.text = Localization.Format(localizationKey);
        // The same key serves as the localization key for the label and as the suffix of the icon
        // sprite name, e.g. "Penetration" for a timed Penetrate.
        statusIconSprite.spriteName = UnitStatusView.AILMENT_SPRITE_NAME_PREFIX + localizationKey;
    }

    #endregion
}
