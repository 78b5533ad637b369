/*
 * Drives the home screen. It picks the party to show, hands it to the character carousel, and
 * updates the name, prefecture, profile colour, region widgets and optional status, type and
 * rarity components each time the carousel reports a new front character. It registers callbacks
 * on the menu controller so the gift and mission badges recount when announcements or missions
 * change. Button presses go to the GUI controller for screen changes or to the carousel for
 * rotation. UpdateCharacterView needs selectParty, which only Initialize sets.
 */
using UnityEngine;
using System;

/**********************************************************************
/* 					ホーム画面処理
***********************************************************************/
public class MenuHomeView : MenuNavigationView {

	private const string HELP_PAGE_URL = "http://www.google.com";

	public MenuSceneGUIController guiController;

	//キャラクター名
	[SerializeField]
	private UILabel characterNameLabel;
	//出身都道府県名
	[SerializeField]
	private UILabel prefectureLabel;

	//通知トーストコンポーネント(Today's ミッション)
	[SerializeField]
	private NotiyController missionNotiy;
	//ギフト通知判定
	[SerializeField]
	private NotiyController giftNotiy;

	//キャラ回転用コンポーネント
	[SerializeField]
	private MenuHomeCharaMove menuHomeCharaMove;

	// ガチャバナーコンポーネント
	[SerializeField]
	private HomeBannerController bannerController;

	// キャラのプロフィールカラー背景
	[SerializeField]
	private UISprite characterNameBg;
	// キャラのプロフィールカラー情報
	[SerializeField]
	private Color32[] characterNameBgColor;

	// 地域のサムエネ情報を持つWidgets
	[SerializeField]
	private RegionWidgets regionWidgets;

	//キャラクター指定番号
	private int characterIndex;
	
	//選択されているパーティ番号
	private UserPartyModel selectParty;

	//コントローラ初期化
	public void Initialize() {

		//通知
		missionNotiy.Hide();
		giftNotiy.Hide();

		//通知周りの通知コールバックを定義
		SingletonMonoBehaviour<MenuController>.Instance.onUpdatedUserAnnouncements = OnUpdateUserAnnouncements;
		// The menu controller keeps these delegates, so they can still fire after this view is
		// destroyed. Both handlers check for that.
		SingletonMonoBehaviour<MenuController>.Instance.onUpdatedUserMissions = OnUpdateUserMission;

		//パーティインデックス取得
		GetSelectParty();

		//View初期化
		menuHomeCharaMove.Initialize(selectParty, () => {
			// Each change of front character copies the carousel's party index, so
			// UpdateCharacterView shows that member.
			characterIndex = menuHomeCharaMove.currentIndex;
			UpdateCharacterView();
		});

		//AuthenticateFromMenuでDisMissAllViewで消えるのを防ぐため
		DidResumedDelegate = (NavigationView view) => {
			// On resume, the carousel is initialized again with the same party. This reloads its
			// sprites and registers the callback again.
			menuHomeCharaMove.Initialize(selectParty, () => {
				characterIndex = menuHomeCharaMove.currentIndex;
				UpdateCharacterView();
			});
		};

		//キャラクター表示更新
		UpdateCharacterView();

		//バナー初期化・表示更新
		bannerController.guiController = guiController;
		bannerController.Initialize();

		//ギフト・ミッション表示更新
		UpdateGiftCount();
		UpdateMissionCount();
	}


	//キャラクター表示更新
	private void UpdateCharacterView() {

		//レベル、いいコネ、モチベ、アビリティ表示用
		var characterModel = selectParty.partyMembers[characterIndex];
		var characterMst = characterModel.mstCharacter;
		var statusController = GetComponent<CharacterStatusBarController>();
		if (statusController != null) {
			statusController.characterModel = characterModel;
		}

		//キャラクター色・レア情報表示
		var characterBg = this.gameObject.GetComponent<TypeIcon>();
		if (characterBg != null) {
			characterBg.mstCharacterType = MstCharacterType.FindByID(characterMst.mst_character_type_id);
		}

		characterNameLabel.text = characterMst.name;
		prefectureLabel.text = characterMst.mstPrefecture.name;

		var rare = this.gameObject.GetComponent<RarityGauge>();
		if (rare != null) {
			rare.gaugeValue = characterMst.mstCharacterRare.star;
		}

		// プロフィールカラー更新
		MstPrefecture mstPrefecture = MstPrefecture.FindByID(characterMst.mst_prefecture_id);
		MstPrefectureRegion mstPrefectureRegion = MstPrefectureRegion.FindRegion(mstPrefecture);
		// Region ids are used as 1-based positions in the serialized colour array, so region 1
		// takes the first colour.
		characterNameBg.color = characterNameBgColor[ mstPrefectureRegion.id - 1];

		// 地方更新
		regionWidgets.Initialize(MstPrefectureRegion.MstToRegion(mstPrefectureRegion));
	}

	//未読のギフト表示更新
	private void UpdateGiftCount() {

		// If there is no announcement list yet, the badge is left as it was.
		if (SingletonMonoBehaviour<MenuController>.Instance.userAnnouncementsMypage == null) {
			return;
		}

		int giftCount = 0;
		foreach (var announcement in SingletonMonoBehaviour<MenuController>.Instance.userAnnouncementsMypage) {

			switch((UserAnnouncementsModel.AnnoucementType)announcement.type_id) {

				//リワードとメインテナナンスお詫びを1つのギフトにカウント
				case UserAnnouncementsModel.AnnoucementType.GIFT:
				case UserAnnouncementsModel.AnnoucementType.APOLOGY:
					// Gifts and apologies count toward the same badge. Other announcement types
					// are ignored.
					giftCount++;
					break;

				// ほかはいりません
				default:
					break;
			}
		}
		if (giftCount > 0) {
			giftNotiy.Show();
			giftNotiy.UpdateNum(giftCount);
		} else {
			giftNotiy.Hide();
		}
	}

