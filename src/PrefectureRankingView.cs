/*
 * Shows two tabs, prefecture ranking and personal contribution ranking, and loads their data with
 * three coroutines: active schedules, prefecture ranking and the first contribution ranking page.
 * Each loader skips its request when its data is already held. Otherwise it waits for the
 * handler's success or error callback, then runs a completion step that redraws a tab only if that
 * tab is showing. CallRankingDataAPI runs at setup and again whenever a help or reward view
 * closes. OnDestroy suspends the handlers and stops the coroutines.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PrefectureRankingView : NavigationView {

	[SerializeField] private PrefectureHeaderView headerView;
	[SerializeField] private UILabel pageTitle;
	[SerializeField] private UIWidget prefectureRankingButtonOn;
	[SerializeField] private UIWidget prefectureRankingButtonOff;
	[SerializeField] private UIWidget personalButtonOn;
	[SerializeField] private UIWidget personalButtonOff;
	[SerializeField] private PrefectureContentPanel prefectureContentPanel;
	[SerializeField] private PersonalContentPanel personalContentPanel;
	[SerializeField] private UILabel prefectureRankingScheduleLabel;
	[SerializeField] private UILabel personalRankingScheduleLabel;

	private RankingContributionModel[] rankingContributionModel;
	public MenuSceneGUIController guiController;
	private RankingPrefectureModel[] prefectureRanking;
	private RankingContributionModel[] contributionRanking;
	private MstRankingSchedulesActive rankingSchedulesActive;

	private MstRankingSchedulesActiveHandler mstRankingScheduleActiveHandler;
	private RankingPrefectureModelHandler prefectureRankingHandler;
	private RankingContributionModelHandler contributionRankingHandler;

	/// <summary>
	/// Kept so OnDestroy can stop them. Each CallRankingDataAPI call replaces them with new
	/// coroutines.
	/// </summary>
	private IEnumerator mstRankingScheduleActiveCoroutine;
	private IEnumerator prefectureRankingCoroutine;
	private IEnumerator contributionRankingCoroutine;

	private enum ViewMode {
		PrefectureRanking,
		ContributionRanking
	}

	/// <summary>
	/// Records the visible tab, so completion callbacks redraw only that tab and a late result
	/// never switches tabs.
	/// </summary>
	private ViewMode viewMode = ViewMode.PrefectureRanking;

	/// <summary>
	/// On the first call, prefectureRanking is still null, so the panel shows its loading icon
	/// until the API calls fill it in.
	/// </summary>
	public void Initialize() {
		headerView.Initialize();
		pageTitle.text = Localization.Format(LocalizationKey.PrefectureRanking);
		ShowPrefectureRankingView();
		CallRankingDataAPI();
	}

	public void OnClickPersonalButton() {
		viewMode = ViewMode.ContributionRanking;
		ShowContributionRankingView();
	}

	public void OnClickPrefectureRankingButton() {
		viewMode = ViewMode.PrefectureRanking;
		ShowPrefectureRankingView();
	}
		
	public void OnClickBackButton() {
		Remove();
	}

	public void OnClickCheckPrefectureRewardButton () {
		SeManager.instance.PlaySound (SeManager.SeType.se_ui_yes);
		ShowRewardContainer (RankingRewardModel.RewartType.Prefecture);
	}

	public void OnClickCheckContributionRewardButton () {
		SeManager.instance.PlaySound (SeManager.SeType.se_ui_yes);
		ShowRewardContainer (RankingRewardModel.RewartType.Contribution);
	}

	/// <summary>
	/// Closing help refetches. Loaders whose data is already held finish at once, so only missing
	/// data is requested again.
	/// </summary>
	public void OnClickPrefectureHelpButton () {
		Action<ViewController> notInitialized = delegate(ViewController vc) {
			CallRankingDataAPI();
			UnityEngine.Object.Destroy(vc.gameObject);
		};
		guiController.ShowHelpView(HelpUrlList.PrefectureRanking, null, notInitialized);
	}

	public void OnClickPersonalHelpButton () {
		Action<ViewController> notInitialized = delegate(ViewController vc) {
			CallRankingDataAPI();
			UnityEngine.Object.Destroy(vc.gameObject);
		};

		guiController.ShowHelpView(HelpUrlList.Contribution, null, notInitialized);
	}

	/// <summary>
	/// Passes the held schedules, which are still null if they have not loaded or the request
	/// failed.
	/// </summary>
	void ShowRewardContainer(RankingRewardModel.RewartType mode) {
		guiController.onTransitionView = guiController.ShowRankingRewardContainer;
		Action<ViewController> initialized = delegate(ViewController vc) {
			RankingRewardContainer rankingRewardContainer = vc as RankingRewardContainer;
			rankingRewardContainer.Initalize(mode, rankingSchedulesActive);
		};
		Action<ViewController> notInitialized = delegate(ViewController vc) {
			CallRankingDataAPI();
			UnityEngine.Object.Destroy(vc.gameObject);
		};
		guiController.ChangeView(initialized, notInitialized, false);
	} 

	/// <summary>
	/// Shows the prefecture tab widgets and hides the personal ones.
	/// </summary>
	private void ShowPrefectureRankingView() {
		personalButtonOn.gameObject.SetActive(false);
		prefectureRankingButtonOff.gameObject.SetActive(false);
		personalButtonOff.gameObject.SetActive(true);
		prefectureRankingButtonOn.gameObject.SetActive(true);
		prefectureContentPanel.gameObject.SetActive(true);
		personalContentPanel.gameObject.SetActive(false);

		pageTitle.text = Localization.Format(LocalizationKey.PrefectureRanking);

		// The held ranking may be null. The panel shows its loading icon for null and builds cells
		// only from the first non-null array.
		prefectureContentPanel.Initialize(prefectureRanking);
		prefectureRankingScheduleLabel.gameObject.SetActive(rankingSchedulesActive != null);

		if (rankingSchedulesActive != null) {
			prefectureRankingScheduleLabel.text = rankingSchedulesActive.ActiveRankingScheduleText();
		}
	}

	/// <summary>
	/// Shows the personal tab widgets and hides the prefecture ones.
	/// </summary>
	private void ShowContributionRankingView() {
		personalButtonOff.gameObject.SetActive(false);
		prefectureRankingButtonOn.gameObject.SetActive(false);
		personalButtonOn.gameObject.SetActive(true);
		prefectureRankingButtonOff.gameObject.SetActive(true);
		prefectureContentPanel.gameObject.SetActive(false);
		personalContentPanel.gameObject.SetActive(true);

		pageTitle.text = Localization.Format(LocalizationKey.DegreeOfContribution);
		// Hands over the held contributions, possibly null, on every switch to this tab.
		personalContentPanel.rankingContributions = contributionRanking;
		personalContentPanel.Initialize(guiController);
		personalRankingScheduleLabel.gameObject.SetActive(rankingSchedulesActive != null);

		if (rankingSchedulesActive != null) {
			personalRankingScheduleLabel.text = rankingSchedulesActive.ActiveRankingScheduleText();
		}
	}

	/// <summary>
	/// Starts all three loaders together. Each completion step updates only its own part of the
	/// view.
	/// </summary>
	private void CallRankingDataAPI() {
		mstRankingScheduleActiveCoroutine = GetActiveRankingSchedules(delegate {
			// Puts the schedule text on the visible tab's label. With no schedules, both labels
			// are hidden.
			if (rankingSchedulesActive != null) {
				if (viewMode == ViewMode.PrefectureRanking) {
					prefectureRankingScheduleLabel.gameObject.SetActive(true);
					prefectureRankingScheduleLabel.text = rankingSchedulesActive.ActiveRankingScheduleText();
				} else {
					personalRankingScheduleLabel.gameObject.SetActive(true);
					personalRankingScheduleLabel.text = rankingSchedulesActive.ActiveRankingScheduleText();
				}
			} else {
				prefectureRankingScheduleLabel.gameObject.SetActive(false);
				personalRankingScheduleLabel.gameObject.SetActive(false);
			}
		});

		StartCoroutine(mstRankingScheduleActiveCoroutine);

		prefectureRankingCoroutine = GetPrefectureRankingData(delegate {
			// An empty or failed result leaves the view unchanged, so the loading icon stays on.
			if (prefectureRanking != null && prefectureRanking.Length > 0) {
				if (viewMode == ViewMode.PrefectureRanking) {
					ShowPrefectureRankingView();
				}
			}
		});
		StartCoroutine(prefectureRankingCoroutine);

		contributionRankingCoroutine = GetContributionRankingData(delegate {
			if (contributionRanking != null && contributionRanking.Length > 0) {
				if (viewMode == ViewMode.ContributionRanking) {
					ShowContributionRankingView();
				}
			}
		});
		StartCoroutine(contributionRankingCoroutine);
	}

	/// <summary>
	/// Returns at once when schedules are already held. Otherwise it sends the request and polls
	/// isFinished once per frame. The error callback also ends the wait and leaves
	/// rankingSchedulesActive null.
	/// </summary>
	private IEnumerator GetActiveRankingSchedules(Action onFinished) {
		if (rankingSchedulesActive != null) {
			if (onFinished != null) {
				onFinished();
			}

			yield break;
		}

		bool isFinished = false;
		mstRankingScheduleActiveHandler = new MstRankingSchedulesActiveHandler((MstRankingSchedulesActive model) => {
			rankingSchedulesActive = model;
			isFinished = true;
		}, http => {
			isFinished = true;
		});
		mstRankingScheduleActiveHandler.GetMstRankingSchedulesActive();
		while (!isFinished) {
			yield return 0;
		}

		if (onFinished != null) {
			onFinished();
		}
	}

	private IEnumerator GetPrefectureRankingData(Action onFinished) {
		// An empty array counts as not loaded, so it is fetched again.
		if (prefectureRanking != null && prefectureRanking.Length > 0) {
			if (onFinished != null) {
				onFinished();
			}

			yield break;
		}

		bool isFinished = false;
		// The panel turns this icon off when it builds its cells.
		prefectureContentPanel.SetActiveLoadingIcon(true);
		prefectureRankingHandler = new RankingPrefectureModelHandler((RankingPrefectureModel[] models) => {
			prefectureRanking = models;
			isFinished = true;
		}, http => {
			isFinished = true;
		});
		prefectureRankingHandler.GetPrefectureRanking();
		while (!isFinished) {
			yield return 0;
		}

		if (onFinished != null) {
			onFinished();
		}
	}

	private IEnumerator GetContributionRankingData(Action onFinished) {
		if (contributionRanking != null && contributionRanking.Length > 0) {
			if (onFinished != null) {
				onFinished();
			}

			yield break;
		}

		bool isFinished = false;
		personalContentPanel.SetActiveLoadingIcon(true);
		contributionRankingHandler = new RankingContributionModelHandler((RankingContributionModel[] models) => {
			contributionRanking = models;
			isFinished = true;
		}, http => {
			isFinished = true;
		});
		// Only the first page is requested.
		contributionRankingHandler.GetRankPage(1);
		while (!isFinished) {
			yield return 0;
		}

		if (onFinished != null) {
			onFinished();
		}
	}

	/// <summary>
	/// Suspends each handler and stops each loader coroutine that was created. Fields that are
	/// still null were never started.
	/// </summary>
	void OnDestroy() {
		if (mstRankingScheduleActiveHandler != null) {
			mstRankingScheduleActiveHandler.Suspend();
		}

		if (prefectureRankingHandler != null) {
			prefectureRankingHandler.Suspend();
		}

		if (contributionRankingHandler != null) {
			contributionRankingHandler.Suspend();
		}

		if (mstRankingScheduleActiveCoroutine != null) {
			StopCoroutine(mstRankingScheduleActiveCoroutine);
		}

		if (prefectureRankingCoroutine != null) {
			StopCoroutine(prefectureRankingCoroutine);
		}

		if (contributionRankingCoroutine != null) {
			StopCoroutine(contributionRankingCoroutine);
		}
	}
}
