/*
 * Builds the composition screen, where the user picks a base character and up to ten material
 * characters from a paged list, previews the resulting level and exp, sees the cost and starts the
 * composition. All selection state is held in selectedBaseCharacter and selectedMaterialList.
 * Every tap handler edits those two fields and then calls UpdateMainUI, which redraws money,
 * price, start button, base panel, material slots, deck icons and page buttons. Starting may first
 * show a rare-material confirmation. CallStrengthenAPI then posts the request, reloads the user
 * and the character list under an operation lock, and opens CompositionAnimationView. That view's
 * callback, OnCompositionViewUpdate, clears the selection and reselects the strengthened character
 * unless it is at max level.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Extensions;

public class UnitCompositionView : NavigationView
{
    //---Root----------------------------------------------
    public MenuSceneGUIController guiController;

    //---View----------------------------------------------
    [SerializeField]
    private UIWidget beforeView;
    [SerializeField]
    private UIWidget afterView;
    [SerializeField]
    private UILabel nowLevelLabel;
    [SerializeField]
    private UILabel afterLevelLabel;
    [SerializeField]
    private ExpBarController nowExpBar;
    [SerializeField]
    private ExpBarController afterExpBar;
    [SerializeField]
    private UILabel noMaterialLabel;
    [SerializeField]
    private UILabel priceLabel;
    [SerializeField]
    private UILabel possessionMoneyLabel;
    [SerializeField]
    private UILabel errorLabel;
    [SerializeField]
    private UIButton compositStartButton;
    [SerializeField]
    private IconSlot baseIcon;
    [SerializeField]
    private CharacterListController deckCharacterListController;
    [SerializeField]
    private IconSlot[] materialIconList;
    [SerializeField]
    private UILabel statusSortButton;
    [SerializeField]
    private UILabel orderSortButton;
    [SerializeField]
    private CampaignBalloonController campaignBalloon;
    [SerializeField]
    private Animator selectListAnimator;
    [SerializeField]
    private UIButton backPageButton;
    [SerializeField]
    private UIButton nextPageButton;
    [SerializeField]
    private UILabel pageCurrentLabel;
    [SerializeField]
    private UILabel pageMaxLabel;
    
    //---Constant------------------------------------------
    private const int MATERIAL_UNIT_MAX = 10;
    /// <summary>
    /// Characters per list page; SetMaxPage divides the owned count by it.
    /// </summary>
    private const int PAGE_CHARACTER_MAX = 50;
    /// <summary>
    /// Applied in Start to the base icon and to every material slot icon.
    /// </summary>
    private Vector3 ADJUST_SCALE = new Vector3(1.1f, 1.1f, 1.0f);
    /// <summary>
    /// Animator bool that is true while a base or any material is selected, and false otherwise or
    /// on suspend.
    /// </summary>
    private const string SELECT_TRIGGER = "IsSelected";

    //---Field---------------------------------------------
    UserCharacterModel selectedBaseCharacter = null;
    List<UserCharacterModel> selectedMaterialList = new List<UserCharacterModel>();
    /// <summary>
    /// Page state starts at 1 in Start and is reset to 1 after each composition.
    /// </summary>
    int currentPage;
    int maxPage;

    private void Start()
    {
        currentPage = 1;
        deckCharacterListController.Initialize(GameController.Instance.user.characters, currentPage);
        deckCharacterListController.onTapIconSlot = this.OnIconTapDeckCharacter;
        deckCharacterListController.onLongPressIconSlot = this.OnLongPressCharacter;
        deckCharacterListController.SetSortLabel(statusSortButton, orderSortButton);

        baseIcon.onTap = this.OnIconTapBaseCharacter;
        baseIcon.onLongPress = this.OnLongPressCharacter;
        baseIcon.transform.localScale = ADJUST_SCALE;

        foreach (IconSlot icon in this.materialIconList)
        {
            icon.onTap = this.OnIconTapMaterialCharacter;
            icon.onLongPress = this.OnLongPressCharacter;
            icon.transform.localScale = ADJUST_SCALE;
        }

        // Must run before UpdateMainUI, because UpdatePageWidget compares currentPage against
        // maxPage.
        SetMaxPage();

        UpdateMainUI();

        // Resuming only redraws the base panel; material slots, price and deck marks keep their
        // last state.
        this.DidResumedDelegate = (NavigationView _) => {
            UpdateBaseUnit();
        };

        // Suspending switches back to the before panel and closes the list, but the selection
        // fields keep their values.
        this.DidSuspendedDelegate = (NavigationView _) => {
            this.beforeView.gameObject.SetActive(true);
            this.afterView.gameObject.SetActive(false);
            this.selectListAnimator.SetBool(SELECT_TRIGGER, false);
        };
    }

    private void SetMaxPage()
    {
        // Ceiling division. For example, 120 characters give 120/50 = 2 with remainder 20, so 3
        // pages; 100 characters give exactly 2. Zero characters give 0 pages, which disables the
        // next button.
        if (GameController.Instance.user.characters.Length % PAGE_CHARACTER_MAX == 0) {
            this.maxPage = GameController.Instance.user.characters.Length / PAGE_CHARACTER_MAX;
        } else {
            this.maxPage = GameController.Instance.user.characters.Length / PAGE_CHARACTER_MAX + 1;
        }
        pageMaxLabel.text = maxPage.ToString();
    }

    private void UpdateMainUI()
    {
        int myMoney = GameController.Instance.user.zeni;
        possessionMoneyLabel.text = myMoney.ToString();
        priceLabel.text = CompositePrice().ToString();
        // CanCompositionUnit also shows or hides the money-shortage error label as a side effect.
        compositStartButton.isEnabled = CanCompositionUnit();

        //キャンペーン中バルーン
        CampaignUtil.UpdateBalloonVisualForCommon(campaignBalloon, CampaignUtil.CampaignKind.CompositionGreatSuccess, true);

        UpdateBaseUnit();
        UpdateMaterialUnit();
        UpdateDeckUnit();
        UpdatePageWidget();
    }

    private void UpdateBaseUnit()
    {
        // Three states: nothing selected shows the before panel with the list closed; materials
        // without a base keep the before panel with the list open; a selected base shows the after
        // panel with its icon.
        if ((this.selectedBaseCharacter != null) || (this.selectedMaterialList.Count > 0))
        {
            this.selectListAnimator.SetBool(SELECT_TRIGGER, true);
            if (this.selectedBaseCharacter != null)
            {
                this.beforeView.gameObject.SetActive(false);
                this.afterView.gameObject.SetActive(true);
                this.baseIcon.character = new Character(this.selectedBaseCharacter);
            }
            else
            {
                this.beforeView.gameObject.SetActive(true);
                this.afterView.gameObject.SetActive(false);
                this.baseIcon.character = null;
            }
        }
        else
        {
            this.beforeView.gameObject.SetActive(true);
            this.afterView.gameObject.SetActive(false);
            this.selectListAnimator.SetBool(SELECT_TRIGGER, false);
        }
    }

    private void UpdateMaterialUnit()
    {
        // With nothing selected, it returns before touching the material slots or the exp bars.
        if ((this.selectedBaseCharacter == null) && (this.selectedMaterialList.Count() < 1))
        {
            return;
        }

        int materialIndex = 0;
        foreach (IconSlot iconSlot in this.materialIconList)
        {
            if (this.selectedMaterialList.Count > materialIndex)
            {
                iconSlot.gameObject.SetActive(true);
                // A slot that already holds the same character id keeps its existing Character
                // object; only empty or changed slots get a new one.
                if ((iconSlot.character == null) ||
                    (iconSlot.character.userCharacterModel.id != this.selectedMaterialList[materialIndex].id))
                {
                    iconSlot.character = new Character(this.selectedMaterialList[materialIndex]);
                }
            }
            else
            {
                iconSlot.gameObject.SetActive(false);
            }
            materialIndex++;
        }
        // The "no material" label shows only when a base is selected without materials, since the
        // early return above skips it otherwise.
        this.noMaterialLabel.gameObject.SetActive(this.selectedMaterialList.Count == 0);

        if (this.selectedBaseCharacter == null)
        {
            return;
        }

        // totalMaxLevel here holds whatever LevelUpNeedExp returns for the base (or, below, the
        // previewed level's span) and is passed as the after-bar's maximum; it is unrelated to
        // selectedBaseCharacter.totalMaxLevel used in AfterCompositionParameter.
        int totalMaxLevel = MstCharacterLevelUp.LevelUpNeedExp(this.selectedBaseCharacter);
        // The preview starts from the current level and cumulative exp, and
        // AfterCompositionParameter advances them in place.
        int afterLevel = this.selectedBaseCharacter.level;
        int afterExp = this.selectedBaseCharacter.exp;

        if (this.selectedBaseCharacter.mstCharacter.mstLevelUpGroupID.HasValue)
        {
            if (this.selectedMaterialList.Count() > 0)
            {
                AfterCompositionParameter(ref afterLevel, ref afterExp);
            }
            // Turns the cumulative exp into exp within the previewed level by subtracting the
            // threshold of afterLevel. Example: previewed level 5, threshold 400, previewed exp
            // 450 gives 50 for the after bar. Without a level-up
            // group, afterExp stays the raw exp.
            afterExp -= MstCharacterLevelUp.LevelNeedExp(
                this.selectedBaseCharacter.mstCharacter.mstLevelUpGroupID.Value,
                afterLevel);
            // A raised level also takes that level's span as the after bar's maximum.
            if (afterLevel > this.selectedBaseCharacter.level)
            {
                // Example: thresholds 600 for level 6 and 400 for level 5 give a previewed level-5
                // bar maximum of 200.
                totalMaxLevel = MstCharacterLevelUp.LevelNeedExp(this.selectedBaseCharacter.mstCharacter.mstLevelUpGroupID.Value, afterLevel + 1)
                    - MstCharacterLevelUp.LevelNeedExp(this.selectedBaseCharacter.mstCharacter.mstLevelUpGroupID.Value, afterLevel);
            }
        }

        this.nowLevelLabel.text = (this.selectedBaseCharacter.level).ToString();
        this.afterLevelLabel.text = (afterLevel).ToString();
        // The left bar comes from the current character, the right one from the previewed exp and
        // span.
        this.nowExpBar.Initialize(this.selectedBaseCharacter);
        this.afterExpBar.Initialize(afterExp, totalMaxLevel);
    }

    private void UpdateDeckUnit()
    {
        List<CharacterIconSlot> iconSlots = deckCharacterListController.iconSlotList;
        foreach (CharacterIconSlot iconSlot in iconSlots)
        {
            // Compares model references, so it depends on the list and the selection sharing the
            // same instances.
            bool isBaseIcon = this.selectedBaseCharacter == iconSlot.character.userCharacterModel;
            iconSlot.isShowSelectCompositionBaseIcon = isBaseIcon;
            if (isBaseIcon)
            {
                iconSlot.isTapEnable = true;
                iconSlot.isShowPartyIcon = false;
                continue;
            }

            bool isMaterialIcon = this.selectedMaterialList.Contains(iconSlot.character.userCharacterModel);
            // ロックしているものが素材に選択されていた場合はタップと同様に素材から解除する
            if (iconSlot.character.userCharacterModel.locked)
            {
                // Removing the material re-enters UpdateMainUI, which redraws the deck again from
                // inside this loop.
                if (isMaterialIcon) OnIconTapMaterialCharacter(iconSlot);
            }
            else
            {
                iconSlot.isShowSelectMaterialIcon = isMaterialIcon;
                if (isMaterialIcon)
                {
                    iconSlot.isTapEnable = true;
                    iconSlot.isShowPartyIcon = false;
                    continue;
                }
            }
            // Icons that are neither base nor selected material show their party badge and become
            // selectable only if HasSynthesizableUnit allows.
            iconSlot.isShowPartyIcon = iconSlot.character.userCharacterModel.IsPartyMember;

            CharacterIconSlot.ChangeSelectable(iconSlot, HasSynthesizableUnit(iconSlot.character.userCharacterModel));
        }
    }

    private bool CanCompositionUnit()
    {
        // The price check comes first, so a shortage disables the button and shows the error even
        // with a full selection. Otherwise the error is hidden and the button needs a base plus at
        // least one material.
        if (CompositePrice() > GameController.Instance.user.zeni)
        {
            this.errorLabel.text =
                Localization.Format(LocalizationKey.HaveMoneyShortage);
            this.errorLabel.gameObject.SetActive(true);
            return false;
        }

        this.errorLabel.gameObject.SetActive(false);

        if ((this.selectedBaseCharacter == null) || (this.selectedMaterialList.Count() == 0))
        {
            return false;
        }

        return true;
    }

    private long CompositePrice()
    {
        int zeniConstant = Mst.Instance.mstConstants[0].strengthing_zeni_constant;
        long result = 0;

        if (this.selectedBaseCharacter != null)
        {
            // Cost is level × constant × material count, e.g. level 10, constant 100 and 3
            // materials cost 3000. It is 0 with no base or no materials.
            result = this.selectedBaseCharacter.level * zeniConstant * this.selectedMaterialList.Count;
        }
        return result;
    }

    /// <summary>
    /// Simulates level-ups from the pooled material exp; exp is cumulative. Example: level 5, exp
    /// 450, pool 500, thresholds 600 for level 6 and 900 for level 7. The first step reaches 600,
    /// leaving 350; the second reaches 900, leaving 50; the third adds 50 if level 8 needs more
    /// than 950. The loop stops at totalMaxLevel, without a level-up group, or without data for the
    /// next level, and any leftover pool is dropped.
    /// </summary>
    private void AfterCompositionParameter(ref int level, ref int exp)
    {
        int CalcExp = MaterialsExp();
        while (CalcExp > 0)
        {
            int currentLevel = level;
            // レベル上限に達しているかどうか。
            if (this.selectedBaseCharacter.totalMaxLevel <= level)
            {
                break;
            }

            if (!this.selectedBaseCharacter.mstCharacter.mstLevelUpGroupID.HasValue)
            {
                break;
            }

            // レベルアップデータがあるか
            if (!MstCharacterLevelUp.IsLevelUpData(
                this.selectedBaseCharacter.mstCharacter.mstLevelUpGroupID.Value,
                currentLevel + 1))
            {
                break;
            }

            int needExp = MstCharacterLevelUp.LevelNeedExp(
                this.selectedBaseCharacter.mstCharacter.mstLevelUpGroupID.Value, currentLevel + 1);
            if (CalcExp + exp >= needExp)
            {
                level++;
                // Only the exp needed to reach the threshold is taken from the pool, and exp lands
                // exactly on the threshold.
                CalcExp -= needExp - exp;
                exp = needExp;
            }
            else
            {
                exp += CalcExp;
                CalcExp = 0;
            }
        }
    }

    /// <summary>
    /// Per material, base exp is the character's own strengthening exp, or the rarity's if unset.
    /// It adds level_max_plus times the rarity coefficient and multiplies by 1 plus the
    /// same-prefecture percent. Example: 100 + 2×10 = 120, and a 50% bonus gives 180. Each material
    /// is truncated to int before summing. It reads selectedBaseCharacter, so it needs a base
    /// selected.
    /// </summary>
    private int MaterialsExp()
    {
        int exp = 0;
        foreach (UserCharacterModel materialCharacter in this.selectedMaterialList)
        {
            float mstCharacterStrengthening_exp = 0;
            if (materialCharacter.mstCharacter.strengthening_exp.HasValue)
            {
                mstCharacterStrengthening_exp = (float)materialCharacter.mstCharacter.strengthening_exp.Value;
            }
            else
            {
                mstCharacterStrengthening_exp =
                    (float)materialCharacter.mstCharacter.mstCharacterRare.strengthening_exp;
            }

            float last_exp = materialCharacter.level_max_plus;

            float strengthening_exp_level_coefficient =
                materialCharacter.mstCharacter.mstCharacterRare.strengthening_exp_level_coefficient;

            float addition_rate = 1.0f;
            if (this.selectedBaseCharacter.mstCharacter.mst_prefecture_id ==
                materialCharacter.mstCharacter.mst_prefecture_id)
            {
                addition_rate += Mst.Instance.mstConstants[0].strengthing_same_prefecture_exp_rate / 100f;
            }

            exp += (int)((mstCharacterStrengthening_exp + last_exp * strengthening_exp_level_coefficient)
                                * addition_rate);
        }

        return exp;
    }

    /// <summary>
    /// Checks run in order and the first matching rule rejects. With no base selected, only the
    /// Normal-category rule applies and the rest are skipped.
    /// </summary>
    private bool HasSynthesizableUnit(UserCharacterModel userCharacterModel)
    {
        bool result_IsSynthesizableUnit = true;

        // ベースユニット未選択時
        if (this.selectedBaseCharacter == null)
        {
            if (!userCharacterModel.mstCharacter.CompareCategory(CharacterCategory.Normal))
            {
                result_IsSynthesizableUnit = false;
            }
        }
        // 選択ベースユニットは合成対象外
        else if (userCharacterModel == this.selectedBaseCharacter)
        {
            result_IsSynthesizableUnit = false;
        }
        // パーテイメンバーは合成できない
        else if (userCharacterModel.IsPartyMember)
        {
            result_IsSynthesizableUnit = false;
        }
        // お気に入りは合成できない
        else if (userCharacterModel.locked)
        {
            result_IsSynthesizableUnit = false;
        }
        // 売却・進化できるキャラは合成できない
        else if (userCharacterModel.mstCharacter.CompareCategory(CharacterCategory.Sell)
            || userCharacterModel.mstCharacter.CompareCategory(CharacterCategory.Evolution))
        {
            result_IsSynthesizableUnit = false;
        }
        // 合成ベースのレベルがMAXの時、合成できるのはステータスUPのみ
        else if (this.selectedBaseCharacter.IsMaxLevel &&
                    !userCharacterModel.mstCharacter.CompareCategory(CharacterCategory.StatusUp))
        {
            result_IsSynthesizableUnit = false;
        }
        // 合成素材の選択数がフルの時
        else if (this.selectedMaterialList.Count == MATERIAL_UNIT_MAX)
        {
            result_IsSynthesizableUnit = false;
        }

        return result_IsSynthesizableUnit;
    }

    /// <summary>
    /// Clears both selections; BaseReset below clears only the base and keeps the materials.
    /// </summary>
    private void UnitReset()
    {
        this.selectedBaseCharacter = null;
        this.selectedMaterialList.Clear();
        UpdateMainUI();
    }

    private void BaseReset()
    {
        this.selectedBaseCharacter = null;
        UpdateMainUI();
    }

    /// <summary>
    /// Returns true only if the character was a selected material and has been removed; the tap
    /// handlers use this to decide what a tap means.
    /// </summary>
    private bool MaterialSelectedClear(CharacterIconSlot characterIconSlot)
    {
        if (this.selectedMaterialList.Contains(characterIconSlot.character.userCharacterModel))
        {
            this.selectedMaterialList.Remove(characterIconSlot.character.userCharacterModel);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears the selection before removing the view, then rechecks obtainable-character balloons
    /// when the root state is quest selection.
    /// </summary>
    private void CompositionQuit ()
    {
        UnitReset();
        Remove();

        // クエスト後に獲得したキャラのバルーンチェック
        if (guiController.rootMenuState == RootMenuState.QuestSelect)
        {
            guiController.VerifyCanGetCharacter();
        }
    }

    private void CompositionStartCheck()
    {
        UserCharacterModel[] rareMaterials =
            CharacterListConfirmDialog.SelectRareCharacter(this.selectedMaterialList);

        // A non-empty result opens a confirmation dialog, and composition proceeds only from its
        // onYes; otherwise it starts at once.
        if (rareMaterials.Length > 0)
        {
            Action<ViewController> onCreated = (vc) => {
                var controller = vc as CharacterListConfirmDialog;
                controller.Initialize(rareMaterials, CharacterListConfirmDialog.DialogType.Composition);
                controller.onYes = () => {
                    this.gameObject.SetActive(true);
                    ShowAnimationView();
                };
            };
            Action<ViewController> onRemoved = (vc) => {
                GameObject.Destroy(vc.gameObject);
            };

            guiController.onTransitionView = guiController.ShowCharacterListConfirmDialog;
            guiController.ChangeView(onCreated, onRemoved, false);
        }
        else
        {
            ShowAnimationView();
        }
    }

    // OnClickした時にコールバックで呼ばれるメソッド
    public void OnClickBackButton()
    {
        CompositionQuit();
    }
    public void OnClickResetButton()
    {
        UnitReset();
    }
    public void OnClickCompositStartButton()
    {
        CompositionStartCheck();
    }
    public void OnClickSortButton()
    {
        Action<ViewController> onCreated = (vc) => {
            var controller = vc as SortListDialog;
            controller.Initialize(deckCharacterListController);
        };
        Action<ViewController> onRemoved = (vc) => {
            var controller = vc as SortListDialog;
            UpdateMainUI();
            GameObject.Destroy(controller.gameObject);

        };

        guiController.onTransitionView = guiController.ShowSortListDialog;
        guiController.ChangeView(onCreated, onRemoved, false);
    }
    public void OnClickHelpButton()
    {
        Action<ViewController> onRemoved = (vc) => {
            GameObject.Destroy(vc.gameObject);
        };
        guiController.ShowHelpView(HelpUrlList.Strengthen, null, onRemoved);
    }

    //ページ操作
    public void OnClickBackPageButton()
    {
        deckCharacterListController.ClearList();
        // There is no lower-bound check here, unlike the next-page handler; the back button is
        // enabled only above page 1 by UpdatePageWidget.
        this.currentPage -= 1;
        this.IconInitialize();
        UpdateMainUI();
    }

    public void OnClickNextPageButton()
    {
        if (this.currentPage >= maxPage) { return; }
        deckCharacterListController.ClearList();
        this.currentPage += 1;
        this.IconInitialize();
        UpdateMainUI();
    }

    /// <summary>
    /// Rebuilds the list for currentPage from the user's characters and reapplies selection marks;
    /// it is also passed as the long-press callback.
    /// </summary>
    private void IconInitialize()
    {
        deckCharacterListController.Initialize(GameController.Instance.user.characters, currentPage);
        this.UpdateDeckUnit();
    }

    private void UpdatePageWidget()
    {
        pageCurrentLabel.text = currentPage.ToString();
        backPageButton.isEnabled = (currentPage > 1);
        nextPageButton.isEnabled = (currentPage < maxPage);
    }


    public void OnIconTapBaseCharacter(CharacterIconSlot characterIconSlot)
    {
        if (this.selectedBaseCharacter != null)
        {
            this.BaseReset();
        }
    }

    public void OnIconTapMaterialCharacter(CharacterIconSlot characterIconSlot)
    {
        if (MaterialSelectedClear(characterIconSlot))
        {
            this.UpdateMainUI();
        }
    }

    /// <summary>
    /// A tap first tries to unselect the character as a material, then as the base. If no base is
    /// set, the character becomes the base; otherwise it is added as a material while under the
    /// cap. A tap on a full list is ignored, and the UI is redrawn in every case.
    /// </summary>
    public void OnIconTapDeckCharacter(CharacterIconSlot characterIconSlot)
    {
        if (!MaterialSelectedClear(characterIconSlot))
        {
            if (this.selectedBaseCharacter == characterIconSlot.character.userCharacterModel)
            {
                this.BaseReset();
            }
            else if (this.selectedBaseCharacter == null)
            {
                this.selectedBaseCharacter = characterIconSlot.character.userCharacterModel;

                // 選択しているマテリアルが選択したベースキャラに対してこの先の合成が出来るかをチェック
                var materialList = new List<UserCharacterModel>(this.selectedMaterialList);
                foreach (var material in materialList)
                {
                    // 現在選択中の素材が合成可能かどうか
                    if (!this.HasSynthesizableUnit(material))
                    {
                        // 合成できないなら、選択配列から削除
                        this.selectedMaterialList.Remove(material);
                    }
                }
            }
            else if (this.selectedMaterialList.Count < MATERIAL_UNIT_MAX)
            {
                this.selectedMaterialList.Add(characterIconSlot.character.userCharacterModel);
            }
        }

        this.UpdateMainUI();
    }
    public void OnLongPressCharacter (CharacterIconSlot characterIconSlot)
    {
        if (characterIconSlot.character != null)
        {
            guiController.OnCharacterLongPress(characterIconSlot, IconInitialize);
        }
    }

    private void ShowAnimationView()
    {
        // The animation view opens only after every API step succeeds; if the post fails, no view
        // opens.
        StartCoroutine(CallStrengthenAPI((strengthenModel) => {
            Action<ViewController> onCreate = (vc) => {
                var controller = vc as CompositionAnimationView;
                controller.Initialize(
                    strengthenModel, this.selectedBaseCharacter,
                    this.selectedMaterialList.ToArray(), OnCompositionViewUpdate);
            };
            Action<ViewController> onRemove = (vc) => {
                GameObject.Destroy(vc.gameObject);
            };

            guiController.ShowCompositionAnimationView(onCreate, onRemove);
        }));
    }

    private void OnCompositionViewUpdate (UserCharacterStrengthenModel strengthenModel)
    {
        // After the animation, the selection is cleared and the list is rebuilt on page 1 from the
        // reloaded characters.
        UnitReset();
        this.currentPage = 1;
        deckCharacterListController.Initialize(GameController.Instance.user.characters, currentPage);

        // キャラを更新して強化後のキャラを選択した時
        foreach (UserCharacterModel character in GameController.Instance.user.characters)
        {
            // Matches by id because ShowOwn replaced the characters array, so earlier model
            // references no longer match the list.
            if (character.id == strengthenModel.id)
            {
                if (strengthenModel.IsMaxLevel)
                {
                    // 限界突破すると進化できないので一旦ベースキャラは選択しないように
                    BaseReset();
                }
                else
                {
                    selectedBaseCharacter = character;
                }
                break;
            }
        }

        SetMaxPage();
        UpdateMainUI();

        // ScrollViewの位置をリセットすることで選択しているキャラ位置がおかしくなる問題を対応
        var scrollView = deckCharacterListController.GetComponent<UIScrollView>();
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Runs three async steps in order, each awaited frame by frame on a flag: post the
    /// composition, reload the user, then fetch owned characters. The operation lock spans all
    /// three. A failed post releases the lock and ends without calling onFinished.
    /// </summary>
    private IEnumerator CallStrengthenAPI(Action<UserCharacterStrengthenModel> onFinished)
    {
        bool isFailed = false;
        bool isSuccess = false;

        // API通信が成功するまでYieldで待つので同時に複数のメソッド呼び出しを防ぐためにここでロックする
        OperationLockManager.Instance.RequestOperationLock(this.gameObject);

        UserCharacterStrengthenModel strengthenModel = null;
        UserCharacterStrengthenModel.PostUserCharacterStrengthen(
            this.selectedBaseCharacter.id, this.selectedMaterialList.ToArray(), (model) => {
                strengthenModel = model;
                isSuccess = true;
            }, () => {
                isFailed = true;
            });

        while (!isSuccess && !isFailed)
        {
            yield return null;
        }

        // 失敗したらロック解除して処理を止める
        if (isFailed)
        {
            OperationLockManager.Instance.UnrequestOperationLock(this.gameObject);
            yield break;
        }

        // The flag is reused, so it is reset before each step.
        isSuccess = false;
        GameController.Instance.user.Reload(() => {
            if (GameController.Instance.onUpdatedUser != null)
            {
                GameController.Instance.onUpdatedUser();
            }
            isSuccess = true;
        });

        while (!isSuccess)
        {
            yield return null;
        }

        isSuccess = false;
        UserCharacterModel.ShowOwn((UserCharacterModel[] models) => {
            // The owned list is replaced first, and then every non-null party runs
            // InitializePartyMember.
            GameController.Instance.user.characters = models;
            foreach (var partyModel in GameController.Instance.user.parties)
            {
                if (partyModel != null)
                {
                    partyModel.InitializePartyMember();
                }
            }
            isSuccess = true;
        });

        while (!isSuccess)
        {
            yield return null;
        }

        // 全部終わったらロック解除してonFinished呼ぶ
        OperationLockManager.Instance.UnrequestOperationLock(this.gameObject);
        if (onFinished != null)
        {
            onFinished(strengthenModel);
        }
    }

    public void ShowTutorialDescriptionDialog()
    {
        // Shows when the tutorial status is unset or false. The status is set to true only in the
        // success callback of the server update, so a failed update shows the dialog again next
        // time.
        if (!GameController.Instance.user.tutorial_composition_status.HasValue ||
            !GameController.Instance.user.tutorial_composition_status.Value)
        {
            Action<ViewController> onCreated = (vc) => {
                var controller = vc as TutorialDescriptionDialog;

                var textureList = new TutorialTextureList[] {
                    TutorialTextureList.UnitCompositionTexture
                };
                controller.Initialize(
                    TutorialDescriptionDialog.StepViewMode.One,
                    textureList);

                controller.onClickOKButton = () => {
                    UserTutorialStatusModel.Update(
                        TutorialManager.TutorialState.CHECK_POINT_7,
                        onSuccess: (status) => {
                            GameController.Instance.user.tutorial_composition_status = true;
                        });
                };
            };

            guiController.onTransitionView = guiController.ShowTutorialDescriptionDialog;
            guiController.ChangeView(onCreated, null, false);
        }
    }

}