	//未読のミッション表示更新
	private void UpdateMissionCount() {
		
		int receivableMissionCount = 0;

		if (SingletonMonoBehaviour<MenuController>.Instance.dailyMissionModels != null) {
			foreach (var mission in SingletonMonoBehaviour<MenuController>.Instance.dailyMissionModels) {
				// Cleared missions from the daily and stationary lists are added together. A null
				// list adds nothing.
				if (mission.cleared) {
					receivableMissionCount++;
				}
			}
		}
		if (SingletonMonoBehaviour<MenuController>.Instance.stationaryMissionModels != null) {
			foreach (var mission in SingletonMonoBehaviour<MenuController>.Instance.stationaryMissionModels) {
				if (mission.cleared) {
					receivableMissionCount++;
				}
			}
		}
		if (receivableMissionCount > 0) {
			missionNotiy.Show();
			missionNotiy.UpdateNum(receivableMissionCount);
		} else {
			missionNotiy.Hide();
		}
	}

	// バナー表示更新
	public void UpdateBannerView(int mst_announcement_id, string user_announcementable_type) {
		bannerController.UpdateBannerList(mst_announcement_id, user_announcementable_type);
	}

	// ミッション遷移
	public void OnClickMissionButton() {
		Action<ViewController> appear = (vc) => {
			// The view shown is cast to MissionListView before it is initialized. The disappear
			// action destroys it when the user comes back.
			var missionView = vc as MissionListView;

			//Today's Mission画面初期化
			missionView.Initialize();
		};

		Action<ViewController> disappear = (vc) => {

			//戻ると自分を消す
			Destroy(vc.gameObject);
		};

		//メニュー遷移
		guiController.onTransitionView = guiController.ShowMissionListView;
		// onTransitionView is set first so that ChangeView opens the mission list.
		guiController.ChangeView(appear, disappear, false);
	}

	//お知らせ画面遷移
	public void OnClickMessageButton() {
		guiController.ShowHomeAnnouncementsDialog(false, null);
	}

	//ヘルプ画面遷移
	public void OnClickHelpButton() {

		//戻ると自分を消す
		Action<ViewController> disappear = (vc) => {
			Destroy(vc.gameObject);
		};

		guiController.ShowHelpView(HelpUrlList.DefaultUrl, null, disappear);
	}
	
	//ユーザが持つお知らせ更新
	public void OnUpdateUserAnnouncements() {

		// Unity's overloaded == is true once this view has been destroyed, so a late callback does
		// nothing.
		if(this == null) {
			return;
		}

		//未読のギフト表示更新
		UpdateGiftCount();
	}

	//ユーザーが持つミッション更新
	public void OnUpdateUserMission() {

		if(this == null) {
			return;
		}

		//ミッション表示更新
		UpdateMissionCount();
	}
	// キャラ左右回転
	public void OnClickRightArrowButton() {
		menuHomeCharaMove.OnCharaRotateRightTap();
	}
	public void OnClickLeftArrowButton() {
		menuHomeCharaMove.OnCharaRotateLeftTap();
	}

	//Escボタンの処理
	protected override bool OnClickEscapeButtonAfter() {
		// Escape asks before going back to the title screen. The return happens only if the user
		// picks Yes.
		var confirm = ConfirmDialog.Generate(
			navigationController,
			string.Empty, "タイトル画面に戻りますか?",
			ConfirmDialog.ButtonStyle.YesNo,
			true);

		confirm.onYes = (vc) => {
			SingletonMonoBehaviour<GameController>.Instance.ReturnToTitleWithFade();
		};

		return false;
	}

	/**
	 *	選択されているパーティ番号取得
	 */
	private void GetSelectParty() {

		//ゲーム外でパーティを変更したか
		if(SingletonMonoBehaviour<GameController>.Instance.currentSelectPartyIndex != null) {
			// A party chosen elsewhere is used only once, because the field is cleared. It is kept
			// only if it is full, and then its index is saved under LastViewedActiveParty.
			var curtrentSelectPartyIndex = (int)SingletonMonoBehaviour<GameController>.Instance.currentSelectPartyIndex;
			SingletonMonoBehaviour<GameController>.Instance.currentSelectPartyIndex = null;

			var userParty = UserPartyModel.FindByIndex(curtrentSelectPartyIndex);
			if(userParty != null && userParty.isFull) {
				this.selectParty = userParty;
				PlayerPrefs.SetInt("LastViewedActiveParty", curtrentSelectPartyIndex);
				return;
			}
		}

		//初回の場合はPrefabs値から取得
		int lastSelectPartyIndex = PlayerPrefs.GetInt("LastViewedActiveParty", 0);

		//Index範囲外にならないように調整
		if(lastSelectPartyIndex < 0 || lastSelectPartyIndex >= SingletonMonoBehaviour<GameController>.Instance.user.parties.Length) {
			// A saved index outside the user's party array falls back to 0 and the stored value is
			// reset. Any party that is not full is also replaced by party 0 below.
			lastSelectPartyIndex = 0;
			PlayerPrefs.SetInt("LastViewedActiveParty", 0);
		}

		//更新
		this.selectParty = SingletonMonoBehaviour<GameController>.Instance.user.parties[lastSelectPartyIndex];

		//Partyの最初の３人が入っていない場合は
		if(selectParty.isFull == false) {

			//初期値入れて
			this.selectParty = SingletonMonoBehaviour<GameController>.Instance.user.parties[0];

			//初期化
			PlayerPrefs.SetInt("LastViewedActiveParty", 0);
		}
	}
}
