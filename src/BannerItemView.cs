/*
 * Shows one banner and reacts to taps on it. Initialize stores the model and starts an
 * asynchronous image load; when the texture arrives, the banner object is activated and the
 * texture applied. A tap does one of two things: if the banner has an announcement id, it opens
 * the home announcements dialog with that announcement; otherwise it passes the link and gacha id
 * to BannerUtil to change view.
 */
using UnityEngine;

public class BannerItemView : ViewController {

		[SerializeField]
		private UIDragScrollView dragScrollView;
		[SerializeField]
		private UITexture bannerTexture;

		public MenuSceneGUIController guiController;
		/// <summary>
		/// Write-only property: the value goes straight to the drag component, so dragging this
		/// banner moves the given scroll view.
		/// </summary>
		public UIScrollView scrollView
		{
			set { dragScrollView.scrollView = value; }
		}

		public UserBannerModel bannerModel;

		public void Initialize(UserBannerModel model)
		{
			bannerModel = model;
			BannerUtil.LoadBannerImage(bannerModel.url, (tex) => {
					// The load can finish after this object is destroyed; Unity's overloaded
					// equality makes a destroyed object compare equal to null, so the callback
					// returns before touching the texture.
					if (this == null)
					{
						return;
					}
					// 画像が非表示状態でローカルからロードした場合ローカルからロードできないので非表示状態でロードする
					this.gameObject.SetActive(true);
					bannerTexture.mainTexture = tex;
				});
		}

        public void OnClickBannerButton()
        {
            if (bannerModel != null)
            {
                if (bannerModel.mst_announcement_id != null)
                {
                    // An announcement id with an empty type makes the tap do nothing; it does not
                    // fall through to the link transition.
                    if (!string.IsNullOrEmpty(bannerModel.user_announcementable_type))
                    {
                        guiController.ShowHomeAnnouncementsDialog(true, (vc) =>
                        {
                            var announcementView = (AnnouncementsDialog)vc;
                            announcementView.OpenAnnouncementWebview(bannerModel.mst_announcement_id, bannerModel.user_announcementable_type, 
                                                                     bannerModel.user_announcement_id, bannerModel.user_announcement_received);
                        });
                    }
                }
                else
                {
                    BannerUtil.TransitionView(this.guiController, this.bannerModel.bannerLink, this.bannerModel.mst_gacha_id);
                }
            }
		}
}
