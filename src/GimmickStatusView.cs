/*
 * Shows a breakable gimmick's HP over it while following it as a FollowView. Initialize stores the
 * gimmick, colours the slider by the gimmick's side and refreshes; UpdateView can then be called
 * again to toggle the gauge and rewrite the HP number, and it destroys the view once the gimmick
 * reference is null.
 */
using UnityEngine;

/// <summary>
/// ギミックゲージの表示管理を行うクラス
/// </summary>
public class GimmickStatusView : FollowView
{
    #region Variables

    /// <summary>部品のコンテナ</summary>
    [SerializeField]
    UIWidgetContainer container;

    /// <summary>スライダー</summary>
    [SerializeField]
    UISlider slider;

    /// <summary>スライダー画像</summary>
    [SerializeField]
    UISprite sliderSprite;

    /// <summary>プレイヤー側のカラー</summary>
    [SerializeField]
    Color formerColor;

    /// <summary>敵側のカラー</summary>
    [SerializeField]
    Color latterColor;

    /// <summary>どちらでもない場合のカラー</summary>
    [SerializeField]
    Color neutralColor;

    [SerializeField]
    UILabel hpBitmapLabel;

    // ギミック
    public Gimmick gimmick;

    #endregion

    #region Properties

    // ギミック表示可能判定
    bool isShow
    {
        get
        {
            // The container is shown only when the gimmick is intact, breakable and has
            // isShowStatusView set.
            if (gimmick.isDestroyed)
            {
                // 破壊された場合は表示しない
                return false;
            }
            if (!gimmick.isBreakHitPoint)
            {
                // 壊すことが出来ない場合は表示しない
                return false;
            }
            if (gimmick.maxHp <= 1 && !gimmick.isShowStatusView)
            {
                // 数値表示だけでよい場合は表示しない
                return false;
            }
            return gimmick.isShowStatusView;
        }
    }

    #endregion

    #region Properties
    #endregion

    #region Public Methods

    // ギミック設定
    public void Initialize(Gimmick gimmick)
    {
        this.gimmick = gimmick;
        // gimmick must be non-null here, since its side is read before UpdateView's null check; a
        // side that is neither the battle's own nor its opposing side gets neutralColor.
        if (this.gimmick.side == BattleController.Instance.battle.setting.ownSide)
        {
            sliderSprite.color = formerColor;
        }
        else if (this.gimmick.side == BattleController.Instance.battle.setting.antiSide)
        {
            sliderSprite.color = latterColor;
        }
        else
        {
            sliderSprite.color = neutralColor;
        }

        // 表示更新
        UpdateView();
    }

    /// <summary>
    /// ギミック表示の更新を行います。
    /// </summary>
    public void UpdateView()
    {
        if( gimmick == null) {
            Object.Destroy(gameObject);
            return;
        }
        container.gameObject.SetActive(isShow);
        // The HP text is rewritten even while the container is hidden.
        hpBitmapLabel.text = gimmick.hp.ToString();

    }

    #endregion

    #region Private Methods
    #endregion
}
