/*
 * Builds the ranking reward list for one ranking type. Initalize sets the title, shows the active
 * schedule (passed in or fetched), shows a loader and starts a coroutine that downloads the reward
 * tiers for the player's prefecture. When tiers arrive, SetContainer splits their possibly
 * overlapping rank ranges into consecutive bands and adds one RankingRewardContainerParts row per
 * band to the table. Both downloads wait on a flag that handler callbacks set, checking it once
 * per frame. OnDestroy suspends the handlers and stops the coroutines kept in fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ランキング報酬
/// </summary>
public class RankingRewardContainer : NavigationView
{
	[SerializeField]
	private UILabel title;

	/// <summary>
	/// ランキング報酬パーツ
	/// </summary>
	[SerializeField]
	private RankingRewardContainerParts containerOrigin;

	/// <summary>
	/// ランキング報酬パーツ展開先
	/// </summary>
	[SerializeField]
	private UITable table;

	/// <summary>
	/// 開催中期間
	/// </summary>
	[SerializeField]
	private UILabel rankingScheduleLabel;

	/// <summary>
	/// ローダー
	/// </summary>
	[SerializeField]
	private GameObject loadingIcon;

	public MenuSceneGUIController guiController;

	/// <summary>
	/// Null until passed to Initalize or filled by the fetch; the schedule label is shown only
	/// while it is non-null.
	/// </summary>
	private MstRankingSchedulesActive rankingSchedulesActive;
	private MstRankingSchedulesActiveHandler mstRankingScheduleActiveHandler;

	private RankingRewardModel[] rankingRewards;
	private RankingRewardModelHandler rankingRewardsHandler;

	/// <summary>
	/// Kept in fields so OnDestroy can stop the coroutines this view started.
	/// </summary>
	private IEnumerator rankingScheduleActiveCoroutine;
	private IEnumerator rankingRewardsCoroutine;

	private RankingRewardModel.RewartType viewMode;


	/// <summary>
	/// Only Prefecture and Contribution set the title; any other mode leaves the label as it was.
	/// The loader stays visible until SetContainer receives at least one tier, so an empty or
	/// failed download leaves it showing.
	/// </summary>
	public void Initalize (RankingRewardModel.RewartType mode, MstRankingSchedulesActive rankingSchedulesActive)
	{

		viewMode = mode;
		if (mode == RankingRewardModel.RewartType.Prefecture) {
			title.text = Localization.Format(LocalizationKey.PrefectureRankingReward);
		} else if (mode == RankingRewardModel.RewartType.Contribution) {
			title.text = Localization.Format(LocalizationKey.ContributionRankingReward);
		}

		this.rankingSchedulesActive = rankingSchedulesActive;
		this.SetRankingScheduleActiveView ();

		loadingIcon.SetActive (true);
		rankingRewardsCoroutine = this.GetRankingRewards();
		StartCoroutine(rankingRewardsCoroutine);
	}

	private void SetRankingScheduleActiveView()
	{
		// With no schedule given, the label is hidden while it is fetched and shown again by
		// GetMstRankingScheduleActive if the fetch returns one.
		rankingScheduleLabel.gameObject.SetActive (rankingSchedulesActive != null);

		if (rankingSchedulesActive != null) {
			rankingScheduleLabel.text = rankingSchedulesActive.ActiveRankingScheduleText();
		} else {
			rankingScheduleActiveCoroutine = this.GetMstRankingScheduleActive ();
			StartCoroutine (rankingScheduleActiveCoroutine);
		}

	}

	/// <summary>
	/// リストへの展開
	/// </summary>
	/// <param name="rewardModels">Reward models.</param>
	private void SetContainer(RankingRewardModel[] rewardModels)
	{
		if (rewardModels != null && rewardModels.Length > 0)
		{
			loadingIcon.SetActive (false);

			var rankList = new List<RankingRewardModel>(rewardModels);
			// The walk starts at the lowest start_rank and runs past the highest stop_rank, so the
			// tiers need not be sorted.
			int nowRank = rewardModels[0].start_rank;
			int stopRank = rewardModels[0].stop_rank;

			foreach (RankingRewardModel reward in rankList) {
				if (nowRank > reward.start_rank) {
					nowRank = reward.start_rank;
				}
				if (stopRank < reward.stop_rank) {
					stopRank = reward.stop_rank;
				}
			}

			//現在の順位より大きく一番近いもの
			do {
				// The current band is made of the tiers covering nowRank, i.e. start_rank <=
				// nowRank <= stop_rank.
				var addList = rankList.FindAll(target => target.start_rank <= nowRank && !(target.stop_rank < nowRank));

				// Finds the smallest start_rank above nowRank, where the next band must begin at
				// the latest; 0 means no tier starts later.
				int earliestRank = 0;
				foreach (RankingRewardModel reward in rankList) {
					if (earliestRank == 0 || earliestRank > reward.start_rank) {
						if (nowRank < reward.start_rank) {
							earliestRank = reward.start_rank;
						}
					}
				}
				//end_rankの方が大きいものは次の順位に合わせる
				if (addList.Count > 0) {
					// The band ends at the earliest stop_rank among its tiers, cut back to just
					// before the next start. Example: tiers 1–1, 1–10 and 5–20 give bands 1–1
					// (first two tiers), 2–4 (1–10), 5–10 (1–10 and 5–20) and 11–20 (5–20).
					int endRank = 0;
					foreach (RankingRewardModel addModel in addList) {
						if (endRank == 0 || endRank > addModel.stop_rank) {
							endRank = addModel.stop_rank;
						}
					}
					if (earliestRank != 0 && endRank > earliestRank - 1) {
						endRank = earliestRank - 1;
					}
					RankingRewardContainerParts container = InstantiateView (table.gameObject, containerOrigin.gameObject) as RankingRewardContainerParts;
					container.Initialize (nowRank, endRank, addList.ToArray());
					nowRank = endRank + 1;
				} else {
					// No tier covers nowRank, so the gap is skipped by jumping to the next start,
					// or the loop ends if none follows.
					if (earliestRank == 0) {
						break;
					} else {
						nowRank = earliestRank;
					}
				}
			} while (nowRank <= stopRank);

			table.Reposition ();

		}
	}

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public void OnClickCloseButton ()
	{
		this.Remove();
	}

	/// <summary>
	/// On error the callback only ends the wait, so rankingSchedulesActive stays null and the label
	/// stays hidden.
	/// </summary>
	private IEnumerator GetMstRankingScheduleActive()
	{
		bool isFinished = false;
		mstRankingScheduleActiveHandler = new MstRankingSchedulesActiveHandler (
			(MstRankingSchedulesActive model) => {
				isFinished = true;
				rankingSchedulesActive = model;
			}
		, (ZaldeTia.HTTP error) => {
				isFinished = true;
			});
		mstRankingScheduleActiveHandler.GetMstRankingSchedulesActive();

		while (!isFinished) {
			yield return 0;
		}

		rankingScheduleLabel.gameObject.SetActive (rankingSchedulesActive != null);

		if (rankingSchedulesActive != null) {
			rankingScheduleLabel.text = rankingSchedulesActive.ActiveRankingScheduleText();
		}
	}

	/// <summary>
	/// Uses the current player's mst_prefecture_id and viewMode; an error just ends the wait, so no
	/// rows are built.
	/// </summary>
	private IEnumerator GetRankingRewards()
	{
		bool isFinished = false;

		rankingRewardsHandler = new RankingRewardModelHandler (
			(RankingRewardModel[] models) => {
				rankingRewards = models;
				isFinished = true;
			}
		, (ZaldeTia.HTTP error) => {
				isFinished = true;
			}
		);
		rankingRewardsHandler.GetRankingRewards (
			SingletonMonoBehaviour<GameController>.Instance.user.mst_prefecture_id.Value,viewMode);

		while (!isFinished) {
			yield return 0;
		}
		if (rankingRewards != null &&
			rankingRewards.Length > 0) {
			this.SetContainer (rankingRewards);
		}

	}

	/// <summary>
	/// ビュー破棄
	/// </summary>
	void OnDestroy() {

		// Each null check skips work that Initalize never started, e.g. the schedule fetch when a
		// schedule was passed in.
		if (mstRankingScheduleActiveHandler != null) {
			mstRankingScheduleActiveHandler.Suspend ();
		}
		if (rankingScheduleActiveCoroutine != null) {
			StopCoroutine (rankingScheduleActiveCoroutine);
		}
		if (rankingRewardsHandler != null) {
			rankingRewardsHandler.Suspend ();
		}
		if (rankingRewardsCoroutine != null) {
			StopCoroutine (rankingRewardsCoroutine);
		}
	}

}
