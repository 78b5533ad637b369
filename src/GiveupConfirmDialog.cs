/*
 * A confirmation dialog shown before giving up a battle. Initialize copies the current battle's
 * zeni and treasure-chest counts into labels, and shows the score-attack point row only during
 * that event. OK runs the caller's onOKButtonClick and then calls Remove; Cancel only calls
 * Remove.
 */
using System;
using UnityEngine;

/// <summary>
/// 降参確認ダイアログ.
/// </summary>
public class GiveupConfirmDialog : NavigationView {

	/// <summary>ノーマル宝箱数ラベル</summary>
    [SerializeField] UILabel normalTreasureCountLabel;

	/// <summary>シルバー宝箱数ラベル</summary>
    [SerializeField] UILabel middleTreasureCountLabel;

	/// <summary>ゴールド宝箱数ラベル</summary>
    [SerializeField] UILabel goldTreasureCountLabel;

	/// <summary>ゼニー数ラベル</summary>
    [SerializeField] UILabel zeniCountLabel;

    /// <summary>スコアアタックポイント表記ウィジェット</summary>
    [SerializeField] UIWidget pointCountWidget;
    /// <summary>スコアアタックポイント数ラベル</summary>
    [SerializeField] UILabel pointCountLabel;

	/// <summary>OKボタンのコールバック.</summary>
	public Action onOKButtonClick;

	/// <summary>
	/// 初期化する.
	/// </summary>
	public void Initialize()
	{
		BattleTreasure treasure = SingletonMonoBehaviour<BattleController>.Instance.battle.treasure;

		// With no treasure data the method returns at once. The count labels then keep their
		// prefab text, and the point widget's active state is left as it was.
		if (treasure == null)
		{
			return;
		}

		this.zeniCountLabel.text = treasure.zeniCount.ToString();
		this.normalTreasureCountLabel.text = treasure.woodNum.ToString();
		this.middleTreasureCountLabel.text = treasure.silverNum.ToString();
		this.goldTreasureCountLabel.text = treasure.goldNum.ToString();

        if (SingletonMonoBehaviour<BattleController>.Instance.isScoreAttackEvent)
        {
            this.pointCountWidget.gameObject.SetActive(true);
            // The point label may be unassigned. The widget is still shown in that case, just
            // without an updated number.
            if (this.pointCountLabel != null)
            {
                this.pointCountLabel.text = SingletonMonoBehaviour<BattleController>.Instance.stageTotalBattlePoint.ToString();
            }
        }
        else {
            this.pointCountWidget.gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// OKボタンクリックイベント
    /// </summary>
    public void OnClickOKButton()
    {
        // The callback runs before Remove, so the caller acts while this dialog still exists.
        if (this.onOKButtonClick != null)
        {
            this.onOKButtonClick();
        }
        this.Remove();
    }

    /// <summary>
    /// キャンセルボタンクリックイベント
    /// </summary>
    public void OnClickCancelButton()
    {
        this.Remove();
    }
}
