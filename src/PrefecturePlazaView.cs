/*
 * Builds the prefecture plaza screen. The header is filled, the first forum topic entry supplies
 * the top character and the second supplies up to three active characters, and a banner carousel's
 * position toggles the arrow buttons. Buttons lead to the ranking view, help, or one of three
 * bulletin boards, each time setting guiController.onTransitionView just before ChangeView. A
 * board opens only after authentication succeeds, and leaving it reloads the user and refreshes
 * the header.
 */
using UnityEngine;
using System;

public class PrefecturePlazaView : NavigationView {
	[SerializeField] private PrefectureHeaderView headerView;
	[SerializeField] private PrefectureBannerController prefectureBannerController;
	[SerializeField] private PrefectureRankingCharacterView[] prefectureRankingCharacterView;
	[SerializeField] private PrefectureTopCharacter prefectureTopCharacter;
	[SerializeField] private GameObject leftArrowButton;
	[SerializeField] private GameObject rightArrowButton;
	[SerializeField] private UILabel PrefectureStrongestCharacterLabel;

	public MenuSceneGUIController guiController;

	private ForumTopicsModel[] forumTopics;

	public void Initialize(ForumTopicsModel[] forumTopics) {
		this.forumTopics = forumTopics;
		headerView.Initialize();
		UpdateTopicsCharacter();
		prefectureBannerController.Initialize();
		prefectureBannerController.OnCenteredBanner = OnCenteredBannerMoving;

		int? mstPrefectureId = GameController.Instance.user.mst_prefecture_id;
		// Without a prefecture id, the label keeps its existing text.
		if (mstPrefectureId != null && GameController.Instance.user.mst_prefecture_id != null) {
			PrefectureStrongestCharacterLabel.text = Localization.Format(LocalizationKey.PrefectureStrongestCharacter, MstPrefecture.GetUserPrefecture(GameController.Instance.user.mst_prefecture_id.Value));
		}
	}

	private void UpdateTopicsCharacter() {
		// Needs at least two entries, since index 0 feeds the top character and index 1 the active
		// characters. With fewer, neither view is set up.
		if (forumTopics == null || forumTopics.Length <= 1) {
			return;
		}

		ForumTopicsModel character = forumTopics[1];
		// Fills at most three character views, and fewer when the topic has fewer entries; with
		// two entries, for example, the third view is left as it was.
		for (int i = 0; i < 3; i++) {
			if (character.character_active_rate_topic.Length > i) {
				prefectureRankingCharacterView[i].Initialize(character.character_active_rate_topic[i].mst_character_id);
			}
		}

		prefectureTopCharacter.Initialize(forumTopics[0].character_ranking_topic);
		// A click opens a profile only when the top character's user_id is set.
		prefectureTopCharacter.onClickTopCharacter = delegate {
			if (forumTopics[0].character_ranking_topic.user_id != null && forumTopics[0].character_ranking_topic.user_id != null) {
				guiController.ShowFriendProfile (forumTopics[0].character_ranking_topic.code, (int)forumTopics[0].character_ranking_topic.user_id, this.gameObject);
			}
		};
	}

	/// <summary>
	/// The initialized callback starts the ranking view's own loading. The notInitialized callback
	/// destroys the created view.
	/// </summary>
	public void OnClickRankingButton() {
		Action<ViewController> initialized = delegate(ViewController vc) {
			PrefectureRankingView rankingView = vc as PrefectureRankingView;
			rankingView.Initialize();
		};

		guiController.onTransitionView = new Action<Action<ViewController>, Action<ViewController>>(guiController.ShowPrefectureRankingView);
		guiController.ChangeView(initialized, delegate(ViewController vc) {
			UnityEngine.Object.Destroy(vc.gameObject);
		}, false);
	}

	public void OnClickBackButton() {
		Remove();
	}

	public void OnClickQuestionButton() {
		ShowBulettinBoardView(PrefecturePlazaContentView.BulletinBoardType.Question);
	}

	public void OnClickChatButton() {
		ShowBulettinBoardView(PrefecturePlazaContentView.BulletinBoardType.Chat);
	}

	public void OnClickRecruitingButton() {
		ShowBulettinBoardView(PrefecturePlazaContentView.BulletinBoardType.Recruiting);
	}

	public void OnClickHelpButton() {
		Action<ViewController> notInitialized = delegate(ViewController vc) {
			UnityEngine.Object.Destroy(vc.gameObject);
		};

		guiController.ShowHelpView(HelpUrlList.Board, null, notInitialized);
	}

	public void OnClickLeftArrowButton() {
		prefectureBannerController.MoveLeft();
	}

	public void OnClickRightArrowButton() {
		prefectureBannerController.MoveRight();
	}

	/// <summary>
	/// An arrow shows only when a banner exists on that side. Position 0 of 3 hides left and shows
	/// right; position 2 of 3 shows left and hides right.
	/// </summary>
	private void OnCenteredBannerMoving(int currentBannerPosition, int totalBannerItems) {
		leftArrowButton.SetActive(currentBannerPosition > 0);
		rightArrowButton.SetActive(currentBannerPosition + 1 < totalBannerItems);
	}

	/// <summary>
	/// Authenticates before opening the board. On success, the content view receives guiController
	/// and the board type through the initialized callback. On failure, an error dialog is shown
	/// instead.
	/// </summary>
	private void ShowBulettinBoardView(PrefecturePlazaContentView.BulletinBoardType boardType) {
		GameController.Instance.Authenticate(delegate(bool isSuccess) {
			if (isSuccess) {
				Action<ViewController> initialized = delegate(ViewController vc) {
					PrefecturePlazaContentView prefecturePlazaContentView = vc as PrefecturePlazaContentView;
					prefecturePlazaContentView.guiController = guiController;
					prefecturePlazaContentView.boardType = boardType;
				};

				// Runs when the board view closes. The user data is reloaded so the header can
				// show updated values.
				Action<ViewController> notInitialized = delegate {
					GameController.Instance.user.Reload(delegate {
						// The reload completes later, and this view may already be destroyed by
						// then. Unity's overloaded null check on destroyed objects stops the
						// header update.
						if (this == null || gameObject == null || headerView == null)  {
							return;
						}
						headerView.Initialize();
					});
				};

				guiController.onTransitionView = new Action<Action<ViewController>, Action<ViewController>>(guiController.ShowPrefecturePlazaContentView);
				guiController.ChangeView(initialized, notInitialized, false);
			} else {
				ConfirmDialog confirmDialog = ConfirmDialog.Generate(this.navigationController, Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageCommunication), ConfirmDialog.ButtonStyle.NotCloseOk, false);
				confirmDialog.Show();
			}
		}, this.gameObject);
	}
}
