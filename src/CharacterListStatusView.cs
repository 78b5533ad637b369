/*
 * Shows the player's owned characters as a paged list of 50 per page, with a detail panel for one
 * selected character. Initialize wires tap and long-press handlers into the
 * CharacterListController, fills page 1, selects its first icon and draws the panel. A tap moves
 * the selection highlight and redraws the panel from the shared character field. Paging rebuilds
 * the list for the new page and reselects its first icon. The page count and the owned-character
 * count both come from the user's character array held by GameController.
 */
using UnityEngine;
using System;

public class CharacterListStatusView : NavigationView
{
	/// <summary>
	/// Characters per page, used here only to derive maxPage; the list itself is paged by
	/// CharacterListController from the page number it receives.
	/// </summary>
	private const int PAGE_CHARACTER_MAX = 50;
	[SerializeField]
	private UILabel levelLabel = null;
	[SerializeField]
    private UILabel levelMaxLabel = null;
    [SerializeField]
    private UILabel costLabel = null;
	[SerializeField]
	private UILabel hpLabel = null;
	[SerializeField]
	private UILabel hpPlusLabel = null;
	[SerializeField]
	private UILabel attackLabel = null;
	[SerializeField]
	private UILabel attackPlusLabel = null;
	[SerializeField]
	private UILabel castleAttackLabel = null;
	[SerializeField]
	private UILabel castleAttackPlusLabel = null;
	[SerializeField]
	private UILabel defenceLabel = null;
	[SerializeField]
	private UILabel defencePlusLabel = null;
	[SerializeField]
	private UILabel moveLabel = null;
	[SerializeField]
	private UILabel movePlusLabel = null;
	[SerializeField]
	private UILabel characterNameLabel = null;
	[SerializeField]
    private UILabel characterHaveLabel = null;
    [SerializeField]
    private UILabel characterMaxLabel = null;
    [SerializeField]
    private UILabel statusSortLabel = null;
    [SerializeField]
    private UILabel orderSortLabel = null;
    [SerializeField]
    private UI2DSprite characterFullImage = null;
    [SerializeField]
    private UISprite characterEvolutionSprite = null;
    [SerializeField]
	private UISprite characterNameBgSprite = null;
	[SerializeField]
	private Color32[] characterNameBgColor = null;
	[SerializeField]
	private Transform scrollView = null;
	[SerializeField]
	private UIButton backPageButton = null;
	[SerializeField]
	private UIButton nextPageButton = null;
	[SerializeField]
	private UILabel pageCurrentLabel = null;
	[SerializeField]
	private UILabel pageMaxLabel = null;

	//主に表示するキャラクターアイコンスロット
	private CharacterIconSlot selectIconSlot;

	//キャラクターリスト
	private CharacterListController listController;

    private MenuSceneGUIController guiController;

    /// <summary>
    /// Character of selectIconSlot, copied in UpdateSelectionIconSlot; UpdateTopViewVisual reads
    /// every panel value from it.
    /// </summary>
    private Character character;
	
	//現在表示しているページ
	private int currentPage;
	
	//最大ページ
	private int maxPage;

	protected override void Awake ()
	{
		base.Awake ();
		// Cached once here so Initialize and the paging handlers can rebuild the list; scrollView
		// must carry a CharacterListController.
		this.listController = scrollView.GetComponent<CharacterListController> ();
	}

	public void Initialize (MenuSceneGUIController guiController)
	{
        this.guiController = guiController;
        // Page numbers are 1-based: UpdatePageWidget disables the back button at page 1.
        this.currentPage = 1;
		this.listController.Initialize (SingletonMonoBehaviour<GameController>.Instance.user.characters, this.currentPage);
		this.listController.onTapIconSlot = this.OnTapIconSlot;
		this.listController.onLongPressIconSlot = this.OnLongPressIconSlot;
		this.listController.SetSortLabel (this.statusSortLabel, this.orderSortLabel);
		this.SetOwnedCharacterAmount ();
		this.SetMaxPage ();
		// Needs at least one slot on the first page. The selection must be set before
		// UpdateTopViewVisual, which draws nothing while selectIconSlot is null.
		this.UpdateSelectionIconSlot (this.listController.iconSlotList [0]);
        this.UpdateTopViewVisual();
		// Runs after SetMaxPage so the next button is enabled against the real page count.
		this.UpdatePageWidget ();
		this.Show ();
	}

	private void SetMaxPage ()
	{
		// Ceiling division of the character count by 50. With 120 characters, 120 % 50 = 20, so
		// 120 / 50 + 1 = 3 pages. Exactly 100 gives 2 pages, and an empty array gives 0.
		if (SingletonMonoBehaviour<GameController>.Instance.user.characters.Length % PAGE_CHARACTER_MAX == 0) {
			this.maxPage = SingletonMonoBehaviour<GameController>.Instance.user.characters.Length / PAGE_CHARACTER_MAX;
		} else {
			this.maxPage = SingletonMonoBehaviour<GameController>.Instance.user.characters.Length / PAGE_CHARACTER_MAX+1;
		}
		this.pageMaxLabel.text = this.maxPage.ToString ();
	}

