/*
 * Shows the character picture book as pages of 50 icon slots over all master characters, marking
 * each as owned, seen or unknown from the user's book records. Initialize creates slots in the
 * unknown look, sets the page bounds and starts CallCharacterBookAPI. That request fills
 * userCharacterBooksDictionary, keyed by master character id, and then IconInitialize dresses the
 * current page. The page buttons rebuild the slots and rerun IconInitialize from the dictionary
 * without a new request. Tapping an enabled slot opens the character detail view, and OnDestroy
 * suspends the request and stops its coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PictureBookMainView : NavigationView
{
	//1ページの最大数
	private const int ICON_NUMBER_PER_PAGE = 50;

	//キャラクター取得数
	[SerializeField] private UILabel characterHaveLabel;
	
    //表示切り替えボタン
	[SerializeField] private UILabel viewModeButtonLabel;

	//全数
	[SerializeField] private UILabel characterMaxLabel;

    //ページ数
	[SerializeField] private UILabel pageCurrentLabel;
	[SerializeField] private UILabel pageMaxLabel;

	//キャラクターリストコントローラー
	[SerializeField] private CharacterListController listController;

	//ページボタン
	[SerializeField] private UIButton   nextPageButton;
	[SerializeField] private UIButton   backPageButton;

	//図鑑データ
	private int viewMode;
	/// <summary>
	/// haveCounter counts book records whose status_id is 2; totalCounter is the number of master
	/// characters.
	/// </summary>
	private int haveCounter;
	private int totalCounter;

    //ゲームコントローラー
	private MenuSceneGUIController guiController;

    //現在のページ数
    private int currentPage;
    /// <summary>
    /// Zero-based index of the last page; currentPage runs from 0 to this value.
    /// </summary>
    private int maxPage;

	//取得済みのキャラクター
	private Dictionary<int, UserCharacterBooksModel> userCharacterBooksDictionary = new Dictionary<int, UserCharacterBooksModel>();

	//リクエスト
	UserCharacterBooksModelHandler userCharacterBooksHandler;

	//図鑑取得コルーチン
	IEnumerator userCharacterBooksCoroutine;

    public void Initialize(MenuSceneGUIController guiController)
    {
        this.guiController = guiController;

		//表示数分のキャラクターリスト
		Character[] initCharacterArray = new Character[ICON_NUMBER_PER_PAGE];
        
        //最大数を取得
        maxPage = (Mst.Instance.mstCharacter.Length - 1) / ICON_NUMBER_PER_PAGE;
        currentPage = 0;
        
		//アイコン初期化
		listController.Initialize(initCharacterArray);

		//アイコンの表示設定
		List<CharacterIconSlot> notUpdateIconList = listController.iconSlotList;

		foreach(CharacterIconSlot iconSlot in notUpdateIconList)
		{
			iconSlot.gameObject.SetActive(true);
			// Every slot shows the unknown look until the book request finishes and IconInitialize
			// runs.
			UpdateIconDispsetting(iconSlot, true);
		}

		//辞書をクリア
		userCharacterBooksDictionary.Clear();
		//取得したキャラクター情報から表示更新
		userCharacterBooksCoroutine = CallCharacterBookAPI();
		StartCoroutine(userCharacterBooksCoroutine);

        //タップコールバックの初期化
		listController.onTapIconSlot = OnTapIconSlot;

        // Uses only the page numbers, so it can run before the request returns.
        UpdatePageWidget();
	}

	/// <summary>
	/// キャラクターアイコンを生成
	/// </summary>
	private void IconInitialize()
	{
		//更新アイコンリストを取得
		CharacterIconSlot[] updateIconList = listController.iconSlotList.ToArray();
		
		//マスタデータ取得
		MstCharacter[] mstCharacters = MstCharacter.GetAll();
		totalCounter = mstCharacters.Length;

		for (int i = 0; i < updateIconList.Length; i++)
		{
			//アイコンを取得
			CharacterIconSlot iconSlot = updateIconList[i];
			
			if (iconSlot == null)
				{ continue; }
			
			//1枚1枚分のデータを取得する
			int index = i + ICON_NUMBER_PER_PAGE * currentPage;
			if (index >= mstCharacters.Length)
			{
				iconSlot.gameObject.SetActive(false);
				continue;
			}
			// Clears the character before the slot is reused, so an unknown slot keeps no
			// character from before.
			iconSlot.character = null;
			iconSlot.gameObject.SetActive(true);

			MstCharacter mstCharacterModel = mstCharacters[index];
			if (mstCharacterModel == null)
				{ continue; }

			//取得済みならば取得したキャラ情報を表示してコリジョンをオン
			if( userCharacterBooksDictionary.ContainsKey(mstCharacterModel.id) )
			{
				UpdateIconDispsetting(iconSlot, false);
				iconSlot.character = new Character(mstCharacterModel);

                //取得情報から表示を切り替え
                UserCharacterBooksModel userBooksModel = userCharacterBooksDictionary[mstCharacterModel.id];
                // Status 2 shows a bright icon; status 1 shows it shaded with its BoxCollider off.
                // Any other status keeps the owned-look settings with no change to shading.
                if (userBooksModel.status_id == 2)
				{
                    //所持切れのアイコンは明るく表示
                    iconSlot.isShaded = false;
                }
                else if (userBooksModel.status_id == 1)
				{
                    //見つけただけのアイコンは薄暗く表示
                    iconSlot.isShaded = true;
                    //見つけただけのアイコンは押せないように設定
                    iconSlot.gameObject.GetComponent<BoxCollider>().enabled = false;
				}
			}
			//非取得ならばアンノウンを表示
			else
			{
				UpdateIconDispsetting(iconSlot, true);
			}		
		}

		//ページ下のキャラクター情報の更新
		SetOwnedCharacterLabel();
	}

	/// <summary>
	/// アイコンの表示設定を更新する
	/// </summary>
	private void UpdateIconDispsetting(CharacterIconSlot icon, bool nonRecord)
	{
		// With nonRecord true, the slot shows the not-obtained frame and unknown icon, hides the
		// corner icons and blocks taps; false reverses each flag. OnTapIconSlot checks
		// isTapEnable.
		icon.isShowNonGetFrame		=	nonRecord;
		icon.isUnknownIconAppear	=	nonRecord;
		icon.isLeftTopIconsAppear	=	!nonRecord;
		icon.isLeftBottomIconAppear	=	!nonRecord;
		icon.isRightTopIconAppear	=	!nonRecord;
		icon.isRightBottomIconAppear=	!nonRecord;
		icon.isTapEnable			=	!nonRecord;
	}

	
	/// <summary>
	/// API通信して表示更新
	/// </summary>
	private IEnumerator CallCharacterBookAPI()
	{
		//受け取り完了フラグ
		bool isFinished	= false;

		//キャラクター図鑑情報受け取り用
		UserCharacterBooksModel[] characterBooks = null;

		//図鑑データ取得のための登録
		userCharacterBooksHandler = new UserCharacterBooksModelHandler(
		(UserCharacterBooksModel[] models) => { isFinished = true; characterBooks = models; }, 									//成功時の処理
		(ZaldeTia.HTTP error) => { isFinished = true; });  																	//失敗時の処理
		// Starts the request; both callbacks set isFinished, so the loop below ends on success or
		// failure.
		userCharacterBooksHandler.GetCharacterBooks();							

		while (!isFinished)
		{
			yield return 0;
		}

		//取得した図鑑情報から辞書を更新
		if(characterBooks != null && characterBooks.Length > 0)
		{
			userCharacterBooksDictionary = new Dictionary<int, UserCharacterBooksModel>();
			foreach(var model in characterBooks)
			{
				// Dictionary.Add throws ArgumentException if two records share a mst_character_id.
				userCharacterBooksDictionary.Add(model.mst_character_id, model);

				//獲得済みキャラクターをカウント
				if(model.status_id == 2)
				{
					haveCounter++;
				}
			}

			//アイコン更新
			IconInitialize();
		}
		else
		{
			// 通信エラーが発生しました
			ConfirmDialog dialog = ConfirmDialog.Generate(navigationController, Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageCommunication), ConfirmDialog.ButtonStyle.Ok, false);
		}
	}

	/// <summary>
	/// ページ下にある所持キャラクター数の表示更新
	/// </summary>
	private void SetOwnedCharacterLabel()
	{
		if (characterHaveLabel != null)
		{
			characterHaveLabel.text = haveCounter.ToString();
		}
		
		if (characterMaxLabel != null)
		{
			characterMaxLabel.text = totalCounter.ToString();
		}
	}

    /// <summary>
    /// ページ数表示の更新
    /// </summary>
    private void UpdatePageWidget()
    {
	    // Labels are 1-based, so page index 0 shows as 1.
	    pageCurrentLabel.text = (currentPage + 1).ToString();
	    pageMaxLabel.text     = (maxPage + 1).ToString();
	    
        // Next is enabled below the last page and back above the first, matching the guards in the
        // page button handlers.
        nextPageButton.isEnabled = currentPage < maxPage;
	    backPageButton.isEnabled = currentPage > 0;
    }

	/// <summary>
	/// キャラクターアイコンをタップした時のメソッド
	/// </summary>
	public void OnTapIconSlot(CharacterIconSlot iconSlot)
	{
		//All・持ってたことがあるがタップ可能
		if (iconSlot.isTapEnable)
		{
			//遷移開始時
			System.Action<ViewController> firstTransition = (ViewController vc) =>
			{
				//キャラクター詳細ページの初期化
				CharacterDetailView controller = vc as CharacterDetailView;
				// Passes the slot's character, which IconInitialize built from master data, to the
				// detail view in picture-book mode.
				controller.Initialize(iconSlot.character.userCharacterModel, CharacterDetailView.ShowMode.PictureBook);
			    controller.onBackView = () =>
			    {
			    	// Returning from the detail view removes it.
			    	vc.Remove();
			    };
			};

			//遷移終了時
			System.Action<ViewController> lastTransition = (ViewController vc) => { Destroy(vc.gameObject); };;

			//遷移メソッドを渡す
			guiController.onTransitionView = guiController.ShowCharacterDetailView;

			//画面遷移開始し、成功したらコールバック
			guiController.ChangeView(firstTransition, lastTransition);
		}
	}

	/// <summary>
	/// 戻るボタン（ハードウェア）
	/// </summary>
	public void OnClickBackButton()
	{
		//遷移メソッドを渡す
		guiController.onTransitionView = guiController.BackPreviousView;

		//画面遷移開始し、成功したらコールバック
		guiController.ChangeView();

	}

    /// <summary>
    /// 表示切り替えボタン
    /// </summary>
	public void OnClickViewModeButton()
	{
		// Cycles 0, 1, 2, 3 and back to 0; this method only changes the button label text.
		viewMode++;
		if(viewMode >= 4)
		{
			viewMode = 0;
		}

		//表示文字を更新
		switch(viewMode)
		{
			case 0:
			viewModeButtonLabel.text = "すべて表示";
			break;

			case 1:
			viewModeButtonLabel.text = "所持したことがある";
			break;

			case 2:
			viewModeButtonLabel.text = "見たことがある";
			break;

			case 3:
			viewModeButtonLabel.text = "見たこともない";
			break;
			
			default:
			break;
		}
	}

	/// <summary>
	/// 次ページ按钮
	/// </summary>
    public void OnClickNextPageButton()
    {   
        //最大ページを超えてたら処理しない
	    if (currentPage >= maxPage)                 { return; }
        
	    //BG
	    listController.ClearList();
	    //表示数分のキャラクターリスト
	    Character[] initCharacterArray = new Character[ICON_NUMBER_PER_PAGE];
	    //アイコン初期化
	    listController.Initialize(initCharacterArray);
        
	    //ページ数を増やす
		currentPage++;
		// Runs after currentPage changes so the new page's master range is used.
		IconInitialize();//リセットされた後にアイコン設定へ
        UpdatePageWidget();
    }

	/// <summary>
	/// 前ページ按钮
	/// </summary>
    public void OnClickBackPageButton()
    {
        //あるページより小さければ処理しない
	    if (currentPage <= 0)                 { return; }
        
        //BG
        listController.ClearList();
        //表示数分のキャラクターリスト
        Character[] initCharacterArray = new Character[ICON_NUMBER_PER_PAGE];
        //アイコン初期化
        listController.Initialize(initCharacterArray);    
        
        //ページ数を減らす
        currentPage--;
	    IconInitialize();//リセットされた後にアイコン設定へ
        UpdatePageWidget();
    }

	/// <summary>
	/// ヘルプ按钮
	/// </summary>
	public void OnClickHelpButton()
	{
		//遷移終了時
		System.Action<ViewController> lastTransition = (ViewController vc) =>
		{
			//ヘルプから戻ってきたら更新するため
			if (userCharacterBooksDictionary == null || userCharacterBooksDictionary.Count <= 0)
			{		
				// Fetches again only when no book data is held, for example after a failed first
				// request, so returning from help can recover the page.
				userCharacterBooksCoroutine = CallCharacterBookAPI();
				StartCoroutine(userCharacterBooksCoroutine);
			}			

			Destroy(vc.gameObject);
		};

		//ヘルプゥを表示
		guiController.ShowHelpView(HelpUrlList.GrowthRanking, null, lastTransition);
	}

	/// <summary>
	/// 画面と共に通信をやめる
	/// </summary>
	void OnDestroy()
	{
		// Suspends the pending request and stops its coroutine, so neither outlives the view.
		if( userCharacterBooksHandler != null)		
		{
			userCharacterBooksHandler.Suspend();		
		}

		if( userCharacterBooksCoroutine != null)
		{
			StopCoroutine(userCharacterBooksCoroutine);
		}
	}
}
