/*
 * Keeps the header bar up to date: user name, money, diamonds, level, experience gauge, region,
 * and the stamina and battle gauges with their recovery timers. UpdateHeaderView copies user
 * fields into private fields (SetValue) and then writes them to the widgets (ParseValue). It runs
 * on Initialize and on each user-updated event. Update runs every frame once Initialize has
 * finished and recomputes the time-dependent gauges from the current user. OnViewShow shows, hides
 * or reorders the header according to the sorting order of the view being shown, and the diamond
 * buttons switch the GUI controller to shop views.
 */
using UnityEngine;

public class HeaderView : NavigationView {

		// 最大レベル時用ダミー入力値.
		private const int MAX_LEVEL_NEED_EXP = 1;
		/// <summary>
		/// Because both dummies are 1, a max-level user sees a full gauge (1/1 = 1) and a
		/// remaining-exp label of 0 (1 - 1).
		/// </summary>
		private const int MAX_LEVEL_EXP = 1;

		private enum RankingTransition{
			UP,
			CONSTANT,
			DOWN,
		}

		public MenuSceneGUIController guiController;

		[SerializeField]
		UILabel userNameLabel;
		[SerializeField]
		UILabel rankLabel;
		[SerializeField]
		UILabel PrefectureLabel;
		[SerializeField]
		UISprite prefectureRankingIcon;
		[SerializeField]
		UILabel zeniLabel;
		[SerializeField]
		UILabel diamondLabel;
		[SerializeField]
		UISprite expGauge;
		[SerializeField]
		UILabel levelLabel;
		[SerializeField]
		UISprite actionGauge;
		[SerializeField]
		UISprite matchUpGauge;
		[SerializeField]
		UILabel actionNumLabel;
		[SerializeField]
		PrefectureButton prefectureButton;
		[SerializeField]
		RegionWidgets regionWidgets;

		// ステータスポップアップ表示ウィジェット.
		[SerializeField]
		UILabel statusLevelLabel;
		[SerializeField]
		UILabel statusNeedExpLabel;
		[SerializeField]
		UILabel statusActionRecoveryLabel;
		[SerializeField]
		UILabel matchUpRecoveryLabel;
		[SerializeField]
		UIWidget statusPopUpWindow;

		// 必要ユーザー情報／表示情報を格納するための変数.

		// ユーザー名.
		private string userName;
		// お金.
		private int zeni;
		// ダイヤ.
		private int diamond;
		// 経験値.
		private int expMax = MAX_LEVEL_NEED_EXP;
		/// <summary>
		/// Until SetValue runs, these start at the max-level dummies.
		/// </summary>
		private int exp = MAX_LEVEL_EXP;
		// レベル.
		private int level = 1;
		// 所属地域.
		private PrefectureRegion region;

		// 更新するかのフラグ.
		private bool initialize;

	public void Initialize()
	{
		SingletonMonoBehaviour<GameController>.Instance.onUpdatedUser += OnUpdatedUserData;

		// UIにUserModel情報を表示.
		UpdateHeaderView ();

		// Update renders nothing until this is set, so the gauges are never drawn before the first
		// fill.
		this.initialize = true;
	}

	public void OnViewShow(NavigationView view)
	{
		if (this == null) {
			Debug.LogWarning("This callback should not be flowing when the HeaderView does not exist");
			return;
		}
			
		// For None, the header is drawn above the view by raising its depth; Content and
		// FullScreen hide the header; any other order shows it without changing depth.
		switch (view.panelSortingOrder) {
			case BaseView.PanelSortingOrder.None:
				UpdateDepth(view);
				this.gameObject.SetActive(true);
				break;
			case BaseView.PanelSortingOrder.Content:
			case BaseView.PanelSortingOrder.FullScreen:
				this.gameObject.SetActive(false);
				break;
			default:
				this.gameObject.SetActive(true);
				break;
		}
	}

	void UpdateDepth( NavigationView view ) {
		// The header panels go one above the view's deepest panel. For example, a view whose
		// maximum depth is 10 puts the header at 11.
		this.SetPanelsDepth( view.GetMaxPanelDepth() + 1, true );
	}

		/// <summary>
		/// データ格納.
		/// </summary>
		private void SetValue(){

			// ユーザーモデル取得.
			UserModel user = SingletonMonoBehaviour<GameController>.Instance.user;

			// ユーザー名.
			userName = user.name;

			// ゼニー.
			zeni = user.zeni;

			// ダイヤ.
			diamond = user.totalDiamond;

			// レベル.
			level = user.level;

			// 経験値.
			if (Mst.Instance.mstUserLevelUps == null) {
				// Without level master data, the dummies are used, so the gauge reads full.
				Debug.LogWarning ("UpdateHeaderView mstUserLevelUps is null");
				
				expMax = MAX_LEVEL_NEED_EXP;
				exp = MAX_LEVEL_EXP;
			} else if (MstUserLevelUp.IsLevelUpData(level + 1)){ // 次レベルが存在している場合は取得できる経験値を格納.
				expMax = MstUserLevelUp.LevelUpNeedExp (user.level);
				// A zero requirement is replaced with 1 so the gauge ratio stays finite. For
				// example, expMax 500 and exp 120 give a remaining label of 380 and a gauge of
				// 0.24 in ParseValue.
				expMax = expMax != 0 ? expMax : MAX_LEVEL_NEED_EXP;
				exp = MstUserLevelUp.LevelGetExp(user);
			} else {
				expMax = MAX_LEVEL_NEED_EXP;
				exp = MAX_LEVEL_EXP;
			}

			// 所属地域.
			region = MstPrefectureRegion.IdToPrefectureRegion(user.mstPrefecture.mst_prefecture_region_id);
		}

