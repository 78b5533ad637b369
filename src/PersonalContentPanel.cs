/*
 * Pages through the contribution ranking with a grid of reusable ContributionRankingWidget cells
 * filled from rankingContributions. Initialize shows a loading icon until that array has more than
 * one entry. Once it does, SettingList lays out the cells and SettingButton sets the back and next
 * buttons from the page count. Next and back change nowpage and run CallRankAPI, which fetches
 * that page and repeats both steps. The my-rank button instead draws the array cached on
 * MenuController, and OnDestroy suspends any pending request and stops its coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

	public class PersonalContentPanel: ViewController
	{
		private const int MAX_CELL_NUM = 10; // 最大表示数
		
		[SerializeField] private Prefab contributionRankingCellPrefab;
		[SerializeField] private UIGrid uiGrid;
		[SerializeField] private UIButton gotoNext;
		[SerializeField] private UIButton gotoBack;
		[SerializeField] private UIButton gotoMyRank;
		[SerializeField] private UIScrollView uiScrollView;
        [SerializeField] private GameObject loadingIcon;

        /// <summary>
        /// Set from outside before Initialize and replaced by each successful page fetch; the
        /// max_rank of its last element drives the page count.
        /// </summary>
        public RankingContributionModel[] rankingContributions;
        private MenuSceneGUIController guiController;

		/// <summary>
		/// 貢献度ランキングのリクエストハンドラー
		/// </summary>
		RankingContributionModelHandler rankingContributionHandler = null;
		
		/// <summary>
		/// 貢献度ランキングのコルーチン
		/// </summary>
		IEnumerator rankingContributionCoroutine = null;
		
        /// <summary>
        /// 現在のページ
        /// </summary>
		private int nowpage;
		
		/// <summary>
		/// 貢献度ランキング
		/// </summary>
		private List<ContributionRankingWidget> contributionRankingList = new List<ContributionRankingWidget>();
		


		/// <summary>
		/// 初期化メソッド
		/// </summary>
		public void Initialize(MenuSceneGUIController controller)
		{
            guiController = controller;

            // With one entry or none, the panel stays in its loading state and nothing else is set
            // up, so Initialize has to be called again once the data is present.
            if (rankingContributions == null || (rankingContributions != null && rankingContributions.Length <= 1))
            {
                loadingIcon.SetActive(true);
                return;
            }

            loadingIcon.SetActive(false);

		    // Pages are 1-based here; SettingButton and OnClickMyRankButton use the same
		    // numbering.
		    nowpage = 1;
			SettingList();
			SettingButton();	
													

            // 貢献度リスト取得なければ自分の貢献度非アクティブ
            if ( SingletonMonoBehaviour<MenuController>.Instance.rankingContributions == null )
        	{
        		gotoMyRank.isEnabled = false;
        	}
				
		}
		
		/// <summary>
		/// 現在のページと、タブのモードのリストをつくる
		/// </summary>
		private void SettingList()
		{
            
			// スクロールビューをリセットしてからリストの配置
			uiScrollView.ResetPosition();
			
			// Walks whichever is longer, the data or the existing cells, so surplus cells left
			// over from a longer earlier page are visited and hidden.
			int maxListSize = Mathf.Max(rankingContributions.Length,contributionRankingList.Count);
			for (int i = 0; i < maxListSize ; i++) 
			{
				RankingContributionModel model = null;
				
				if( i < rankingContributions.Length )
				{
					model = rankingContributions[i];	
				}
				
				ContributionRankingWidget widget = null;
				// A cell is created only for a ranked model. When i is past the cell count,
				// maxListSize guarantees i is inside the data, so model is non-null here.
				if( i >= contributionRankingList.Count && model.rank.HasValue )
				{
					widget = InstantiateView(uiGrid.gameObject, contributionRankingCellPrefab.gameObject) as ContributionRankingWidget;
					
					contributionRankingList.Add(widget);
				}
				else if( i < contributionRankingList.Count )
				{
					widget = contributionRankingList[i];
				}
				else
				{
					// Past the existing cells with an unranked model, there is no cell to fill or
					// hide.
					continue;
				}
				
				if( model != null && model.rank.HasValue )
				{
					widget.gameObject.SetActive(true);
					widget.Initialize(model);
					// The handler opens the profile of the model captured for this row, and only
					// when both it and model_source carry a user id.
					widget.onClickContributionRanking = (RankingContributionModel model_source) =>
					{
                        if (model_source.user_id.HasValue && model.user_id.HasValue)
                        {
						guiController.ShowFriendProfile(model.code, (int)model.user_id,this.gameObject);
                    }
					};
				}
				else
				{
					// Unranked entries and surplus cells are hidden but kept in
					// contributionRankingList for reuse on later pages.
					widget.gameObject.SetActive(false);
				}
			}
			
			// ソート
			this.uiGrid.onCustomSort = SortByRankAsc;
			
			// 配置を戻す
			this.uiGrid.Reposition();
		}

        /// <summary>
        /// ダウンロードされたデータの数からボタンの表示内容を制御する
        /// </summary>
        private void SettingButton()
        {
            // The page count is max_rank from the last element divided by 10 and rounded up. For
            // example, max_rank 95 gives 10 pages, 100 gives 10 and 101 gives 11.
            int maxRank = rankingContributions[rankingContributions.Length - 1].max_rank.Value;
            int maxPage = Mathf.CeilToInt((float)maxRank / 10);

            // Page 1 disables back and the last page disables next; OnClickNextButton and
            // OnClickBeforeButton do no range check of their own.
            if (nowpage <= 1)
            {
                this.gotoBack.isEnabled = false;
            }
            else
            {
                this.gotoBack.isEnabled = true;
            }

            if (nowpage >= maxPage)
            {
                this.gotoNext.isEnabled = false;
            }
            else
            {
                this.gotoNext.isEnabled = true;
            }
        }

        /// <summary>
        /// 貢献度を取得するAPIを呼び出す
        /// </summary>
        private IEnumerator CallRankAPI()
        {
            // Both callbacks set isFinished, so the wait ends on failure too. On failure
            // rankingContributions keeps the previous page's data, which is then drawn again.
            bool isFinished = false;
            rankingContributionHandler = new RankingContributionModelHandler(
                (RankingContributionModel[] models) => { rankingContributions = models; isFinished = true; },   //成功時の処理
                (ZaldeTia.HTTP http) => { isFinished = true; }); //失敗時の処理

            rankingContributionHandler.GetRankPage(nowpage);

            while (!isFinished)
            {
                yield return 0;
            }

            // Runs only after a callback has fired, so the array is in its final state for this
            // request.
            this.SettingList();
            this.SettingButton();

        }

		
		/// <summary>
		/// 次へアクション
		/// </summary>
		public void OnClickNextButton()
		{
			nowpage ++;
            rankingContributionCoroutine = CallRankAPI();
            StartCoroutine(rankingContributionCoroutine);
		}
		
		/// <summary>
		/// 戻るアクション
		/// </summary>
		public void OnClickBeforeButton()
		{
			nowpage --;
            rankingContributionCoroutine = CallRankAPI();
            StartCoroutine(rankingContributionCoroutine);
		}
		
		/// <summary>
		/// 自分のランキング順位にジャンプするアクション
		/// </summary>
		public void OnClickMyRankButton()
		{
            if (SingletonMonoBehaviour<MenuController>.Instance.rankingContributions.Length>0)
            {
				this.rankingContributions = SingletonMonoBehaviour<MenuController>.Instance.rankingContributions;
				// The page is the first cached entry's rank divided by 10 and rounded up; for
				// example, rank 31 gives page 4. No request is made, and the cached array is drawn
				// as it is.
				this.nowpage = Mathf.CeilToInt((float)this.rankingContributions[0].rank.Value/10);
				SettingList();
				SettingButton();
			}
		}

        public void SetActiveLoadingIcon(bool isActive)
        {
            loadingIcon.SetActive(isActive);
        }

		/// <summary>
		/// 画面と共に通信をやめる
		/// </summary>
		private void OnDestroy()
		{
			// Suspends the request first and then stops the waiting coroutine, so neither outlives
			// the panel.
			if( rankingContributionHandler != null)		
			{
				rankingContributionHandler.Suspend();		
			}

			if( rankingContributionCoroutine != null)
			{
				StopCoroutine(rankingContributionCoroutine);
			}
		}
		
		/// <summary>
		/// ランクが小さいものから大きい順に並び替える
		/// </summary>
		/// <returns>比較結果</returns>
		/// <param name="a">比較するセル</param>
		/// <param name="b">比較するセル</param>
		public static int SortByRankAsc(Transform a, Transform b)
		{
			// Compares the rank cached on each cell's ContributionRankingWidget, giving ascending
			// rank order when the grid repositions.
			int rank_a = a.GetComponent<ContributionRankingWidget>().rank;
			int rank_b = b.GetComponent<ContributionRankingWidget>().rank;
			
			return rank_a.CompareTo(rank_b);
		}
	}
