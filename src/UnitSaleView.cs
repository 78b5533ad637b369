/*
 * Lets the player pick up to 10 owned characters from a paged list of 50 per page and sell them
 * for zeni. Taps toggle a character in selectCharacterList, with saleZeni kept as the running
 * total from CalcZeniSale. After each change, UpdateUnit and UpdateCount redraw the icon flags,
 * the total and the n/10 counter. Selling goes through a confirm dialog when
 * CharacterListConfirmDialog flags any rare pick; CallAPI then sends the sale under an operation
 * lock, and the selection is cleared on success. OnSuccessSaleCharacter, registered on
 * GameController, rebuilds the page and shrinks the page count when characters go away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZaldeTia;

public class UnitSaleView : NavigationView
{
	/// <summary>
	/// Cap on selected characters. Once it is reached, taps on unselected icons change nothing, and
	/// UpdateCount shows the cap as the denominator.
	/// </summary>
	private const int SELECT_MAX = 10;
	
	//一ページに何体表示するか
	private const int PAGE_CHARACTER_MAX = 50;

	public MenuSceneGUIController guiController;

	[SerializeField]
	UILabel SaleZeniNumLabel = null;
	[SerializeField]
	UILabel SelectUnitNumLabel = null;
	[SerializeField]
	private Transform scrollView = null;
	//ステータス並び様ラベル
	[SerializeField]
	private UILabel statusSortLabel = null;
	//順序並び様ラベル
	[SerializeField]
	private UILabel orderSortLabel = null;
    [SerializeField]
    private UIButton saleButton = null;
	[SerializeField]
	private UIButton backPageButton = null;
	[SerializeField]
	private UIButton nextPageButton = null;
	[SerializeField]
	private UILabel pageCurrentLabel = null;
	[SerializeField]
	private UILabel pageMaxLabel = null;

	//選択したキャラクターリスト
	public List<Character> selectCharacterList = new List<Character>();
	//キャラクターリスト確認に渡す選択キャラクターリスト
	public List<Character> keepSelectCharacter = null;

	//キャラクターリスト
	private CharacterListController listController;

	//売却Zeni数
	private int saleZeni;

	//現在表示しているページ
	private int currentPage;
	//最大ページ
	private int maxPage;

	void Start()
	{
		this.Initialize();
	}

	void Initialize ()
	{
		this.currentPage = 1;
		this.listController = this.scrollView.GetComponent <CharacterListController> ();
		this.saleZeni = 0;
        // Assigns OnSuccessSaleCharacter to GameController.onUpdatedCharacters, replacing any
        // handler set there before.
        SingletonMonoBehaviour<GameController>.Instance.onUpdatedCharacters = OnSuccessSaleCharacter;
        this.listController.Initialize (SingletonMonoBehaviour<GameController>.Instance.user.characters,currentPage);
		this.listController.onTapIconSlot = this.OnTapIconSlot;
		this.listController.onLongPressIconSlot = this.OnLongPressIconSlot;
		this.listController.SetSortLabel (this.statusSortLabel,this.orderSortLabel);
        // UpdateUnit walks iconSlotList, so it needs the list built above.
        this.UpdateUnit();
        this.UpdateCount();
        this.SetMaxPage();
        this.UpdatePageWidget();
	}

	//キャラクター選択
	private void UpdateSelectionIconSlot (CharacterIconSlot iconSlot)
	{
		// Works as a toggle. A character already in the list, matched by userCharacterModel id, is
		// removed and its price subtracted; otherwise it is added with its price if fewer than
		// SELECT_MAX are picked. The loop breaks right after Remove, so changing the list inside
		// foreach does not throw.
		bool isSelect = true;
		//選択されたキャラクターの削除
		foreach (Character character in this.selectCharacterList) {
			if (character.userCharacterModel.id == iconSlot.character.userCharacterModel.id) {
				this.saleZeni -= CalcZeniSale (iconSlot.character);
				this.selectCharacterList.Remove (character);
				isSelect = false;
				break;
			}
		}
		//キャラクター選択ができるなら
		if (isSelect && this.selectCharacterList.Count < SELECT_MAX) {
			//売却Zeniの増加
			this.saleZeni += CalcZeniSale (iconSlot.character);
			//選択キャラクターに追加
			this.selectCharacterList.Add (iconSlot.character);
		}

		//キャラクターの見た目更新
		this.UpdateUnit ();
		//選択Zeniの見た目更新
		this.UpdateCount ();
	}

	public void OnTapIconSlot (CharacterIconSlot iconSlot)
	{
		// Viewの上に確認ダイアログが表示されているときはキャラクター選択できないようにする
		List<string> viewNames = new List<string> (new List<string>(this.navigationController.viewNames));
		// While a CharacterListConfirmDialog is on the navigation stack, taps are ignored and the
		// selection stays as it was.
		if (viewNames.Find (n => n.Contains ("CharacterListConfirmDialog")) != null) {
			return;
		}


		this.UpdateSelectionIconSlot (iconSlot);
	}

	public void OnLongPressIconSlot (CharacterIconSlot iconSlot)
	{
		if (iconSlot.character != null) {
			// Empty slots are ignored. IconInitialize is passed as the callback so the page is
			// rebuilt and the icons re-marked afterwards.
			this.guiController.OnCharacterLongPress (iconSlot, IconInitialize);
		}
	}

	public void OnClickBackButton ()
	{
        this.guiController.onTransitionView = this.guiController.BackPreviousView;
        this.guiController.ChangeView(null, null, false);
		// After going back, the quest-select root menu also runs VerifyCanGetCharacter.
		if (this.guiController.rootMenuState == RootMenuState.QuestSelect) {
			this.guiController.VerifyCanGetCharacter ();
		}
	}

	//先逆順ボタン
	public void OnClickSortButton ()
	{
		this.guiController.onTransitionView = this.guiController.ShowSortListDialog;
		this.guiController.ChangeView(n => {
			SortListDialog sortListDialog = n as SortListDialog;
			// Takes a snapshot of the selection when the sort dialog is set up;
			// SetSortKeepSelectIconSlot restores it when the dialog is torn down.
			keepSelectCharacter = new List<Character>();
			foreach (Character character in this.selectCharacterList) {
				keepSelectCharacter.Add(character);
			}
			sortListDialog.Initialize (this.listController);
		}, n => {
			SortListDialog sortListDialog = n as SortListDialog;
			this.SetSortKeepSelectIconSlot();
			UnityEngine.Object.Destroy(sortListDialog.gameObject);
		}, false);
	}

	//削除ボタン
	public void OnClickSelectClearButton ()
	{
		//選択しているキャラクター全解除
		this.ClearSelectIconSlot ();
	}

	// ヘルプボタン
	public void OnClickHelpButton ()
	{
		{
			System.Action<ViewController> onAfterShowView = vc => {
				UnityEngine.Object.Destroy (vc.gameObject);
			};
			// The callback given as onAfterShowView destroys the view controller's game object.
			this.guiController.ShowHelpView (HelpUrlList.Sell, null, onAfterShowView);
		}
	}

	//戻るボタン
	public void OnClickBackPageButton ()
	{
		// Changing page keeps the selection, which holds characters rather than slots, so picks on
		// other pages survive. UpdateUnit re-marks any of them that appear on the new page.
		this.listController.ClearList ();
		currentPage--;
		IconInitialize ();
		UpdatePageWidget ();

		//見た目更新
		this.UpdateUnit();
		this.UpdateCount();
	}

	//次へボタン
	public void OnClickNextPageButton ()
	{
		// Does nothing on the last page.
		if (currentPage >= maxPage)
			return;
		this.listController.ClearList ();
		currentPage++;
		IconInitialize ();
		UpdatePageWidget ();

		//見た目更新
		this.UpdateUnit();
		this.UpdateCount();
	}

	//アイコンの再表示
	void IconInitialize ()
	{
		this.listController.Initialize (SingletonMonoBehaviour<GameController>.Instance.user.characters,currentPage);
		// Re-marks party, locked and selected icons on the rebuilt slots.
		this.UpdateUnit ();
	}

	private void SetMaxPage ()
	{
		// Same ceiling division as OnSuccessSaleCharacter: 51 characters give 51 / 50 + 1 = 2
		// pages.
		if (SingletonMonoBehaviour<GameController>.Instance.user.characters.Length % PAGE_CHARACTER_MAX == 0) {
			maxPage = SingletonMonoBehaviour<GameController>.Instance.user.characters.Length / PAGE_CHARACTER_MAX;
		} else {
			maxPage = SingletonMonoBehaviour<GameController>.Instance.user.characters.Length / PAGE_CHARACTER_MAX+1;
		}
		this.pageMaxLabel.text = maxPage.ToString ();
	}

	private void UpdatePageWidget ()
	{
		this.pageCurrentLabel.text = currentPage.ToString ();
		backPageButton.isEnabled = currentPage > 1;
		nextPageButton.isEnabled = currentPage < maxPage;
	}

    //選択している全スロットの解除
    private void ClearSelectIconSlot ()
    {
        // Resets the total together with the list, so saleZeni stays the sum of the selected
        // prices.
        this.saleZeni = 0;
        this.selectCharacterList.Clear();
        this.UpdateUnit();
        this.UpdateCount();
    }

    //ソートした場合は再度売却対象設定
    private void SetSortKeepSelectIconSlot()
	{
		// Replaces the selection with the snapshot; saleZeni is not recomputed here.
		this.selectCharacterList.Clear ();
		foreach (Character character in this.keepSelectCharacter) {
			this.selectCharacterList.Add (character);
		}
		this.UpdateUnit ();
		this.UpdateCount ();
	}

    //売却ボタン
    public void OnClickUnitSaleButton()
    {
        // Nothing is sent for a zero total or an empty selection.
        if (this.saleZeni <= 0)
        {
            return;
        }
        if (this.selectCharacterList.Count <= 0)
        {
            return;
        }

        List<UserCharacterModel> selectCharacters = new List<UserCharacterModel>();
        foreach (Character character in this.selectCharacterList)
        {
            selectCharacters.Add(character.userCharacterModel);
        }
        // If any pick is rare, the sale goes through the confirmation dialog, whose onYes runs
        // ExecuteSale; with none, the sale runs at once.
        UserCharacterModel[] rareCharacters = CharacterListConfirmDialog.SelectRareCharacter(selectCharacters);

        if (rareCharacters.Length > 0)
        {
            this.guiController.onTransitionView = this.guiController.ShowCharacterListConfirmDialog;
            this.guiController.ChangeView(n => {
                CharacterListConfirmDialog dialog = n as CharacterListConfirmDialog;
                dialog.Initialize(rareCharacters, CharacterListConfirmDialog.DialogType.Sale);
                dialog.onYes = () => ExecuteSale();
            }, dialog => {
                UnityEngine.Object.Destroy(dialog.gameObject);
            }, false);
        }
        else
        {
            this.ExecuteSale();
        }
    }

    /// <summary>
    /// The callback receives the API result. A failed sale leaves the selection and total untouched
    /// before the icons and counter are redrawn.
    /// </summary>
    private void ExecuteSale()
    {
        // 選択キャラクターを売却する
        StartCoroutine(CallAPI(onFinish: succes => {
            // 売却が成功していたら選択をクリアする
            this.SetSlotZeniReturnFromConfirmDialog(succes);
            //見た目更新
            this.UpdateUnit();
            this.UpdateCount();
        }));
    }

    private IEnumerator CallAPI(System.Action<bool> onFinish)
    {
        var isSuccess = false;
        var isError = false;

        // The lock is requested before the request is sent and released after either callback
        // fires, on success and on error alike.
        SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);

        var updateCharacters = new List<UserCharacterModel>();
        foreach (var character in selectCharacterList)
        {
            updateCharacters.Add(character.userCharacterModel);
        }

        // On success, the sold ids are removed from the local user and the returned sale_zeni is
        // added. A user reload then starts, and its completion fires onUpdatedUser when that
        // handler is set.
        UserCharacterModel.SaleCharacter(updateCharacters.ToArray(), (ids, sale) =>
        {
            SingletonMonoBehaviour<GameController>.Instance.user.RemoveCharacters(ids);
            SingletonMonoBehaviour<GameController>.Instance.user.AddZeni(sale.sale_zeni);
            SingletonMonoBehaviour<GameController>.Instance.user.Reload(() =>
            {
                if (SingletonMonoBehaviour<GameController>.Instance.onUpdatedUser != null)
                {
                    SingletonMonoBehaviour<GameController>.Instance.onUpdatedUser();
                }
            });
            isSuccess = true;
        }, http =>
        {
            isError = true;
        });

        // Checks once per frame until either API callback sets its flag.
        while (!isSuccess && !isError)
        {
            yield return 0;
        }

        SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);

        if (onFinish != null)
        {
            onFinish(isSuccess);
        }
    }

    //キャラクターの見た目更新
    private void UpdateUnit()
    {
        //アイコン設定
        foreach (var icon in this.listController.iconSlotList)
        {
            // Flags are rebuilt from scratch on each call. Party and locked state come from the
            // model, and the sale mark is set only for characters in selectCharacterList.
            icon.isShowPartyIcon = icon.character.userCharacterModel.IsPartyMember;
            icon.isShowLockedIcon = icon.character.userCharacterModel.locked;
            icon.isShowSelectSaleIcon = false;
            foreach (Character character in selectCharacterList)
            {
                if (character.userCharacterModel.id == icon.character.userCharacterModel.id)
                {
                    // もし売却対象のキャラクターが売却ボタンを押している最中にお気に入りに入れられていた場合は売却対象から外す
                    if (icon.character.userCharacterModel.locked)
                    {
                        this.saleZeni -= CalcZeniSale(character);
                        // The break right after this exits the inner loop, so the changed list is
                        // not iterated further.
                        selectCharacterList.Remove(character);
                    }
                    else
                    {
                        icon.isShowSelectSaleIcon = true;
                    }
                    break;
                }
            }
            // Any of the three marks shades the icon. Party members and locked characters cannot
            // be tapped, so an icon stays tappable only when both are false.
            icon.isShaded = icon.isShowPartyIcon || icon.isShowSelectSaleIcon || icon.isShowLockedIcon;
            icon.isTapEnable = !icon.isShowPartyIcon;
            if (icon.isTapEnable && icon.isShowLockedIcon)
            {
                icon.isTapEnable = !icon.isShowLockedIcon;
            }
        }
    }

    //選択Zeniとボタンタップ制御
    private void UpdateCount ()
    {
        this.SaleZeniNumLabel.text = this.saleZeni.ToString();
        // The counter reads as selected/cap, for example 3/10. The sale button is enabled with at
        // least one pick.
        this.SelectUnitNumLabel.text = this.selectCharacterList.Count.ToString() + "/" + SELECT_MAX.ToString();
        this.saleButton.isEnabled = this.selectCharacterList.Count > 0;
    }

    //売却が成功したとき選択を消す
    private void SetSlotZeniReturnFromConfirmDialog(bool isSale)
    {
        // On failure, nothing is cleared.
        if (isSale)
        {
            //選択番号アイコンの表示をリセット
            foreach (CharacterIconSlot icon in this.listController.iconSlotList)
            {
                icon.isShowSelectNumIcon = false;
            }
            //選択リストの削除
            selectCharacterList.Clear();
            //zeni合計のリセット
            this.saleZeni = 0;
        }
    }

    //キャラクター売却成功
    public void OnSuccessSaleCharacter()
    {
        // Unity's overloaded equality makes a destroyed view compare equal to null, so a callback
        // arriving after this view is gone does nothing.
        if (this == null)
        {
            return;
        }
        int maxPageNew = 0;
        if (SingletonMonoBehaviour<GameController>.Instance.user.characters.Length % PAGE_CHARACTER_MAX == 0)
        {
            maxPageNew = SingletonMonoBehaviour<GameController>.Instance.user.characters.Length / PAGE_CHARACTER_MAX;
        }
        else
        {
            maxPageNew = SingletonMonoBehaviour<GameController>.Instance.user.characters.Length / PAGE_CHARACTER_MAX+1;
        }
        // The page count only shrinks here. Selling 10 of 101 characters drops it from 3 pages to
        // 2, and a view on page 3 moves to page 2.
        if (maxPage > maxPageNew)
        {
            maxPage = maxPageNew;
            pageMaxLabel.text = maxPage.ToString();
            if (currentPage > maxPage)
            {
                currentPage = maxPage;
                pageCurrentLabel.text = maxPage.ToString();
            }
        }
        this.listController.Initialize(SingletonMonoBehaviour<GameController>.Instance.user.characters,currentPage);
        //見た目更新
        this.UpdateUnit();
    }

    //売却で得られるzeni計算
    public static int CalcZeniSale(Character character)
    {
        MstCharacter mstCharacter = MstCharacter.FindByID(character.mstId);
        MstCharacterRare mstCharacterRare = character.mstCharacterRare;

        // A per-character sale_zeni overrides the rarity's base price, and either way
        // level_max_plus times the rarity coefficient is added. Base 100, level_max_plus 2 and
        // coefficient 50 give 200.
        if (mstCharacter.sale_zeni != null)
        {
            return mstCharacter.sale_zeni.Value + character.userCharacterModel.level_max_plus * mstCharacterRare.sale_zeni_level_coefficient;
        }
        else
        {
            return mstCharacterRare.sale_zeni + character.userCharacterModel.level_max_plus * mstCharacterRare.sale_zeni_level_coefficient;
        }
    }
}
