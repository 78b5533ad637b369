/*
 * One row of the score attack ranking. It shows the player's character icon, name, prefecture,
 * score and rank, and it passes its model to a click callback. A null model hides the row.
 */
using UnityEngine;

public class ScoreAttackEventRankingButton : ViewController {


	[SerializeField]
	private IconSlot iconSlot;
	
	[SerializeField]
	private UILabel userNameLabel;
	
	[SerializeField]
	private UILabel prefectureLabel;

	[SerializeField]
	private UILabel ringRankPtLabel;

	[SerializeField]
	private RegionWidgets regionWidgets;

	[SerializeField]
	private UIWidget rankWidget;

	[SerializeField]
	private UILabel rankLabel;

	[SerializeField]
	private UILabel rankOutSideLabel;

	public enum ButtonType
	{
		RankingButton,
		MyRankButton,
		MyRankOutSide ,
	}

	[ReadOnlyField]
	public int rank = 0;
	private ScoreAttackEventRankingModel rankingModel = null;
	public System.Action<ScoreAttackEventRankingModel> onClickScoreAttackEventButton = null;
	
	public void Initialize(ScoreAttackEventRankingModel ranking, MonoBehaviour runner, ButtonType type)
	{
		if (ranking == null)
		{
			gameObject.SetActive (false);
			return;
		}
		rankingModel = ranking;

		//character
		iconSlot.iconType = IconSlot.IconType.Character;
		// The icon is loaded through the given runner for a Character built from the ranking's
		// character id.
		iconSlot.characterIconSlot.LoadIconForDeactive (runner, new Character (MstCharacter.FindByID (ranking.mst_character_id )));

		userNameLabel.text = ranking.name;
		prefectureLabel.text = MstPrefecture.FindByID (ranking.mst_prefecture_id).name;
		ringRankPtLabel.text = ranking.score.ToString ();
		regionWidgets.Initialize (MstPrefecture.FindByID (ranking.mst_prefecture_id));
		// The label is set from the nullable rank before the null check, while the int field is
		// set only after it.
		rankLabel.text = ranking.rank.ToString();

		if (ranking.rank != null) {
			rank = (int)ranking.rank;
		}

		// MyRankOutSide swaps the rank widget for the outside-rank label. The other two types show
		// the rank widget.
		rankWidget.gameObject.SetActive(type != ButtonType.MyRankOutSide);
		rankOutSideLabel.gameObject.SetActive(type == ButtonType.MyRankOutSide);
	}

	public void OnClickScoreAttackRankingButton() {
		if (onClickScoreAttackEventButton != null) onClickScoreAttackEventButton(rankingModel);
	}
}