	private void SetOwnedCharacterAmount ()
	{
        // Each label is optional; a null one is skipped.
        if (this.characterHaveLabel != null)
        {
            this.characterHaveLabel.text = SingletonMonoBehaviour<GameController>.Instance.user.characters.Length.ToString();
        }

        if (this.characterMaxLabel != null)
        {
            this.characterMaxLabel.text = SingletonMonoBehaviour<GameController>.Instance.user.character_max.ToString();
        }
    }

	private void UpdateTopViewVisual ()
	{
        if (this.selectIconSlot != null)
        {
            // The callback assigns the sprite and resizes the image when loading finishes, which
            // can be after the labels below are already set.
            this.StartCoroutine(this.character.LoadFullIcon(this, delegate (Sprite fullIcon) {
                this.characterFullImage.sprite2D = fullIcon;
                this.characterFullImage.MakePixelPerfect();
            }));
			if (this.levelLabel != null) {
				// Every numeric value passes through a GameParameter limit before display, and
				// each label is skipped when unassigned.
				this.levelLabel.text = GameParameter.LimitLevel(this.character.level).ToString ();
			}
			if (this.levelMaxLabel != null) {
				this.levelMaxLabel.text = GameParameter.LimitLevel(this.character.userCharacterModel.totalMaxLevel).ToString ();
			}
            if (this.costLabel != null)
            {
                this.costLabel.text = GameParameter.LimitCost(this.character.cost).ToString();
            }
			if (this.hpLabel != null) {
				this.hpLabel.text = GameParameter.LimitStatusParam(this.character.userCharacterModel.hp).ToString ();
			}
			if (this.hpPlusLabel != null) {
				// Reactivated first so a label hidden for a previous character comes back. It is
				// hidden again when the bonus is zero or negative, so only positive bonuses show
				// as "+n".
				this.hpPlusLabel.gameObject.SetActive (true);
				if (this.character.userCharacterModel.hp_plus > 0) {
					this.hpPlusLabel.text = "+" + GameParameter.LimitStatusParam(this.character.userCharacterModel.hp_plus).ToString ();
				} else {
					this.hpPlusLabel.gameObject.SetActive (false);
				}
			}
			if (this.attackLabel != null) {
				this.attackLabel.text = GameParameter.LimitStatusParam(this.character.userCharacterModel.attack).ToString ();
			}
			if (this.attackPlusLabel != null) {
				this.attackPlusLabel.gameObject.SetActive (true);
				if (this.character.userCharacterModel.attack_plus > 0) {
					this.attackPlusLabel.text = "+" + GameParameter.LimitStatusParam(this.character.userCharacterModel.attack_plus).ToString ();
				} else {
					this.attackPlusLabel.gameObject.SetActive (false);
				}
			}
			if (this.castleAttackLabel != null) {
				this.castleAttackLabel.text = GameParameter.LimitStatusParam(this.character.userCharacterModel.castle_attack).ToString ();
			}
			if (this.castleAttackPlusLabel != null) {
				this.castleAttackPlusLabel.gameObject.SetActive (true);
				if (this.character.userCharacterModel.castle_attack_plus > 0) {
					this.castleAttackPlusLabel.text = "+" + GameParameter.LimitStatusParam(this.character.userCharacterModel.castle_attack_plus).ToString ();
				} else {
					this.castleAttackPlusLabel.gameObject.SetActive (false);
				}
			}
			if (this.defenceLabel != null) {
				this.defenceLabel.text = GameParameter.LimitStatusParam(this.character.userCharacterModel.defense).ToString ();
			}
			if (this.defencePlusLabel != null) {
				this.defencePlusLabel.gameObject.SetActive (true);
				if (this.character.userCharacterModel.defense_plus > 0) {
					this.defencePlusLabel.text = "+" + GameParameter.LimitStatusParam(this.character.userCharacterModel.defense_plus).ToString ();
				} else {
					this.defencePlusLabel.gameObject.SetActive (false);
				}
			}
			if (this.moveLabel != null) {
				this.moveLabel.text = GameParameter.LimitStatusParam(this.character.userCharacterModel.move).ToString ();
			}
			if (this.movePlusLabel != null) {
				this.movePlusLabel.gameObject.SetActive (true);
				if (this.character.userCharacterModel.move_plus > 0) {
					this.movePlusLabel.text = "+" + GameParameter.LimitStatusParam(this.character.userCharacterModel.move_plus).ToString ();
				} else {
					this.movePlusLabel.gameObject.SetActive (false);
				}
			}
			if (this.characterNameLabel != null) {
				this.characterNameLabel.text = this.character.name;
			}
			// Rarity, type and prefecture widgets are optional components on this same game object
			// and are updated only when present.
			RarityGauge rarityGauge = this.gameObject.GetComponent <RarityGauge> ();
			if (rarityGauge != null) {
				rarityGauge.gaugeValue = this.character.mstCharacterRare.star;
			}
			TypeIcon typeIcon = this.gameObject.GetComponent <TypeIcon> ();
			if (typeIcon != null) {
				typeIcon.mstCharacterType = this.character.mstCharacterType;
			}
			PrefectureNameWidget prefectureNameWidget = this.gameObject.GetComponent <PrefectureNameWidget> ();
			if (prefectureNameWidget != null) {
				prefectureNameWidget.prefecture = this.character.prefecture;
				prefectureNameWidget.UpdateLabel ();
			}
			// The evolution marker shows only when the master data has an evolution entry and the
			// level has reached that master level_max. For example, with level_max 50, level 50
			// shows it and level 49 hides it.
			int evolableLevel = this.character.userCharacterModel.mstCharacter.level_max;
			bool canEvolve = this.character.userCharacterModel.mstCharacter.mstCharacterEvolution != null;
			this.characterEvolutionSprite.gameObject.SetActive (canEvolve && this.character.level >= evolableLevel);
			// Change color of the character name BG corresponding to prefecture
			MstPrefectureRegion region = MstPrefectureRegion.FindRegion (this.character.mstPrefecture);
			// Region ids start at 1, so region 1 picks characterNameBgColor[0].
			this.characterNameBgSprite.color = this.characterNameBgColor [region.id - 1];
		}
    }

