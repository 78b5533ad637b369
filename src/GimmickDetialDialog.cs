/*
 * Shows one gimmick's name, description, owning side and its two counters: remaining hit points
 * and remaining turns. Initialize fills everything, and the close button calls the inherited
 * Remove.
 */
using UnityEngine;

/// <summary>
/// ギミック情報ビュー
/// </summary>
public class GimmickDetialDialog : NavigationView
{
	const string NOT_VALUE_TEXT = "--";

	// ギミックの名称
	[SerializeField] UILabel gimmickNameLabel;
	// ギミックの有効数
	[SerializeField] UILabel enableCountLabel;
	// ギミックの残りターン
	[SerializeField] UILabel remainTurnLabel;
	// ギミックの説明
	[SerializeField] UILabel explainLabel;

	[SerializeField] UIWidget playerWidget;
	[SerializeField] UIWidget enemyWidget;
	[SerializeField] UIWidget neutralWidget;

	public void Initialize(Gimmick gimmick)
	{
		// Without master data, the name and description labels keep whatever text they had before.
		if (gimmick.mstGimmick != null)
		{
			// 名称
			gimmickNameLabel.text = gimmick.mstGimmick.name;
			// 説明
			explainLabel.text = gimmick.mstGimmick.description;

		}
		// Each widget is switched on only for its own side. A side equal to none of the three
		// leaves all of them hidden.
		playerWidget.gameObject.SetActive(gimmick.side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide);
		enemyWidget.gameObject.SetActive(gimmick.side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.antiSide);
		neutralWidget.gameObject.SetActive(gimmick.side == Battle.Side.Neutral);

		// 有効数
		if (gimmick.isBreakHitPoint)
		{
			enableCountLabel.text = gimmick.hp.ToString();
		}
		else
		{
			enableCountLabel.text = NOT_VALUE_TEXT;
		}
		// 残りターン
		if (gimmick.isBreakTurnCount)
		{
			remainTurnLabel.text = gimmick.remainingTurn.ToString();
		}
		else
		{
			remainTurnLabel.text = NOT_VALUE_TEXT;
		}
	}

	public void OnClickCloseButton()
	{
		Remove();
	}

}
