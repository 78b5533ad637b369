/*
 * Shows one row of the contribution ranking: rank, name, score and an icon built from the entry's
 * character id, over a region background. A tap hands the stored model to whatever handler was
 * assigned to onClickContributionRanking.
 */
using System;
using UnityEngine;

public class ContributionRankingWidget : ViewController
{
	[SerializeField] private IconSlot iconSlot;
	[SerializeField] private UILabel dataRank;
	[SerializeField] private UILabel userName;
	[SerializeField] private UILabel playerscore;
    [SerializeField] private PrefectureBackgroundController prefectureBackgroundController;
	
	private RankingContributionModel rankingModel;
	
	/// <summary>
	/// 貢献度ランキングボタンが押された時の処理
	/// </summary>
	public Action<RankingContributionModel> onClickContributionRanking;
    /// <summary>
    /// Cached copy of model.rank that PersonalContentPanel.SortByRankAsc reads to order grid cells;
    /// it is set only in Initialize.
    /// </summary>
    public int rank { get; private set; }
	public void Initialize(RankingContributionModel model)
	{	
		this.rankingModel = model;
        // Reading .Value on an empty nullable throws, so Initialize needs a model with a rank;
        // PersonalContentPanel only passes models where rank.HasValue.
        this.rank = model.rank.Value;
		this.dataRank.text = this.rank.ToString();
		this.userName.text = model.name;
		this.playerscore.text = model.score.Value . ToString();
		
        MstCharacter mstCharacter = new MstCharacter();
        mstCharacter.id = model.mst_character_id.Value;
	    this.iconSlot.character = new Character(mstCharacter);

        // 利用者エリアが選択されてるか検索 
        MstPrefectureRegion El = MstPrefectureRegion.FindRegion(MstPrefecture.FindByID(SingletonMonoBehaviour<GameController>.Instance.user.mst_prefecture_id.Value));
        prefectureBackgroundController.Initialize(El);
	}
	/// <summary>
	/// 貢献度ランキングボタンが押された時の処理
	/// </summary>
	public void OnClickContributionRankingButton()
	{
		if( this.onClickContributionRanking != null)
		{
			this.onClickContributionRanking(this.rankingModel);
			
		}
	}
}
