/*
 * Shows a scrollable grid of character icon slots, filled from user, enemy or master character
 * data that is wrapped into Character objects. User data is split into pages of 50, and the full
 * list is kept in allCharacters so that sorting reorders every character and the current page is
 * cut out again afterwards. Other sources leave allCharacters null and sort only the shown array.
 * Each sort applies the status comparator, then the order mode, then the optional locked-first
 * grouping, refreshes the sort labels and redraws. UpdateList reuses, creates or hides slots to
 * match the array, and sends taps and long presses on to onTapIconSlot and onLongPressIconSlot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterListController : ViewController
{
  //特殊な並び替えなどを行うときに使用 一時的なもの
  public Character[] characters
  {
    get { return _characters; }
    // Assigning this property redraws the slots at once through UpdateList; the sort methods rely
    // on that when there is no full list.
    set
    {
      _characters = value;
      UpdateList();
    }
  }
  [SerializeField]
  Transform listViewContentArea;
  public MenuSceneGUIController guiController;
  [SerializeField]
  private Prefab iconSlotPrefab;

  UILabel statusSortLabel;
  UILabel orderSortLabel;

  /// <summary>
  /// The array on screen; with user data it holds only the current page.
  /// </summary>
  Character[] _characters;
  /// <summary>
  /// Full unpaged user list that sorting works on; null for enemy and master data, in which case
  /// sorting works on _characters directly.
  /// </summary>
  Character[] allCharacters;

  /// <summary>
  /// With On, locked characters are moved ahead of unlocked ones after the other sorts, but only
  /// when allCharacters is set.
  /// </summary>
  public LockSortMode lockSortMode;
  public StatusSortMode statusSortMode = StatusSortMode.Prefectures;
  public OrderSortMode orderSortMode = OrderSortMode.Descending;

  public Action<CharacterIconSlot> onTapIconSlot;
  public Action<CharacterIconSlot> onLongPressIconSlot;

  private const int PAGE_CHARACTER_MAX = 50;

  public List<CharacterIconSlot> iconSlotList = new List<CharacterIconSlot>();
  UIScrollView scrollView;
  UIGrid uiGrid;

  /// <summary>
  /// Half-open range [start, end) of allCharacters shown on the current page; kept because
  /// SortCharacterList slices with it again after every sort.
  /// </summary>
  private int characterCountStart;
  private int characterCountEnd;

  void Awake()
  {
    // Awake dereferences listViewContentArea, so it has to be assigned in the inspector before
    // this runs.
    scrollView = GetComponent<UIScrollView>();
    uiGrid = listViewContentArea.GetComponentInChildren<UIGrid>();
  }

  /// <summary>
  /// ユーザー所持キャラクターで初期化する場合(通常)
  /// </summary>
  /// <param name="characterModels">Character models.</param>
  public void Initialize(UserCharacterModel[] characterModels, int currentPage = 1)
  {
    List<Character> characterList = new List<Character>();

    // Pages are 1-based: with 120 models, page 3 gives start 100, and end is clamped from 150 to
    // 120, so the page holds 20 characters.
    characterCountStart = (currentPage - 1) * PAGE_CHARACTER_MAX;

    if (characterCountStart + PAGE_CHARACTER_MAX <= characterModels.Length)
    {
      characterCountEnd = characterCountStart + PAGE_CHARACTER_MAX;
    }
    else
    {
      characterCountEnd = characterModels.Length;
    }

    for (int i = characterCountStart; i < characterCountEnd; i++)
    {
      characterList.Add(new Character(characterModels[i]));
    }
    // Every model is also wrapped into the full list, so that sorting can reorder across pages
    // before the page is sliced again.
    List<Character> characterListAll = new List<Character>();
    foreach (UserCharacterModel userCharacterModel in characterModels)
    {
      characterListAll.Add(new Character(userCharacterModel));
    }
    allCharacters = characterListAll.ToArray();
    // The page array passed here is only a starting value; SortCharacterList replaces it with a
    // slice of the sorted full list.
    Initialize(characterList.ToArray());

  }

  /// <summary>
  /// エネミーキャラクターで初期化する場合
  /// </summary>
  /// <param name="characterModels">Character models.</param>
  public void Initialize(MstCharacterEnemy[] characterModels)
  {
    List<Character> characterList = new List<Character>();
    foreach (MstCharacterEnemy characterModel in characterModels)
    {
      characterList.Add(new Character(characterModel));
    }
    // No full list: sorting works on these characters alone, not on an earlier user list.
    allCharacters = null;
    Initialize(characterList.ToArray());
  }

  /// <summary>
  /// Same as the enemy overload but for master data; clearing allCharacters means the page range
  /// left by an earlier user list is not applied.
  /// </summary>
  public void Initialize(MstCharacter[] characterModels)
  {
    List<Character> characterList = new List<Character>();
    foreach (MstCharacter characterModel in characterModels)
    {
      characterList.Add(new Character(characterModel));
    }
    allCharacters = null;
    Initialize(characterList.ToArray());
  }

  /// <summary>
  /// Character 用の Initialize
  /// </summary>
  /// <param name="characterModels">Character models.</param>
  public void Initialize(Character[] characterModels)
  {
    // Writes the backing field instead of the property, so the list is not drawn before it is
    // sorted; SortCharacterList does the drawing.
    _characters = characterModels;
    SortCharacterList();
  }

  /// <summary>
  /// Walks up to the larger of the slot count and the character count. Slot i shows characters[i]
  /// when there is one, extra slots are hidden, and new slots are created under the content area
  /// when there are more characters than slots. Slots are not destroyed here, so a later, shorter
  /// list reuses the hidden ones.
  /// </summary>
  public void UpdateList()
  {
    // With no array or no content area, all existing slots are hidden and the grid is not
    // repositioned.
    if (characters == null || listViewContentArea == null)
    {
      foreach (CharacterIconSlot iconSlot in iconSlotList)
      {
        iconSlot.gameObject.SetActive(false);
      }
      return;
    }

    for (int j = Mathf.Max(iconSlotList.Count, characters.Length), i = 0; j > i; i++)
    {
      CharacterIconSlot iconSlot;

      if (iconSlotList.Count > i)
      {
        iconSlot = iconSlotList[i];
        // Removes the index prefix added on an earlier pass, e.g. "3_IconSlot" becomes "IconSlot";
        // a name without '_' gives IndexOf -1, and Substring(0) keeps it whole.
        int underbarIndex = iconSlot.name.IndexOf('_');
        iconSlot.name = iconSlot.name.Substring(underbarIndex + 1);
      }
      else
      {
        iconSlot = (CharacterIconSlot)InstantiateView(listViewContentArea.gameObject, iconSlotPrefab.gameObject);
        // New slots are appended, so a slot's position in iconSlotList stays equal to the
        // character index it shows.
        iconSlotList.Add(iconSlot);
      }

      if (characters.Length > i)
      {
        iconSlot.gameObject.SetActive(true);
        Character character = characters[i];
        // Gives the slot its position as a name prefix, e.g. the slot at 12 becomes "12_" plus its
        // base name.
        iconSlot.gameObject.name = i.ToString() + "_" + iconSlot.gameObject.name;
        iconSlot.DidDisappearDelegate = (vc) =>
        {
          UnityEngine.Object.Destroy(vc.gameObject);
        };

        iconSlot.character = character;
        iconSlot.listPositionNumber = i;
        // Null entries are accepted; such a slot gets the null character but keeps whatever lock
        // icon state it had before.
        if (character != null)
        {
          iconSlot.isShowLockedIcon = character.locked;
        }

        // ロードされた際に、既情報を表示する為、スクロールパネル情報を送る
        if (scrollView != null)
        {
          iconSlot.scrollView = scrollView;
        }

        // Slot events go through this controller, so onTapIconSlot and onLongPressIconSlot can be
        // replaced without touching the slots.
        iconSlot.onTap = OnIconTap;
        iconSlot.onLongPress = OnIconLongPress;
        this.ChangeIconSlotDisplay(iconSlot);
      }
      else
      {
        iconSlot.gameObject.SetActive(false);
      }
    }
    // Repositions only after all slots are toggled, then resets the scroll view, so every redraw
    // returns the list to its start position.
    uiGrid.Reposition();
    scrollView.ResetPosition();

  }

  /// <summary>
  /// Sets each slot's party icon by whether its character's user model is in the list, using
  /// List.Contains equality. A null or empty list returns early and leaves every icon as it was;
  /// otherwise each slot needs a character with a user model.
  /// </summary>
  public void UpdatePartyList(List<UserCharacterModel> partyModelList)
  {
    if (partyModelList == null || partyModelList.Count <= 0)
    {
      return;
    }

    if (iconSlotList == null || iconSlotList.Count <= 0)
    {
      return;
    }

    foreach (CharacterIconSlot iconSlot in iconSlotList)
    {
      if (partyModelList.Contains(iconSlot.character.userCharacterModel))
      {
        iconSlot.isShowPartyIcon = true;
      }
      else
      {
        iconSlot.isShowPartyIcon = false;
      }
    }
  }

  public void ClearList()
  {
    // Runs from the end so that RemoveAt does not shift the entries still to be visited.
    for (int i = iconSlotList.Count - 1; i >= 0; i--)
    {
      NGUITools.Destroy(iconSlotList[i].gameObject);
      iconSlotList.RemoveAt(i);
    }
  }

  public void SetSortLabel(UILabel statusLabel, UILabel orderLabel)
  {
    statusSortLabel = statusLabel;
    orderSortLabel = orderLabel;

    // Writes the current mode names at once, so the labels are correct before the next sort.
    SetSortText();
  }

  void OnIconTap(CharacterIconSlot slot)
  {
    if (onTapIconSlot != null)
    {
      onTapIconSlot(slot);
    }
  }

  void OnIconLongPress(CharacterIconSlot slot)
  {
    if (onLongPressIconSlot != null)
    {
      onLongPressIconSlot(slot);
    }
  }

  private void ChangeIconSlotDisplay(CharacterIconSlot iconSlot)
  {
    // Turns on only the stat flag that matches the sort mode: Type, Prefectures, Level and
    // GetOrder all show the level. Flags set by earlier calls are not turned off here.
    switch (statusSortMode)
    {
      case StatusSortMode.Type:
      case StatusSortMode.Prefectures:
      case StatusSortMode.Level:
      case StatusSortMode.GetOrder:
        iconSlot.isShowLevel = true;
        break;
      case StatusSortMode.Hp:
        iconSlot.isShowHp = true;
        break;
      case StatusSortMode.Attack:
        iconSlot.isShowAttack = true;
        break;
      case StatusSortMode.Defence:
        iconSlot.isShowDefence = true;
        break;
      case StatusSortMode.Move:
        iconSlot.isShowMove = true;
        break;
      case StatusSortMode.Rarity:
        iconSlot.isShowRarityIcon = true;
        break;
      case StatusSortMode.Cost:
        iconSlot.isShowCost = true;
        break;
      default:
        break;
    }
  }


  public void SortCharacterList()
  {
    // Order matters: the status sort sets the base order, the order mode then reverses or regroups
    // it, and the lock grouping runs last, so locked characters lead and keep their sorted order.
    SortStatusMode();
    SortOrderMode();

    SetSortText();

    if (lockSortMode == LockSortMode.On)
    {
      List<Character> lockCharacter = new List<Character>();
      List<Character> unLockCharacter = new List<Character>();
      if (allCharacters != null)
      {

        // The split keeps each group's relative order, e.g. [A, b(locked), C] becomes [b, A, C].
        foreach (var character in allCharacters)
        {
          if (character.locked)
          {
            lockCharacter.Add(character);
          }
          else
          {
            unLockCharacter.Add(character);
          }
        }
        lockCharacter.AddRange(unLockCharacter);
        allCharacters = lockCharacter.ToArray();
      }
    }


    // Slices the current page out of the sorted full list with the range set by the user
    // Initialize. The setter already redraws; the UpdateList below covers the case without a full
    // list.
    if (allCharacters != null)
    {
      List<Character> characterList = new List<Character>();

      for (int i = characterCountStart; i < characterCountEnd; i++)
      {
        characterList.Add(allCharacters[i]);
      }
      characters = characterList.ToArray();
    }
    UpdateList();
  }


  /// <summary>
  /// Sorts a copy of the full list when there is one, otherwise of the shown array, and stores it
  /// back. Storing into characters goes through the setter and so redraws. An unknown mode only
  /// logs and leaves the order unchanged.
  /// </summary>
  private void SortStatusMode()
  {
    List<Character> characterList;
    if (allCharacters != null)
    {
      characterList = new List<Character>(allCharacters);
    }
    else
    {
      characterList = new List<Character>(characters);
    }

    switch (statusSortMode)
    {
      case StatusSortMode.Type:
        characterList.Sort(CompareType);
        break;
      case StatusSortMode.Prefectures:
        characterList.Sort(ComparePrefactures);
        break;
      case StatusSortMode.Level:
        characterList.Sort(CompareLevel);
        break;
      case StatusSortMode.Hp:
        characterList.Sort(CompareHp);
        break;
      case StatusSortMode.Attack:
        characterList.Sort(CompareAttack);
        break;
      case StatusSortMode.Defence:
        characterList.Sort(CompareDefence);
        break;
      case StatusSortMode.Move:
        characterList.Sort(CompareMove);
        break;
      case StatusSortMode.Rarity:
        characterList.Sort(CompareRarity);
        break;
      case StatusSortMode.GetOrder:
        characterList.Sort(CompareUserCharacterID);
        break;
      case StatusSortMode.Cost:
        characterList.Sort(CompareCost);
        break;
      default:
        Debug.Log("Dont Declaration Sort Mode");
        break;
    }
    if (allCharacters != null)
    {
      allCharacters = characterList.ToArray();
    }
    else
    {
      characters = characterList.ToArray();
    }
  }

  private void SortOrderMode()
  {
    List<Character> characterList;
    if (allCharacters != null)
    {
      characterList = new List<Character>(allCharacters);
    }
    else
    {
      characterList = new List<Character>(characters);
    }

    // Ascending keeps the comparator order and Descending reverses it. MyPrefectures re-sorts with
    // the player's prefecture first only when the status mode is Prefectures; with any other
    // status mode it leaves the ascending order.
    switch (orderSortMode)
    {
      case OrderSortMode.Ascending:
        // no change
        break;
      case OrderSortMode.Descending:
        characterList.Reverse();
        break;
      case OrderSortMode.MyPrefectures:
        if (statusSortMode == StatusSortMode.Prefectures)
        {
          characterList.Sort(CompareMyPrefactures);
        }
        break;
    }
    if (allCharacters != null)
    {
      allCharacters = characterList.ToArray();
    }
    else
    {
      characters = characterList.ToArray();
    }
  }

  private void SetSortText()
  {
    // A missing status label returns before the order label is written, so the order text appears
    // only when both labels are set.
    if (statusSortLabel == null)
    {
      return;
    }
    switch (statusSortMode)
    {
      case StatusSortMode.Type:
        statusSortLabel.text = Localization.Format("SortStatusType");
        break;
      case StatusSortMode.Prefectures:
        statusSortLabel.text = Localization.Format("SortStatusPrefactures");
        break;
      case StatusSortMode.Level:
        statusSortLabel.text = Localization.Format("SortStatusLevel");
        break;
      case StatusSortMode.Hp:
        statusSortLabel.text = Localization.Format("SortStatusHp");
        break;
      case StatusSortMode.Attack:
        statusSortLabel.text = Localization.Format("SortStatusAttack");
        break;
      case StatusSortMode.Defence:
        statusSortLabel.text = Localization.Format("SortStatusDefence");
        break;
      case StatusSortMode.Move:
        statusSortLabel.text = Localization.Format("SortStatusMove");
        break;
      case StatusSortMode.Rarity:
        statusSortLabel.text = Localization.Format("SortStatusRarity");
        break;
      case StatusSortMode.GetOrder:
        statusSortLabel.text = Localization.Format("SortStatusGetOrder");
        break;
      case StatusSortMode.Cost:
        statusSortLabel.text = Localization.Format("SortStatusCost");
        break;

      default:
        break;
    }

    if (orderSortLabel == null)
    {
      return;
    }
    switch (orderSortMode)
    {
      case OrderSortMode.Ascending:
        orderSortLabel.text = Localization.Format("SortOrderAscending");
        break;
      case OrderSortMode.Descending:
        orderSortLabel.text = Localization.Format("SortOrderDescending");
        break;

      case OrderSortMode.MyPrefectures:
        orderSortLabel.text = Localization.Format("SortOrderMyPrefectures");
        break;
      default:
        break;
    }
  }

  /// <summary>
  /// Static helpers that wrap models into Character objects without touching any of the
  /// controller's list state.
  /// </summary>
  public static Character[] UserCharactersToCharacters(UserCharacterModel[] characterModels)
  {
    List<Character> characterList = new List<Character>();
    foreach (UserCharacterModel characterModel in characterModels)
    {
      characterList.Add(new Character(characterModel));
    }
    return characterList.ToArray();
  }

  public static Character[] MstCharacterEnemyToCharacters(MstCharacterEnemy[] characterModels)
  {
    List<Character> characterList = new List<Character>();
    foreach (MstCharacterEnemy characterModel in characterModels)
    {
      characterList.Add(new Character(characterModel));
    }

    return characterList.ToArray();
  }



  static int CompareID(Character left, Character right)
  {
    // Nulls sort after non-null entries, and a higher mstId comes first; this is the last
    // tie-break under CompareType.
    if (left == null) { return 1; } else if (right == null) { return -1; }

    if (left.mstId > right.mstId) { return -1; } else if (left.mstId < right.mstId) { return 1; }

    return 0;
  }

  static int LastCompareType(Character left, Character right)
  {
    if (left == null) { return 1; } else if (right == null) { return -1; }

    // Higher numeric character type first.
    if ((int)left.mstCharacterType.characterType > (int)right.mstCharacterType.characterType) { return -1; } else if ((int)left.mstCharacterType.characterType < (int)right.mstCharacterType.characterType) { return 1; }

    return 0;
  }

  static int LastComparePrefactures(Character left, Character right)
  {
    if (left == null) { return 1; } else if (right == null) { return -1; }

    // Higher prefecture id first: with left 13 and right 27 this returns 1, so 27 comes before 13.
    if (left.mstPrefecture.id > right.mstPrefecture.id) { return -1; } else if (left.mstPrefecture.id < right.mstPrefecture.id) { return 1; }

    return 0;
  }

  // Compare Sort
  static int CompareType(Character left, Character right)
  {
    // Chain of type, then prefecture, then mstId, each highest first; it returns 0 only when all
    // three match.
    int comapareType = LastCompareType(left, right);
    if (comapareType != 0)
      return comapareType;

    int comaparePrefactures = LastComparePrefactures(left, right);
    if (comaparePrefactures != 0)
      return comaparePrefactures;

    return CompareID(left, right);
  }

  static int ComparePrefactures(Character left, Character right)
  {
    // Prefecture first, then the full CompareType chain; the prefecture step repeated inside
    // CompareType then yields 0.
    int comparePrefactures = LastComparePrefactures(left, right);
    if (comparePrefactures != 0)
      return comparePrefactures;

    return CompareType(left, right);
  }

  static int CompareMyPrefactures(Character left, Character right)
  {
    if (left == null) { return 1; } else if (right == null) { return -1; }
    // Reads the player's prefecture from the game controller singleton on every comparison; when
    // it is null, or both characters share a prefecture, the plain prefecture order decides.
    int? myPrefectureID = SingletonMonoBehaviour<GameController>.Instance.user.mst_prefecture_id;

    if (left.mstPrefecture.id == right.mstPrefecture.id || myPrefectureID == null)
    {
      return ComparePrefactures(left, right);
    }

    // A character from the player's prefecture goes ahead of any other: if the player's prefecture
    // is 13, 13 sorts before 47 although 47 is higher.
    if (left.mstPrefecture.id == myPrefectureID)
    {
      return -1;
    }
    else if (right.mstPrefecture.id == myPrefectureID)
    {
      return 1;
    }

    return ComparePrefactures(left, right);
  }

  static int CompareLevel(Character left, Character right)
  {
    if (left == null) { return 1; } else if (right == null) { return -1; }

    // The stat comparators sort the lowest value first and fall back to CompareType on ties; the
    // Descending order mode reverses this so the highest comes first.
    if (left.level < right.level) { return -1; } else if (left.level > right.level) { return 1; }

    return CompareType(left, right);
  }

  static int CompareHp(Character left, Character right)
  {
    if (left == null) { return 1; } else if (right == null) { return -1; }

    if (left.maxHp < right.maxHp) { return -1; } else if (left.maxHp > right.maxHp) { return 1; }

    return CompareType(left, right);
  }

  static int CompareAttack(Character left, Character right)
  {
    if (left == null) { return 1; } else if (right == null) { return -1; }

    if (left.attack < right.attack) { return -1; } else if (left.attack > right.attack) { return 1; }

    return CompareType(left, right);
  }

  static int CompareDefence(Character left, Character right)
  {
    if (left == null) { return 1; } else if (right == null) { return -1; }

    if (left.defense < right.defense) { return -1; } else if (left.defense > right.defense) { return 1; }

    return CompareType(left, right);
  }

  static int CompareMove(Character left, Character right)
  {
    if (left == null) { return 1; } else if (right == null) { return -1; }

    if (left.move < right.move) { return -1; } else if (left.move > right.move) { return 1; }

    return CompareType(left, right);
  }

  static int CompareRarity(Character left, Character right)
  {
    if (left == null) { return 1; } else if (right == null) { return -1; }

    // When either side has no rarity data, as with enemy characters, the star step is skipped and
    // the type chain decides.
    if (left.mstCharacterRare == null || right.mstCharacterRare == null)
    {
      // 敵キャラクター(MstCharacterEnemy)の場合はRatityがないので除外
      return CompareType(left, right);
    }

    if (left.mstCharacterRare.star < right.mstCharacterRare.star) { return -1; } else if (left.mstCharacterRare.star > right.mstCharacterRare.star) { return 1; }

    return CompareType(left, right);
  }

  static int CompareUserCharacterID(Character left, Character right)
  {
    if (left == null) { return 1; } else if (right == null) { return -1; }

    // Orders by user character id, lowest first; it dereferences userCharacterModel, so it works
    // only on user data.
    if (left.userCharacterModel.id < right.userCharacterModel.id) { return -1; } else if (left.userCharacterModel.id > right.userCharacterModel.id) { return 1; }

    return CompareType(left, right);
  }

  static int CompareCost(Character left, Character right)
  {
    if (left == null) { return 1; } else if (right == null) { return -1; }

    if (left.cost < right.cost) { return -1; } else if (left.cost > right.cost) { return 1; }

    return CompareType(left, right);
  }
}
