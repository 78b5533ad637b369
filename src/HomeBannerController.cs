/*
 * Runs the auto-scrolling home banner carousel. Initialize copies the banner models from
 * MenuController, sorts them by display_order, and skips gacha banners whose gacha is not in the
 * user's gacha list. It then instantiates a BannerItemView for each remaining model and wires
 * scroll and centering callbacks. Update advances to the next banner after the current banner's
 * switch time, wrapping to the first. Dragging sets DRAG, which pauses the timer until movement
 * stops. Position sprites mark the centered banner, and UpdateBannerList marks an announcement
 * banner as received.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HomeBannerController : ViewController {
		/// <summary>
		/// Only WAIT accumulates time. DRAG is set when a drag starts, SCROLL while CenterOn
		/// animates, and stopping or finishing resets the state to WAIT.
		/// </summary>
		public enum BannerActionState
		{
				WAIT,
				DRAG,
				SCROLL
		}

		const string SPRITE_BANNER_POSITION_ON = "BannerPosition_On";
		const string SPRITE_BANNER_POSITION_OFF = "BannerPosition_Off";

		[SerializeField]
		private UIScrollView bannerScrollView;
		[SerializeField]
		private UIGrid bannerGrid;
		[SerializeField]
		private UICenterOnChild centerOnChild;
		[SerializeField]
		private BannerItemView bannerItemViewPrefab;
		[SerializeField]
		private UISprite[] positionSprites;

		/// <summary>
		/// Views and models are appended together, so the same index refers to a banner view and
		/// its model.
		/// </summary>
		private List<GameObject> bannerItemList  = new List<GameObject>();
		private List<UserBannerModel> useBannerModelList = new List<UserBannerModel>();
		private UserBannerModel[] bannerModels;
		private int bannerPosition;
		/// <summary>
		/// Stays at 1 second until ChangeViewPosition reads switch_millisecond from the centered
		/// banner.
		/// </summary>
		private float changeTime = 1f;
		private float waitingTime;
		public BannerActionState bannerActionState = BannerActionState.WAIT;

		public MenuSceneGUIController guiController;

		private BoxCollider bannerCollider;

		void Awake ()
		{
			bannerCollider = GetComponent<BoxCollider> ();
		}

		void Start ()
		{
			UIPanel panel = GetComponentInParent<UIPanel> ();
			// The collider's z is placed one step past the parent panel's negated depth. For
			// example, a panel depth of 3 gives z = -4.
			bannerCollider.center = new Vector3 (bannerCollider.center.x, bannerCollider.center.y, -panel.depth - 1);
		}

		/// <summary>
		/// Initialize this instance.
		/// </summary>
	public void Initialize ()
	{
				// With no banner data, all position sprites are hidden and the lists stay empty,
				// so Update never scrolls.
				if (SingletonMonoBehaviour<MenuController>.Instance.userBannerModels == null) {
						foreach (UISprite usprite in positionSprites) {
								usprite.gameObject.SetActive (false);
						}
						return;
				}

				// バナーデータ取得.
				var tmpBannerModelList = new List<UserBannerModel> (SingletonMonoBehaviour<MenuController>.Instance.userBannerModels);
				// Sorts a copy in ascending display_order, leaving the order of MenuController's
				// array unchanged.
				tmpBannerModelList.Sort (delegate(UserBannerModel a, UserBannerModel b) {
						return a.display_order.CompareTo (b.display_order);
				});

				bannerModels = tmpBannerModelList.ToArray ();
				foreach (var model in bannerModels) {
						// ガチャバナーの場合はガチャが有効な場合のみ表示する
						if (model.mst_gacha_id != null) {
								// Array.FindIndex throws on a null array, so userGachas must be
								// loaded whenever a banner carries a gacha id.
								int index = Array.FindIndex (SingletonMonoBehaviour<MenuController>.Instance.userGachas
						, ug => ug.mst_gacha_id == model.mst_gacha_id);
								if (index < 0)
										continue;
						}

						BannerItemView bannerItemView = InstantiateView (bannerGrid.gameObject
								, bannerItemViewPrefab.gameObject) as BannerItemView;
						bannerItemList.Add (bannerItemView.gameObject);
						useBannerModelList.Add (model);
						bannerItemView.guiController = guiController;
						bannerItemView.scrollView = bannerScrollView;
						bannerItemView.gameObject.SetActive (true);
						bannerItemView.Initialize (model);
				}
				// バナー表示順設定.
				bannerGrid.Reposition ();
	
				// ドラック開始時にBANNER_ACTIONをDRAGに変更
				bannerScrollView.onDragStarted = delegate() {
						bannerActionState = BannerActionState.DRAG;
				};
				// スクロール終了時、waitingTimeを0にしてBANNER_ACTIONをWAITにする（オートスクロールを再度行えるように）
				bannerScrollView.onStoppedMoving = delegate() {
						waitingTime = 0f;
						bannerActionState = BannerActionState.WAIT;
				};
				// bannerPosition becomes the centered object's index in bannerItemList, or -1 if
				// the object is not in the list.
				centerOnChild.onCenter = (centerObject) => {
						// 中央に来たときの処理
						bannerPosition = bannerItemList.IndexOf (centerObject);
						ChangeViewPosition ();						
				};
				centerOnChild.onFinished = delegate() {
						waitingTime = 0f;
						bannerActionState = BannerActionState.WAIT;
				};
				// Position sprites beyond the number of created banners are hidden.
				for (int i = 0; i < positionSprites.Length; i++) {
						UISprite positionSprite = positionSprites [i];
						if (i >= bannerItemList.Count) {
								positionSprite.gameObject.SetActive (false);
						}
				}
				ChangeViewPosition ();
		}

		/// <summary>
		/// Updates the banner list.
		/// </summary>
		/// <param name="mst_announcement_id">Mst_announcement_id.</param>
		/// <param name="user_announcementable_type">User_announcementable_type.</param>
		public void UpdateBannerList (int mst_announcement_id, string user_announcementable_type)
		{
				foreach (GameObject obj in bannerItemList) {
						BannerItemView bannerItemView = obj.GetComponent<BannerItemView> ();
						// Only the first matching banner is marked. A matching id requires a
						// non-null user_announcementable_type for Equals.
						if (bannerItemView.bannerModel.mst_announcement_id != null && bannerItemView.bannerModel.mst_announcement_id.Value == mst_announcement_id &&
							bannerItemView.bannerModel.user_announcementable_type.Equals (user_announcementable_type)) {
								bannerItemView.bannerModel.user_announcement_received = true;
								break;
						}
				}
		}

		/// <summary>
		/// Update this instance.
		/// 一定時間ごとにスクロールさせる
		/// </summary>
		void Update ()
		{
				// Auto-scroll needs at least two banners.
				if (bannerActionState == BannerActionState.WAIT && useBannerModelList.Count > 1) {
						if (bannerItemList.Count < useBannerModelList.Count) {
								return;
						}
						waitingTime += Time.deltaTime;
						if (waitingTime > changeTime) {
								waitingTime = 0;
								// 次にセンターにするオブジェクトのTransform参照を渡す
								if (bannerPosition + 1 >= useBannerModelList.Count) {
										// Wraps around. For example, with 3 banners and position
										// 2, the next target is banner 0.
										centerOnChild.CenterOn (bannerItemList [0].transform);
								} else {
										centerOnChild.CenterOn (bannerItemList [bannerPosition + 1].transform);
								}
								bannerActionState = BannerActionState.SCROLL;
						}
				}
		}

		void ChangeViewPosition ()
		{
				for (int i = 0; i < positionSprites.Length; i++) {
						UISprite positionSprite = positionSprites [i];
						// Sprites map to banners in reverse order. With 3 banners, sprite 0 marks
						// banner 2 and sprite 2 marks banner 0; with switch_millisecond 5000,
						// changeTime becomes 5 seconds.
						int index = bannerItemList.Count - (i + 1);
						if (index == bannerPosition) {
								positionSprite.spriteName = SPRITE_BANNER_POSITION_ON;			
								changeTime = (float)useBannerModelList [index].switch_millisecond / 1000f;
						} else {
								positionSprite.spriteName = SPRITE_BANNER_POSITION_OFF;	
						}
				}
		}
}
