/*
 * Runs the unit evolution screen. It lists, page by page, the player's characters that have an
 * evolution target, lets the player tap one as the evolution base, and works out which owned
 * characters would be used up as materials. It then shows the level, cost, Zeni and any warning
 * before sending the evolve request. Initialize builds the list and resets all selection state;
 * the tap, sort and paging handlers then re-apply overlays (party, base and material markers and
 * shading) to the list controller's icon slots, which are rebuilt on each page change.
 * SetSelectionEvolutionCharacterView sets isEvolvable and materialCharacters, which
 * OnClickEvolutionButton and CallEvolutionAPI read. After a successful request, the local
 * character array and Zeni are updated, an animation view plays, and Initialize runs again when it
 * closes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

/// <summary>
/// Navigation view whose navigationController is used to look for an open confirmation dialog and
/// to show error dialogs.
/// </summary>
public class UnitEvolutionView : NavigationView
{
    /// <summary>
    /// Page size used by SetMaxPage: 120 evolvable characters give 120 / 50 = 2 with remainder 20,
    /// so three pages, while exactly 100 give two.
    /// </summary>
    private const int PAGE_CHARACTER_MAX = 50;

    /// <summary>
    /// Every dialog and view change on this screen goes through this controller, mostly by setting
    /// onTransitionView before calling ChangeView.
    /// </summary>
    public MenuSceneGUIController guiController;                    // GUIのBootstrap

    [SerializeField]
    private GameObject emptyBaseCharacterView;                      // ベースキャラクター未選択時のViewパーツ
    [SerializeField]
    private GameObject selectedBaseCharacterView;                   // ベースキャラクター選択時のViewパーツ
    [SerializeField]
    private CharacterListController characterListController;        // キャラクター一覧のパーツ
    [SerializeField]
    private UILabel requiredZeniLabel;                              // 必要Zeniの数
    [SerializeField]
    private UILabel possessionZeniLabel;                            // 所持Zeniの数
    [SerializeField]
    private UILabel evolutionWarningLabel;                          // 進化警告文
    [SerializeField]
    private CharacterIconSlot baseCharacterIconSlot;                // ベースキャラクターの詳細を表示

    [SerializeField]
    private UILabel beforeEvolutionLevelLabel;                      // 変化前の進化レベル
    [SerializeField]
    private UILabel afterEvolutionLevelLabel;                       // 変化後の進化レベル
    [SerializeField]
    private UILabel beforeEvolutionCostLabel;                       // 変化前のコスト
    [SerializeField]
    private UILabel afterEvolutionCostLabel;                        // 変化後のコスト
    [SerializeField]
    private UILabel evolutionDescriptionLabel;                        // 進化説明テキスト
    [SerializeField]
    private UIButton evolutionButton;                               // 進化するボタン

    [SerializeField]
    private Prefab characterIconSlotPrefab;                         // 進化素材一覧のアイコンスロットのPrefab

    [SerializeField]
    private GameObject[] materialCharacterSlots;                    // 素材キャラクターのスロット

    [SerializeField]
    private GameObject[] materialCharacterNumberSlots;              // 素材キャラクターの所持キャラクター数のスロット

    [SerializeField]
    private UILabel[] materialCharacterNumberLabels;                // 素材キャラクターの所持キャラクター数のラベル

    [SerializeField]
    private UILabel statusSortLabel;                // ソートアイテムラベル
    [SerializeField]
    private UILabel orderSortLabel;                 // ソートオーダーラベル
    [SerializeField]
    private UIButton backPageButton;                // 前のページに戻る
    [SerializeField]
    private UIButton nextPageButton;                // 次のページに進む
    [SerializeField]
    private UILabel pageCurrentLabel;               // 現在のページ
    [SerializeField]
    private UILabel pageMaxLabel;                   // 最大のページ

    /// <summary>
    /// One entry per non-null material master, in master order, rebuilt by GetMaterialEvolutionList
    /// and read when the request is sent.
    /// </summary>
    private List<EvolutionMaterial> materialCharacters = new List<EvolutionMaterial>();         // 各素材キャラクターのリスト
    private UserCharacterModel currentSelectedBaseCharacter;                                    // 現在のベースキャラクター
    /// <summary>
    /// Set only when the base's slot was on the page at selection time;
    /// ClearSelectionEvolutionCharacterView restores the overlays of this slot.
    /// </summary>
    private CharacterIconSlot currentBaseCharacterIcon;                                         // 現在のベースキャラクターのアイコン
    /// <summary>
    /// Result of the checks in SetSelectionEvolutionCharacterView; OnClickEvolutionButton does
    /// nothing while it is false.
    /// </summary>
    private bool isEvolvable;                      // 進化可能かどうか
    /// <summary>
    /// Shown by UpdateVisual and subtracted from the local Zeni after a successful request.
    /// </summary>
    private int requiredZeni;                      // 進化で必要なZeniの数
    /// <summary>
    /// Covers all pages; this is the array handed to the list controller.
    /// </summary>
    private List<UserCharacterModel> evolvableCharacters = new List<UserCharacterModel>();      // 進化可能であるキャラクター

    /// <summary>
    /// One-based page number passed to the list controller.
    /// </summary>
    private int currentPage;                        // 現在のページ番号
    /// <summary>
    /// Zero when no character can evolve, which leaves both page buttons disabled.
    /// </summary>
    private int maxPage;                            // 最大のページ番号

    private void Start()
    {
        Initialize();
    }

    private void Initialize()
    {

        // Makes sure the view is active before its widgets are refreshed, since Initialize also
        // runs from the animation view's close callback.
        if (!gameObject.activeInHierarchy)
            gameObject.SetActive(true);

        isEvolvable = false;
        requiredZeni = 0;
        currentSelectedBaseCharacter = null;
        currentBaseCharacterIcon = null;
        materialCharacters.Clear();
        evolvableCharacters.Clear();
        // Only characters whose master names an evolution target enter the list; the rest never
        // appear on this screen.
        foreach (UserCharacterModel character in SingletonMonoBehaviour<GameController>.Instance.user.characters)
        {
            if (character.mstCharacter.afterEvolutionMstCharacter != null)
            {
                evolvableCharacters.Add(character);
            }
        }
        currentPage = 1;
        evolutionWarningLabel.gameObject.SetActive(false);
        emptyBaseCharacterView.SetActive(true);
        selectedBaseCharacterView.SetActive(false);
        characterListController.ClearList();

        // The controller builds slots for the current page only, so the overlays below must be
        // applied after this call because they act on the slots it has just created.
        characterListController.Initialize(evolvableCharacters.ToArray(), currentPage);
        characterListController.onTapIconSlot = OnTapIconSlot;
        characterListController.onLongPressIconSlot = OnLongPressIconSlot;
        // Party icons are set first, then shading for characters that cannot evolve yet.
        ShowPartyIconCharacterList(characterListController.iconSlotList);
        UpdateEvolvableCharacterList(characterListController.iconSlotList, evolvableCharacters);
        // isEvolvable was reset above, so the button stays disabled until a valid base is chosen.
        evolutionButton.isEnabled = isEvolvable;
        UpdateVisual();
        SetSortLabel();
        // SetMaxPage must run before UpdatePageWidget, which compares currentPage with maxPage to
        // enable the page buttons.
        SetMaxPage();
        UpdatePageWidget();
    }

    public void OnClickBackButton()
    {
        guiController.onTransitionView = guiController.BackPreviousView;
        guiController.ChangeView();
    }

    public void OnClickEvolutionButton()
    {
        // isEvolvable is true only after the level, material and Zeni checks in
        // SetSelectionEvolutionCharacterView have passed.
        if (!isEvolvable)
            return;

        if (currentSelectedBaseCharacter == null || materialCharacters.Count <= 0)
            return;

        List<UserCharacterModel> materialUserCharacters = new List<UserCharacterModel>();
        foreach (EvolutionMaterial material in materialCharacters)
        {
            materialUserCharacters.Add(material.characterMaterial);
        }
        // Materials that SelectRareCharacter picks out need an extra confirmation before they are
        // used up; if it returns none, the request is sent at once.
        UserCharacterModel[] rareCharacters = CharacterListConfirmDialog.SelectRareCharacter(materialUserCharacters);
        if (rareCharacters.Length > 0)
        {

            Action<ViewController> onTransitionInReady = (vc) =>
            {
                var confirmView = vc as CharacterListConfirmDialog;
                confirmView.Initialize(rareCharacters, CharacterListConfirmDialog.DialogType.Evolution);
                // The request starts only when the player answers yes; the dialog is destroyed
                // when its transition out ends.
                confirmView.onYes = () =>
                {
                    StartCoroutine(CallEvolutionAPI());
                };
            };

            Action<ViewController> onTransitionOutFinish = (vc) =>
            {
                Destroy(vc.gameObject);
            };

            guiController.onTransitionView = guiController.ShowCharacterListConfirmDialog;
            guiController.ChangeView(onTransitionInReady, onTransitionOutFinish);
        }
        else
        {
            StartCoroutine(CallEvolutionAPI());
        }
    }

    public void OnClickSortButton()
    {
        Action<ViewController> onTransitionInReady = (vc) =>
        {
            var view = vc as SortListDialog;
            view.Initialize(characterListController);
        };

        // By the time this runs, the dialog has changed the controller's sort settings, so the
        // labels are refreshed and this view's overlays are re-applied to the controller's slots.
        // A selected base is rebuilt so its markers and material counts show again.
        Action<ViewController> onTransitionOutFinish = (vc) =>
        {
            var view = vc as SortListDialog;

            // sort
            SetSortLabel();
            ShowPartyIconCharacterList(characterListController.iconSlotList);
            UpdateEvolvableCharacterList(characterListController.iconSlotList, evolvableCharacters);
            if (currentSelectedBaseCharacter != null)
                SetSelectionEvolutionCharacterView();
            Destroy(view.gameObject);
        };

        guiController.onTransitionView = guiController.ShowSortListDialog;
        guiController.ChangeView(onTransitionInReady, onTransitionOutFinish);
    }

    public void OnClickHelpButton()
    {
        Action<ViewController> HelpOnTransitionOutFinish = (vc) =>
        {
            Destroy(vc.gameObject);
        };
        // The help view is destroyed once it has left the screen.
        guiController.ShowHelpView(HelpUrlList.Evolve, null, HelpOnTransitionOutFinish);
    }

    public void OnClickBackPageButton()
    {
        characterListController.ClearList();
        // UpdatePageWidget disables this button on page 1.
        currentPage--;
        // IconInitialize rebuilds the slots for the new page; the calls after it refresh the page
        // label, the overlays and the Zeni labels.
        IconInitialize();

        UpdatePageWidget();
        ShowPartyIconCharacterList(characterListController.iconSlotList);
        UpdateEvolvableCharacterList(characterListController.iconSlotList, evolvableCharacters);
        UpdateVisual();
        UpdateSelectionEvolutionCharacterView();
    }

    public void OnClickNextPageButton()
    {
        // Stops at the last page even if the handler is invoked.
        if (currentPage >= maxPage)
            return;

        characterListController.ClearList();
        currentPage++;
        IconInitialize();

        UpdatePageWidget();
        ShowPartyIconCharacterList(characterListController.iconSlotList);
        UpdateEvolvableCharacterList(characterListController.iconSlotList, evolvableCharacters);
        UpdateVisual();
        UpdateSelectionEvolutionCharacterView();
    }

    /// <summary>
    /// Re-applies the base and material markers after the slots are rebuilt, but only when the
    /// selected base is among the current page's slots. If the base is on another page, the
    /// selection is kept and the page shows no markers.
    /// </summary>
    private void UpdateSelectionEvolutionCharacterView()
    {
        if (currentSelectedBaseCharacter == null)
            return;
        if (characterListController == null)
            return;
        if (characterListController.iconSlotList == null)
            return;
        foreach (CharacterIconSlot slot in characterListController.iconSlotList)
        {
            if (currentSelectedBaseCharacter.id == slot.character.userCharacterModel.id)
            {
                // Recomputing the list also marks party members among the candidates on this page,
                // through FilterPartyMemberForCandidates.
                materialCharacters = GetMaterialEvolutionList(currentSelectedBaseCharacter.mstCharacter.mstCharacterEvolution);
                UpdateMaterialEvolutionList(characterListController.iconSlotList, materialCharacters, true);
                CharacterIconSlot currentSelecteBaseCharacterIconSlot = GetCurrentSelectedBaseCharacterIconSlot(currentSelectedBaseCharacter);
                if (currentSelecteBaseCharacterIconSlot != null)
                {
                    currentSelecteBaseCharacterIconSlot.isShowPartyIcon = false;
                    currentSelecteBaseCharacterIconSlot.isShowSelectEvolutionBaseIcon = true;
                }
            }
        }
    }


    /// <summary>
    /// Rebuilds the current page and its overlays; the long-press handler also passes it to the GUI
    /// controller as its refresh callback.
    /// </summary>
    private void IconInitialize()
    {
        characterListController.Initialize(evolvableCharacters.ToArray(), currentPage);
        ShowPartyIconCharacterList(characterListController.iconSlotList);
        UpdateEvolvableCharacterList(characterListController.iconSlotList, evolvableCharacters);
        UpdateSelectionEvolutionCharacterView();
    }


    private void SetMaxPage()
    {
        // Rounds up, so a partly filled last page still counts as a page.
        if (evolvableCharacters.Count % PAGE_CHARACTER_MAX == 0)
        {
            maxPage = evolvableCharacters.Count / PAGE_CHARACTER_MAX;
        }
        else
        {
            maxPage = (evolvableCharacters.Count / PAGE_CHARACTER_MAX) + 1;
        }

        pageMaxLabel.text = maxPage.ToString();
    }

    private void UpdatePageWidget()
    {
        pageCurrentLabel.text = currentPage.ToString();

        // Page 1 disables back. Next is disabled when currentPage equals maxPage, and also when
        // maxPage is 0.
        backPageButton.isEnabled = (currentPage > 1);
        nextPageButton.isEnabled = (currentPage < maxPage);
    }

    // アイコンスロットを長押し
    private void OnLongPressIconSlot(CharacterIconSlot characterIconSlot)
    {
        // Empty slots get no long-press detail view; IconInitialize is handed to the GUI
        // controller as the callback for refreshing the list.
        if (characterIconSlot.character != null)
        {
            guiController.OnCharacterLongPress(characterIconSlot, IconInitialize);
        }
    }

    // アイコンスロットをタッチ
    private void OnTapIconSlot(CharacterIconSlot characterIconSlot)
    {
        // Taps are ignored while a CharacterListConfirmDialog is in the navigation stack, so the
        // selection cannot change while rare materials are being confirmed.
        List<string> viewNames = new List<string>(navigationController.viewNames);
        if (viewNames.Find(n => n.Contains("CharacterListConfirmDialog")) != null)
            return;

        // Characters without evolution data cannot be a base, so the tap is ignored.
        if (characterIconSlot.character.userCharacterModel.mstCharacter.mstCharacterEvolution == null)
            return;

        // ベースキャラクターを選択中
        if (currentSelectedBaseCharacter != null)
        {
            CharacterIconSlot currentSelecteBaseCharacterIconSlot = GetCurrentSelectedBaseCharacterIconSlot(currentSelectedBaseCharacter);
            // The old base slot gets its party icon back whether this tap changes the selection or
            // clears it.
            if (currentSelecteBaseCharacterIconSlot != null)
                currentSelecteBaseCharacterIconSlot.isShowPartyIcon = currentSelectedBaseCharacter.IsPartyMember;

            // 現在のベースキャラクターの変更
            if (currentSelectedBaseCharacter.id != characterIconSlot.character.userCharacterModel.id)
            {
                // The old slot loses its base marker and is shaded again if it fails
                // UnitEvolvableCheck; the view is then rebuilt for the new base.
                if (currentSelecteBaseCharacterIconSlot != null)
                {
                    currentSelecteBaseCharacterIconSlot.isShowSelectEvolutionBaseIcon = false;
                    if (!UnitEvolvableCheck(currentSelecteBaseCharacterIconSlot.character.userCharacterModel))
                        currentSelecteBaseCharacterIconSlot.isShaded = true;
                }

                currentSelectedBaseCharacter = characterIconSlot.character.userCharacterModel;
                SetSelectionEvolutionCharacterView();
            }
            // 同一キャラクターを選択した場合の変更
            else
            {
                // Tapping the current base again clears the selection, whether the tap comes from
                // the list or from the large base icon, which uses this same handler.
                ClearSelectionEvolutionCharacterView();
            }
        }
        //ベースキャラクター未選択
        else
        {
            currentSelectedBaseCharacter = characterIconSlot.character.userCharacterModel;
            SetSelectionEvolutionCharacterView();
        }
    }

    /// <summary>
    /// 進化素材リストの生成
    /// </summary>
    /// <returns>The material evolution list.</returns>
    /// <param name="mstCharacterEvolution">Mst character evolution.</param>
    private List<EvolutionMaterial> GetMaterialEvolutionList(MstCharacterEvolution mstCharacterEvolution)
    {
        List<EvolutionMaterial> characterList = new List<EvolutionMaterial>();

        // Missing evolution data yields an empty list, so the material loops elsewhere do nothing.
        if (mstCharacterEvolution == null)
        {
            return characterList;
        }

        foreach (MstCharacter material_character in mstCharacterEvolution.materialMstCharacters)
        {
            MstCharacter currentMaterialCharacter = material_character;
            if (currentMaterialCharacter != null)
            {
                List<UserCharacterModel> candidates = new List<UserCharacterModel>(Array.FindAll(SingletonMonoBehaviour<GameController>.Instance.user.characters, character => character.mst_character_id == currentMaterialCharacter.id));

                // remove base character,because base character can't be material candidate
                int indexToDelete = candidates.FindIndex((character) => character.id == currentSelectedBaseCharacter.id);
                if (indexToDelete >= 0)
                    candidates.RemoveAt(indexToDelete);

                int totalCount = candidates.Count;
                if (candidates.Count > 0)
                {
                    candidates = FilterPartyMemberForCandidates(candidates);
                }

                if (candidates.Count > 0)
                {
                    List<UserCharacterModel> validCandidates = new List<UserCharacterModel>(candidates);
                    foreach (UserCharacterModel candidate in candidates)
                    {
                        if (characterList.Find(material => material.characterMaterial.id == candidate.id) != null)
                            validCandidates.Remove(candidate);
                    }
                    // When nothing is available, a model created from the master is shown with 0
                    // available, which SetSelectionEvolutionCharacterView treats as a missing
                    // material.
                    if (validCandidates.Count > 0)
                        characterList.Add(new EvolutionMaterial(validCandidates[0], totalCount, validCandidates.Count));
                    else
                        characterList.Add(new EvolutionMaterial(UserCharacterModel.CreateCharacterForMstCharacter(currentMaterialCharacter), totalCount, 0));
                }
                else
                    characterList.Add(new EvolutionMaterial(UserCharacterModel.CreateCharacterForMstCharacter(currentMaterialCharacter), totalCount, 0));
            }
        }

        return characterList;
    }

    // 倉庫素材キャラと編成中のキャラを分離し，分離した倉庫素材キャラを返す
    private List<UserCharacterModel> FilterPartyMemberForCandidates(List<UserCharacterModel> inputList)
    {
        // Party members are left out of the result, and any whose slot is on this page get the
        // in-party widget through ChangeInPartyWidget; a null or empty input returns an empty
        // list.
        List<UserCharacterModel> outputList = new List<UserCharacterModel>();
        if (inputList == null || inputList.Count == 0)
            return outputList;

        foreach (UserCharacterModel character in inputList)
        {
            if (character.IsPartyMember)
            {
                CharacterIconSlot targetSlot = characterListController.iconSlotList.Find(slot => (slot.character.userCharacterModel.id == character.id));
                if (targetSlot != null)
                    CharacterIconSlot.ChangeInPartyWidget(targetSlot, true);
            }
            else
                outputList.Add(character);
        }

        return outputList;
    }

    // 素材キャラクター選択状態の表示
    private void SetSelectionEvolutionCharacterView()
    {
        // Needs currentSelectedBaseCharacter to be set. The material list is built first because
        // both the marker pass and the slot filling below read it.
        materialCharacters = GetMaterialEvolutionList(currentSelectedBaseCharacter.mstCharacter.mstCharacterEvolution);
        UpdateMaterialEvolutionList(characterListController.iconSlotList, materialCharacters, true);
        CharacterIconSlot currentSelecteBaseCharacterIconSlot = GetCurrentSelectedBaseCharacterIconSlot(currentSelectedBaseCharacter);
        if (currentSelecteBaseCharacterIconSlot != null)
        {
            currentBaseCharacterIcon = currentSelecteBaseCharacterIconSlot;
            currentSelecteBaseCharacterIconSlot.isShowPartyIcon = false;
            currentSelecteBaseCharacterIconSlot.isShowSelectEvolutionBaseIcon = true;
        }

        emptyBaseCharacterView.SetActive(false);
        selectedBaseCharacterView.SetActive(true);
        evolutionWarningLabel.gameObject.SetActive(false);
        // Starts as evolvable, and the level, material and Zeni checks below can only turn it off.
        // Each check writes its own warning, so when several fail, the last one's text is shown: a
        // level that is too low plus too little Zeni shows the Zeni warning.
        isEvolvable = true;

        // ベースキャラクターの設定
        baseCharacterIconSlot.character = new Character(currentSelectedBaseCharacter);
        // The large base icon uses the list's tap handler, so tapping it matches the current base
        // id and clears the selection.
        baseCharacterIconSlot.onTap = OnTapIconSlot;
        baseCharacterIconSlot.onLongPress = OnLongPressIconSlot;

        // 素材キャラクターの設定
        foreach (GameObject materialSlot in materialCharacterSlots)
        {
            // Icons from the previous base are destroyed and all count slots are hidden, so only
            // as many slots as the new base has materials are filled again below.
            CharacterIconSlot[] slots = materialSlot.GetComponentsInChildren<CharacterIconSlot>();
            foreach (CharacterIconSlot slot in slots)
            {
                Destroy(slot.gameObject);
            }
        }

        foreach (GameObject evolMaterialCharacterNumberSlot in materialCharacterNumberSlots)
        {
            evolMaterialCharacterNumberSlot.SetActive(false);
        }

        MstCharacter beforeEvolutionMstCharacter = currentSelectedBaseCharacter.mstCharacter;
        // This master supplies the level-up group used for the carried-over level below.
        MstCharacter afterEvolutionMstCharacter = MstCharacter.FindByID(beforeEvolutionMstCharacter.mst_character_id.Value);
        beforeEvolutionCostLabel.text = beforeEvolutionMstCharacter.cost.ToString();
        afterEvolutionCostLabel.text = beforeEvolutionMstCharacter.afterEvolutionMstCharacter.cost.ToString();

        int beforeEvolutionLevel = currentSelectedBaseCharacter.level;
        int levelMaxPlus = currentSelectedBaseCharacter.level_max_plus;
        int originLevelMax = beforeEvolutionMstCharacter.level_max;
        beforeEvolutionLevelLabel.text = beforeEvolutionLevel.ToString();

        // Carry-over applies only when the base has raised its level cap, has reached the original
        // cap, and both masters have a level-up group. In that case the experience beyond what the
        // original cap needs is replayed on the evolved form's growth table. Example: if
        // LevelNeedExp returns 10000 and the base has 12500 exp, 2500 goes to LevelWillGrowth.
        // Otherwise the evolved level is shown as 1.
        if (levelMaxPlus > 0 && beforeEvolutionLevel >= originLevelMax
            && beforeEvolutionMstCharacter.mstLevelUpGroupID != null && afterEvolutionMstCharacter.mstLevelUpGroupID != null)
        {
            int originGrouID = beforeEvolutionMstCharacter.mstLevelUpGroupID.Value;
            int originLevelMaxNeedExp = MstCharacterLevelUp.LevelNeedExp(originGrouID, originLevelMax);
            int levelMaxPlusExp = currentSelectedBaseCharacter.exp - originLevelMaxNeedExp;
            int afterGroupID = afterEvolutionMstCharacter.mstLevelUpGroupID.Value;
            int growableAfterLevel = MstCharacterLevelUp.LevelWillGrowth(afterGroupID, levelMaxPlusExp);
            afterEvolutionLevelLabel.text = growableAfterLevel.ToString();
            evolutionDescriptionLabel.text = Localization.Format(LocalizationKey.EvolutionDescriptionLevelMaxOver);
        }
        else
        {
            afterEvolutionLevelLabel.text = "1";
            evolutionDescriptionLabel.text = Localization.Format(LocalizationKey.EvolutionDescriptionDefault);
        }

        // レベル不足時は進化不可
        if (beforeEvolutionLevel < originLevelMax)
        {
            isEvolvable = false;
            evolutionWarningLabel.gameObject.SetActive(true);
            evolutionWarningLabel.text = Localization.Format(LocalizationKey.EvolutionWarningNotEnoughLevel);
        }

        // 素材のキャラクターが足りない時は進化不可
        int count = 0;
        foreach (EvolutionMaterial material in materialCharacters)
        {
            GameObject character = NGUITools.AddChild(materialCharacterSlots[count], characterIconSlotPrefab.gameObject);
            CharacterIconSlot characterIconSlot = character.GetComponentInChildren<CharacterIconSlot>();
            characterIconSlot.character = new Character(material.characterMaterial);
            characterIconSlot.isShowLockedIcon = material.characterMaterial.locked;
            materialCharacterNumberSlots[count].SetActive(true);
            // The count shows every owned character of that master except the base, party members
            // included.
            materialCharacterNumberLabels[count].text = material.totalCandidateCount.ToString();

            // A locked material blocks evolution even when one is available, and so does a
            // material with nothing available.
            if (material.availableCandidateCount <= 0 || material.characterMaterial.locked)
            {
                characterIconSlot.isShaded = true;
                isEvolvable = false;
                evolutionWarningLabel.gameObject.SetActive(true);
                evolutionWarningLabel.text = Localization.Format(LocalizationKey.EvolutionWarningNotEnoughMaterial);
            }
            count++;
        }

        // Zeniが足りない時は進化不可
        requiredZeni = currentSelectedBaseCharacter.mstCharacter.mstCharacterRare.evolution_zeni;
        // Runs before the check so that the required and owned Zeni are shown even when the
        // evolution is refused.
        UpdateVisual();
        if (SingletonMonoBehaviour<GameController>.Instance.user.zeni < requiredZeni)
        {
            isEvolvable = false;
            evolutionWarningLabel.gameObject.SetActive(true);
            evolutionWarningLabel.text = Localization.Format(LocalizationKey.EvolutionWarningNotEnoughZeni);
        }

        evolutionButton.isEnabled = isEvolvable;
    }

    // 素材キャラクター未選択状態の表示
    private void ClearSelectionEvolutionCharacterView()
    {
        isEvolvable = false;
        requiredZeni = 0;

        emptyBaseCharacterView.SetActive(true);
        selectedBaseCharacterView.SetActive(false);

        if (currentSelectedBaseCharacter != null)
        {
            
            // Unity's bool conversion on the component is false when the slot has been destroyed
            // or was never set, and then the overlays are left alone.
            if(currentBaseCharacterIcon) 
            {
                currentBaseCharacterIcon.isShowSelectEvolutionBaseIcon = false;
                currentBaseCharacterIcon.isShowPartyIcon = currentSelectedBaseCharacter.IsPartyMember;

                if (!UnitEvolvableCheck(currentBaseCharacterIcon.character.userCharacterModel))
                    currentBaseCharacterIcon.isShaded = true;
            }

            currentSelectedBaseCharacter = null;
        }
        // Must run before the list is cleared, because it uses the material ids to find the slots
        // whose material marker is switched off.
        UpdateMaterialEvolutionList(characterListController.iconSlotList, materialCharacters, false);
        materialCharacters.Clear();

        evolutionButton.isEnabled = false;
        evolutionWarningLabel.gameObject.SetActive(false);
        UpdateVisual();
    }
    IEnumerator CallEvolutionAPI()
    {
        // Checked again because the coroutine also starts from the rare-material dialog's yes
        // callback.
        if (currentSelectedBaseCharacter != null && materialCharacters.Count > 0)
        {
            List<int> materialCharacterIds = new List<int>();

            foreach (EvolutionMaterial material in materialCharacters)
            {
                materialCharacterIds.Add(material.characterMaterial.id);
            }

            UserCharacterModel evolvedCharacter = null;
            bool isCallBackReady = false;

            // Input stays locked during the request. Both the success and the failure callback set
            // isCallBackReady, so the loop below ends either way and the lock is released.
            SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);
            UserCharacterModel.EvolveCharacter(currentSelectedBaseCharacter.id, materialCharacterIds.ToArray(),
                                               (character) => { evolvedCharacter = character; isCallBackReady = true; },
                                                (response) => { isCallBackReady = true; }
            );
            // wait for api callback
            while (!isCallBackReady)
            {
                // Yields one frame per pass until a callback has fired.
                yield return 0;
            }

            SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);

            // Only the success callback sets evolvedCharacter, so null here means the request
            // failed and an error dialog is shown.
            if (evolvedCharacter != null)
            {
                List<MstCharacter> baseAndMaterialMstCharacterModels = new List<MstCharacter>();
                // The local array is rebuilt in place of a reload: each material id is removed,
                // and the entry with the evolved character's id is replaced by the returned model,
                // which moves it to the end.
                List<UserCharacterModel> listCharacter = new List<UserCharacterModel>(SingletonMonoBehaviour<GameController>.Instance.user.characters);
                foreach (EvolutionMaterial material in materialCharacters)
                {
                    baseAndMaterialMstCharacterModels.Add(material.characterMaterial.mstCharacter);
                    int deleteIndex = listCharacter.FindIndex(character => (character.id == material.characterMaterial.id));
                    if (deleteIndex >= 0)
                        listCharacter.RemoveAt(deleteIndex);
                }
                int updateIndex = listCharacter.FindIndex(character => (character.id == evolvedCharacter.id));
                if (updateIndex >= 0)
                {
                    listCharacter.RemoveAt(updateIndex);
                    listCharacter.Add(evolvedCharacter);
                }

                SingletonMonoBehaviour<GameController>.Instance.user.characters = listCharacter.ToArray();
                // Deducts the amount worked out when the base was selected, then resets
                // requiredZeni.
                SingletonMonoBehaviour<GameController>.Instance.user.AddZeni(-requiredZeni);
                requiredZeni = 0;

                if (currentSelectedBaseCharacter != null && baseAndMaterialMstCharacterModels.Count > 0)
                {
                    Action<ViewController> onTransitionInReady = (vc) =>
                    {
                        var view = vc as EvolutionAnimationView;
                        // currentSelectedBaseCharacter still holds the model from before the
                        // request, so the animation gets the old and evolved forms plus the
                        // masters of the used-up materials.
                        view.Initialize(currentSelectedBaseCharacter, evolvedCharacter, baseAndMaterialMstCharacterModels);
                    };

                    Action<ViewController> onTransitionOutFinish = (vc) =>
                    {
                        // Unity's equality check reports whether this view was destroyed during
                        // the animation; if it was, nothing is rebuilt.
                        if (this == null)
                            return;
                        // Rebuilds the list from the updated character array and clears the
                        // selection.
                        Initialize();
                        Destroy(vc.gameObject);
                    };

                    guiController.onTransitionView = guiController.ShowEvolutionAnimationView;
                    guiController.ChangeView(onTransitionInReady, onTransitionOutFinish);
                }
                else
                {
                    Debug.Log("CHECK EVOLUTION DATA: Something wrong here");
                    // Without the animation, the screen is still rebuilt from the updated data.
                    Initialize();
                }
            }
            else
            {
                ShowConfirmDialog(Localization.Format(LocalizationKey.ErrorTitle), Localization.Format(LocalizationKey.ErrorMessageCommunication));
            }
        }
    }

    private void ShowConfirmDialog(string title, string message)
    {
        // Shown with the NotCloseOk button style through this view's navigation controller.
        ConfirmDialog.Generate(navigationController, title, message, ConfirmDialog.ButtonStyle.NotCloseOk);
    }

    //ソートラベルの設定
    private void SetSortLabel()
    {
        // Reads the controller's current sort modes, so it is called in Initialize and after the
        // sort dialog closes.
        SortListDialog.SetSortLabel(characterListController.statusSortMode, statusSortLabel, characterListController.orderSortMode, orderSortLabel);
    }
    private void UpdateVisual()
    {
        requiredZeniLabel.text = requiredZeni.ToString();
        // Owned Zeni is read from the user model on each call, so calling this after the deduction
        // shows the new balance.
        possessionZeniLabel.text = SingletonMonoBehaviour<GameController>.Instance.user.zeni.ToString();
    }
    /// <summary>
    /// Shades slots whose character is outside the evolvable list or fails UnitEvolvableCheck; it
    /// only ever sets shading and never clears it.
    /// </summary>
    private void UpdateEvolvableCharacterList(List<CharacterIconSlot> allCharacters, List<UserCharacterModel> evolvableCharacters)
    {
        if (evolvableCharacters == null || allCharacters == null)
            return;

        foreach (CharacterIconSlot character in allCharacters)
        {
            if (evolvableCharacters.Contains(character.character.userCharacterModel))
            {
                if (!UnitEvolvableCheck(character.character.userCharacterModel))
                    character.isShaded = true;
            }
            else
                character.isShaded = true;
        }
    }

    /// <summary>
    /// True when the character has reached its master's level cap and the player owns at least one
    /// character of each non-null material master. Ownership is checked by master id only, so the
    /// base itself, party members and locked characters all count, and a master listed twice needs
    /// only one copy. SetSelectionEvolutionCharacterView applies the stricter per-material checks.
    /// </summary>
    private bool UnitEvolvableCheck(UserCharacterModel model)
    {
        if (model == null)
            return false;

        //レベルが最大まで上がっていない場合はfalse
        if (model.level < model.mstCharacter.level_max)
        {
            return false;
        }

        List<MstCharacter> listMaterialMstCharacter = new List<MstCharacter>();
        foreach (MstCharacter mstCharacter in model.mstCharacter.mstCharacterEvolution.materialMstCharacters)
        {
            if (mstCharacter != null)
            {
                listMaterialMstCharacter.Add(mstCharacter);
            }
        }
        MstCharacter[] materialMstCharacters = listMaterialMstCharacter.ToArray();

        bool result = true;
        foreach (MstCharacter chara in materialMstCharacters)
        {
            if (Array.Find(SingletonMonoBehaviour<GameController>.Instance.user.characters, character => character.mst_character_id == chara.id) == null)
            {
                result = false;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Sets the material marker to isSelected for slots whose character is in the list and turns it
    /// off for all other slots. The shading is saved and written back so that changing the marker
    /// leaves the shading as it was; empty lists return without touching any slot.
    /// </summary>
    private void UpdateMaterialEvolutionList(List<CharacterIconSlot> allCharacters, List<EvolutionMaterial> evolutionMaterialCharacters, bool isSelected)
    {
        if (evolutionMaterialCharacters == null || evolutionMaterialCharacters.Count <= 0)
            return;
        if (allCharacters == null || allCharacters.Count <= 0)
            return;

        foreach (CharacterIconSlot iconSlot in allCharacters)
        {
            bool isShaded = iconSlot.isShaded;
            if (evolutionMaterialCharacters.FindIndex(character => { return character.characterMaterial.id == iconSlot.character.userCharacterModel.id; }) >= 0)
                iconSlot.isShowSelectMaterialIcon = isSelected;
            else
                iconSlot.isShowSelectMaterialIcon = false;
            iconSlot.isShaded = isShaded;
        }
    }

    /// <summary>
    /// Clears the base marker on every slot and shows the party icon for party members, so callers
    /// re-apply the base marker afterwards when a base is selected.
    /// </summary>
    private void ShowPartyIconCharacterList(List<CharacterIconSlot> characterList)
    {
        if (characterList == null || characterList.Count == 0)
            return;

        foreach (CharacterIconSlot iconSlot in characterList)
        {
            iconSlot.isShowSelectEvolutionBaseIcon = false;
            iconSlot.isShowPartyIcon = iconSlot.character.userCharacterModel.IsPartyMember;
        }
    }

    /// <summary>
    /// Searches only the current page's slots, so it returns null when the base is on another page.
    /// </summary>
    private CharacterIconSlot GetCurrentSelectedBaseCharacterIconSlot(UserCharacterModel character)
    {
        if (character == null)
            return null;

        return characterListController.iconSlotList.Find(iconSlot => (iconSlot.character.userCharacterModel.id == character.id));
    }

    public void ShowTutorialDescriptionDialog()
    {
        Action<ViewController> onTransitionInReady;
        // Opens only while the evolution tutorial flag is unset or false. The local flag is set
        // only after the CHECK_POINT_8 update succeeds, so after a failed update the dialog can
        // appear again.
        if (SingletonMonoBehaviour<GameController>.Instance.user.tutorial_evolution_status == null ||
                        !SingletonMonoBehaviour<GameController>.Instance.user.tutorial_evolution_status.Value)
        {
            onTransitionInReady = (vc) =>
            {
                var view = vc as TutorialDescriptionDialog;
                var tutorialTextureList = new TutorialTextureList[] { TutorialTextureList.UnitEvolutionTexture };
                view.Initialize(TutorialDescriptionDialog.StepViewMode.One, tutorialTextureList);

                view.onClickOKButton = () =>
                {
                    UserTutorialStatusModel.Update(TutorialManager.TutorialState.CHECK_POINT_8, onSuccess: (_) =>
                    {
                        SingletonMonoBehaviour<GameController>.Instance.user.tutorial_evolution_status = true;
                    });
                };
            };

            guiController.onTransitionView = guiController.ShowTutorialDescriptionDialog;
            guiController.ChangeView(onTransitionInReady);
        }
    }
}