	//選択しているキャラクターのアイコンを更新
	private void UpdateSelectionIconSlot (CharacterIconSlot iconSlot)
	{
		// Clears the old highlight before switching, so only one slot is highlighted at a time.
		if (this.selectIconSlot != null) {
			//現在選択しているアイコンスロットのハイライトを消す
			this.selectIconSlot.isSelected = false;
		}
		this.selectIconSlot = iconSlot;
		this.character = this.selectIconSlot.character;
		//選択しているアイコンスロットのハイライトを表示
		this.selectIconSlot.isSelected = true;
	}

	public void OnTapIconSlot (CharacterIconSlot iconSlot)
	{

		// Selection must change before the redraw, because the panel reads the new character.
		this.UpdateSelectionIconSlot (iconSlot);

		this.UpdateTopViewVisual ();
	}

	public void OnLongPressIconSlot (CharacterIconSlot iconSlot)
	{
		if (iconSlot.character != null) {
            // Empty slots are ignored. IconInitialize is handed over as the callback so the
            // current page can be rebuilt afterwards.
            guiController.OnCharacterLongPress(iconSlot, IconInitialize);
		}
	}
	public void OnBackButtonClick ()
	{
		SeManager.instance.PlaySound (SeManager.SeType.se_ui_no);

		// Plays the cancel sound, then Remove closes this view.
		this.Remove ();
	}
	
	//並び替えボタン
	public void OnClickSortButton ()
	{
        SeManager.instance.PlaySound (SeManager.SeType.se_ui_yes);

		// The transition target is set before ChangeView. The first callback hands the sort dialog
		// this list controller, and the second destroys the dialog's game object.
		this.guiController.onTransitionView = this.guiController.ShowSortListDialog;
		this.guiController.ChangeView(n => {
			SortListDialog sortListDialog = n as SortListDialog;
			sortListDialog.Initialize(this.listController);
		}, n => {
			SortListDialog sortListDialog = n as SortListDialog;
			UnityEngine.Object.Destroy(sortListDialog.gameObject);
		}, false);
	}

	//戻るボタン
	public void OnClickBackPageButton ()
	{
		// Clears the current icons, steps back one page and rebuilds. The first slot of the new
		// page becomes the selection, then the panel and page widget are redrawn.
		this.listController.ClearList ();
		currentPage--;
        IconInitialize();
        this.UpdateSelectionIconSlot (this.listController.iconSlotList [0]);
        this.UpdateTopViewVisual();
		UpdatePageWidget ();
	}

	//次へボタン
	public void OnClickNextPageButton ()
	{
		// Returns on the last page, so currentPage never passes maxPage here.
		if (currentPage >= maxPage)
			return;
		this.listController.ClearList ();
		currentPage++;
        IconInitialize();
        this.UpdateSelectionIconSlot (this.listController.iconSlotList [0]);
        this.UpdateTopViewVisual();
		UpdatePageWidget ();
	}

	//アイコンの再表示
	void IconInitialize ()
	{
		// Passes the full character array plus currentPage; the controller picks the page from the
		// number rather than receiving a slice.
		this.listController.Initialize (SingletonMonoBehaviour<GameController>.Instance.user.characters,currentPage);
	}

	private void UpdatePageWidget ()
	{
		this.pageCurrentLabel.text = currentPage.ToString ();
        // Back is enabled above page 1 and next below maxPage. With maxPage 3, page 3 enables only
        // back.
        this.backPageButton.isEnabled = currentPage > 1;
		this.nextPageButton.isEnabled = currentPage < maxPage;
	}
}
