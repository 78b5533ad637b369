/*
 * One row in a ring-rank ranking. Initialize fills the character icon, levels, name, prefecture,
 * ring rank and score from a ranking model. The ButtonType decides whether the player-rank button
 * appears and whether the numeric rank or the out-of-range label is shown. Clicks are passed to
 * the Action fields, with the stored model for the row click.
 */
using System;
using UnityEngine;

public class RankingListButton : ViewController
{
	public enum ButtonType
	{
		RankingButton,
		MyRankButton,
		MyRankOutSide
	}

    [SerializeField]
    private IconSlot iconSlot;
	[SerializeField]
	private UILabel leaderLevelLabel;
    [SerializeField]
    private UILabel userLevelLabel;
    [SerializeField]
    private UILabel userNameLabel;
    [SerializeField]
    private UILabel prefectureLabel;
    [SerializeField]
    private UILabel rankLabel;
    [SerializeField]
    private UILabel ringRankLabel;
    [SerializeField]
    private UILabel ringRankPtLabel;
    [SerializeField]
    private UIButton playerRankButton;
    [SerializeField]
    private RegionWidgets regionWidgets;
    [SerializeField]
    private UIWidget rankWidget;
    [SerializeField]
	private UILabel rankOutSideLabel;

	private RankingRingRankModel rankingModel;
	public Action<RankingRingRankModel> onClickRankingList;
	public Action onClickPlayerRank;

	[ReadOnlyField]
	public int rank;

	public void Initialize(RankingRingRankModel ranking, MonoBehaviour runner, ButtonType type)
	{
        // A null model hides the row and leaves the previous model and labels in place.
        if (ranking == null)
        {
            gameObject.SetActive(false);
            return;
        }

		this.rankingModel = ranking;

        this.iconSlot.iconType = IconSlot.IconType.Character;
        this.iconSlot.characterIconSlot.LoadIconForDeactive(runner, new Character(MstCharacter.FindByID(ranking.mst_character_id)));

        this.leaderLevelLabel.text = ranking.character_level.ToString();
        this.userLevelLabel.text = ranking.level.ToString();
        this.userNameLabel.text = ranking.name;
        this.prefectureLabel.text = MstPrefecture.FindByID(ranking.mst_prefecture_id).name;
        this.ringRankLabel.text = ranking.ring_rank.ToString();

        // The points label shows the model's score field.
        this.ringRankPtLabel.text = ranking.score.ToString();

        // Only MyRankButton shows the player-rank button, and MyRankOutSide swaps the rank widget
        // for the out-of-range label. The rank field copies ranking.rank for every type.
        this.playerRankButton.gameObject.SetActive(
			type == ButtonType.MyRankButton
		);

        this.regionWidgets.Initialize(MstPrefecture.FindByID(ranking.mst_prefecture_id));

		this.rankLabel.text = ranking.rank.ToString ();
		this.rank = ranking.rank;
		this.rankWidget.gameObject.SetActive (!(type == ButtonType.MyRankOutSide));
		this.rankOutSideLabel.gameObject.SetActive (type == ButtonType.MyRankOutSide);
	}

	public void OnClickPlayerRankButton()
	{
		if (this.onClickPlayerRank != null)
		{
			this.onClickPlayerRank();
		}
	}

	public void OnClickRankingListButton()
	{
		// Does nothing when no callback has been assigned.
		if (this.onClickRankingList != null)
		{
			this.onClickRankingList(this.rankingModel);
		}
	}
}
