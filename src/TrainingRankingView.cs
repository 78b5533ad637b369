/*
 * Shows one character's training ranking page by page with reusable TrainingRankingButton rows.
 * Initialize starts two requests at once: MyRankPageGet finds the page holding the user's own
 * rank, and RankingDataLoadRoutine loads page 1. Each routine holds an operation lock on this
 * GameObject while its request is pending and releases it on success or failure. The next, back
 * and my-rank buttons change nowPage and load again. Each loaded page sets the back and next
 * button state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

	public class TrainingRankingView:NavigationView
	{
		[SerializeField]private Prefab rankingButtonPrefab;
		[SerializeField]private UIScrollView uiScrollView;
		[SerializeField]private UIGrid uiGrid;
		[SerializeField]private UIButton myRankButton;
		[SerializeField]private UIButton gotoBack;
		[SerializeField]private UIButton gotoNext;
		[SerializeField] private UILabel title;

		public MenuSceneGUIController guiController;
		private int selectedCharacterID;
		private int nowPage;
		private CharacterRankingModel[] rankingModels;
		/// <summary>
		/// Rows per page; used for the page-count and own-page arithmetic.
		/// </summary>
		private const int onePageAppearNumber = 10;//１ページあたりの表示数
		/// <summary>
		/// Ranks above this value count as outside the ranking and disable the my-rank button.
		/// </summary>
		private const int maxAppearNumber = 1000; //ランキングの最大表示
		private int appearNumber;					//実際に表示する数
		private int myRankPage;						//自分のランキングがあるページ数
		private const int myRankIndex = 4;
		
		/// <summary>
		/// 育成ランキング
		/// </summary>
		private List<TrainingRankingButton> rankingButtons = new List<TrainingRankingButton>();
		
		public void Initialize(int id)
		{
			this.selectedCharacterID = id;
			this.nowPage = 1;
			
			//ランキング順位の取得
			StartCoroutine(this.MyRankPageGet());
			StartCoroutine(this.RankingDataLoadRoutine(this.nowPage));
			
			//タイトルを読み込む
			title.text = Localization.Format(LocalizationKey.TrainingRankingView);
		}
		
		/// <summary>
		/// 通信が成功した後にすぐ表示したいのだが、成功する前に表示するなどがある為カバー
		/// </summary>
		IEnumerator RankingDataLoadRoutine(int page)
		{
			//データ取得中にUI操作無効化
			var isFinish = false;
			SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);
			CharacterRankingModel.ShowPage(selectedCharacterID,page
			                               ,(CharacterRankingModel[] models)=>{
			                               	rankingModels=models;
			                               	// The last element is not a ranking row; it carries
			                               	// the user's data and the max_rank used for the page
			                               	// count.
			                               	appearNumber = models.Length - 1; //実際に表示する数は受け取ったリストの一番最後を抜く（ユーザー情報が入っている為）
			                               	int maxRank = rankingModels[appearNumber].max_rank;
			                               	// The page count is max_rank divided by 10 and rounded
			                               	// up. For example, 25 gives 25 / 10 + 1 = 3, while 30
			                               	// gives 4, which drops to 3 below.
			                               	int pageAll = maxRank / onePageAppearNumber + 1;
			                               	if( maxRank % onePageAppearNumber == 0)
			                               	{
			                               		pageAll--;
			                               	}
			                               	
			                               	//最初のページなら戻るを非アクティブに
			                               	if( page == 1 )
			                               	{
			                               		gotoBack.isEnabled = false;
			                               	}
			                               	else
			                               	{
			                               		gotoBack.isEnabled = true;
			                               	}
			                               	
			                               	// Next is disabled only when the page equals pageAll
			                               	// exactly.
			                               	if( page == pageAll )
			                               	{
			                               		gotoNext.isEnabled = false;
			                               	}
			                               	else
			                               	{
			                               		gotoNext.isEnabled = true;
			                               	}
			                               	//培養ランキングのセット
			                               	SetTrainingRankingData();
			                               	isFinish = true;
			                               }
			                               ,()=>{isFinish = true;});//失敗の場合はもう完了
			while(!isFinish)
			{
				yield return null;
			}
			// Releases the lock only after a callback has fired.
			SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);
		}
		
		/// <summary>
		/// 自分のランキング順位をダウンロード
		/// </summary>
		IEnumerator MyRankPageGet()
		{
			var isFinish = false;
			SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);
			CharacterRankingModel.Show(selectedCharacterID,(CharacterRankingModel[] models)=>{
			                           	var characterRankingModel = models;
                           			    // The user's own rank is read from the second-to-last
                           			    // element.
                           			    var userRank = characterRankingModel[characterRankingModel.Length-2].rank;
			                           	//自分のランキングがあるページを割り出す
			                           		myRankPage =(userRank/onePageAppearNumber+1);
                                            if(userRank%onePageAppearNumber ==0)
                                           {
                                            myRankPage--;
                                           }
                                           //１０００位以上はランキング外
                                           if( userRank > maxAppearNumber)
                                           {
                                           	myRankButton.isEnabled = false;
                                           }
                                           //テーブルに存在しない場合も表示しない
                                           if(userRank == 0)
                                           {
                                           	myRankButton.isEnabled = false;
                                           }
                                           isFinish = true;
			                           }
			,()=>{isFinish = true;});
			while(!isFinish)
			{
				yield return null;
			}
			SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);
		}
		
		public void OnClickBackButton()
		{
		//端末の戻るボタンの音
			SeManager.instance.PlaySound(SeManager.SeType.se_ui_no, 0f, 1f, true);
		
			guiController.onTransitionView = guiController.BackPreviousView;
			guiController.ChangeView();
		}
		/// <summary>
		/// 次へアクション
		/// </summary>
		public void OnClickNextButton()
		{
			// No range check here; the buttons disabled in RankingDataLoadRoutine keep nowPage
			// within 1 to pageAll.
			nowPage++;
			StartCoroutine(this.RankingDataLoadRoutine(this.nowPage));
			
		}
		
		/// <summary>
		/// 戻るアクション
		/// </summary>
		public void OnClickBeforeButton()
		{
			nowPage--;
			StartCoroutine(this.RankingDataLoadRoutine(this.nowPage));
		}
		
		/// <summary>
		/// 育成ランキングのセット
		/// </summary>
		private void SetTrainingRankingData()
		{
			//一旦すべてのランキング非アクティブにする
			foreach(var trainingButton in this.rankingButtons)
			{
				// Hides every row first, so rows beyond the new page's count stay hidden.
				trainingButton.gameObject.SetActive(false);
			}
			
			//取得できたデータの数だけ表示
			for(int i = 0;i < rankingModels.Length - 1;i++)
			{
				TrainingRankingButton trainingRankingButtonWidget;
				 if( i < rankingButtons.Count)
				  {
				  	trainingRankingButtonWidget = this.rankingButtons[i];
				  	trainingRankingButtonWidget.gameObject.SetActive(true);
				  }
				  else
				  {
				  	trainingRankingButtonWidget = (TrainingRankingButton)InstantiateView(uiGrid.gameObject,rankingButtonPrefab.gameObject);
				  	rankingButtons.Add(trainingRankingButtonWidget);
				  }
				  
				trainingRankingButtonWidget.Initialize(rankingModels[i]);
				
				// Reassigned on each load, so a reused button opens the profile of its current
				// row.
				trainingRankingButtonWidget.onClickRankingUser = (CharacterRankingModel characterRankingModel)=>
				{
					//ユーザーエントリーページ
					this.guiController.ShowFriendProfile(characterRankingModel.code ,characterRankingModel.user_id,base.gameObject);
				};
			}
			// Repositions the grid before resetting the scroll, so the view starts at the top of
			// the new layout.
			this.uiGrid.Reposition();
			this.uiScrollView.ResetPosition();
		}
		
		/// <summary>
		/// 自分のランキング順位にジャンプするアクション
		/// </summary>
		public void OnClickMyRankButton()
		{
			//今表示さているページよりランキング順位が低い場合
			if(myRankPage > nowPage)
			{
				nowPage = myRankPage;
				StartCoroutine(this.RankingDataLoadRoutine(nowPage));
			}
			else if(myRankPage < nowPage)
			{
				//今表示されているページよりランキング順位が高い場合
				nowPage = myRankPage;
				this.StartCoroutine(this.RankingDataLoadRoutine(nowPage));
			}
			else
			{
				//今表示されているページで自分の順位が存在するならスクロールでジャンプする
				uiScrollView.ResetPosition();
			}
		}
	}