		/// <summary>
		/// 表示用変数への代入.
		/// </summary>
		private void ParseValue(){

			// ユーザー名. 
			userNameLabel.text = userName;

			// ゼニー.
			zeniLabel.text = zeni.ToString("N0");

			// ダイヤ.
			diamondLabel.text = diamond.ToString("N0");

			// 必要経験値.
			statusNeedExpLabel.text = (expMax - exp).ToString();

			// 経験値ゲージ.
			expGauge.fillAmount = (float)exp / (float)expMax;

			// レベル.
			levelLabel.text = level.ToString();

			// ステータスポップアップ上のレベル
			statusLevelLabel.text = level.ToString();

			// 所属地域.
			regionWidgets.Initialize (region);
		}

		// 各種ゲージと回復時間を表示.
		void Update (){

			// Skipped until a user exists and Initialize has completed.
			if(SingletonMonoBehaviour<GameController>.Instance.user == null || !initialize){
				return;
			}

			UserModel user = SingletonMonoBehaviour<GameController>.Instance.user;

			// スタミナゲージ.
			int tempActionPoint = user.NowActionPoint();
			actionNumLabel.text =  tempActionPoint + "/" + user.action_point_max;
			actionGauge.fillAmount = (float)tempActionPoint / (float)user.action_point_max;

			// 回復時間.
			var nextActionRecovery = user.NextAcrionRecoveryTimeSpan ();
			// The timer shows only while points are below max and a time span exists. Only
			// TimeSpan.Minutes and Seconds are printed, so 1h05m30s displays as "05:30".
			if (tempActionPoint != user.action_point_max && nextActionRecovery != null) {
				// 次の回復時間まで.
				statusActionRecoveryLabel.text = nextActionRecovery.Value.Minutes.ToString("D2") + ":" + nextActionRecovery.Value.Seconds.ToString("D2");
			} else {
				// スタミナが回復している場合は0を表示.
				statusActionRecoveryLabel.text = "00:00";
			}

			// 対人戦ゲージ.
			int tempBattlePoint = user.NowBattlePoint();
			// Same time-based recomputation as the stamina gauge, but with no numeric label.
			matchUpGauge.fillAmount = (float)tempBattlePoint / (float)user.battle_point_max;

			// 回復時間.
			var nextBattleRecovery = user.NextBattleRecoveryTimeSpan ();
			if (tempBattlePoint != user.battle_point_max && nextBattleRecovery != null) {
				// 次の回復時間まで.
				matchUpRecoveryLabel.text = nextBattleRecovery.Value.Minutes.ToString("D2") + ":" + nextBattleRecovery.Value.Seconds.ToString("D2");
			} else {
				// 回復している場合は0を表示.
				matchUpRecoveryLabel.text = "00:00";
			}
		}

		/// <summary>
		/// UserModel情報の更新.
		/// </summary>
		public void UpdateHeaderView(){
			// With no user loaded, nothing changes and the widgets keep their previous values.
			if (SingletonMonoBehaviour<GameController>.Instance.user == null) {
				return;
			}
			// UserModelから各値を取得.
			SetValue ();

			// 各値をUIに表示.
			ParseValue ();

			// The prefecture button is given MenuController's current ranking data on every
			// refresh.
			prefectureButton.Initialize(SingletonMonoBehaviour<MenuController>.Instance.myPrefectureRankingData);
		}

		/// <summary>
		/// 石追加ボタン
		/// </summary>
		public void OnClickAddDiamondButton() {
			SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes);

			// The target view is set on the controller before ChangeView; the second callback
			// destroys the game object of the view controller it receives.
			guiController.onTransitionView = guiController.ShowShopView;
			guiController.ChangeView(null, (viewController) => {
				Destroy(viewController.gameObject);
			});
		}

		/// <summary>
		/// プレフェクチャプラザボタン
		/// </summary>
		public void OnClickPrefecturePlazaButton() {
			SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes);

			guiController.ShowPrefecturePlaza();
		}

		/// <summary>
		/// ユーザー情報を更新
		/// </summary>
		public void OnUpdatedUserData()
		{
			if(this == null)
				return;
			
			UpdateHeaderView();
		}

		public void OnClickDiamondPurchaseButton()
		{
			SeManager.instance.PlaySound(SeManager.SeType.se_ui_yes);

			// One-shot hook: it is invoked at most once and then cleared before the purchase view
			// opens.
			if (guiController.OnClickAddDiamondButton != null) {
				guiController.OnClickAddDiamondButton ();
				guiController.OnClickAddDiamondButton = null;
			}

			this.guiController.onTransitionView = guiController.ShowShopPurchaseView;
			guiController.ChangeView (null, (view) => {
				Destroy (view.gameObject);
			});
		}
}
