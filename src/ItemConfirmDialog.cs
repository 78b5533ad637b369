/*
 * Lists received rewards as cells in a scrolling grid and adds their currency totals to the local
 * user. The List<object> Initialize reads reward-receive and login-reward models and collects
 * characters, item entries and summed zeni, diamond and friend points. It then calls the array
 * overload, which builds one cell per character, one per item and one per nonzero currency total.
 * Soul resonances found on received characters are kept until OK is pressed. OK queues them on
 * GameController and plays their animation in the menu or gacha scene before the dialog is
 * removed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemConfirmDialog : NavigationView {
  /// <summary>
  /// One item entry: the item master and how many were received.
  /// </summary>
  public class ItemData {
    public ItemData(int count, MstItem mstItem) {
      this.count = count;
      this.mstItem = mstItem;
    }
    public int count;
    public MstItem mstItem;
  }

  [SerializeField] private Prefab itemConfirmCellPrefab;
  [SerializeField] private UIGrid uiGrid;
  [SerializeField] private UIScrollView scrollView;

  private const string MENU_SCENE_NAME = "Menu";
  /// <summary>
  /// Set by the caller; OnClickOkButton checks its concrete type to choose between the menu path
  /// and the gacha path.
  /// </summary>
  public SceneGUIController guiController;
  /// <summary>
  /// Only the two-argument Initialize sets this, and the gacha path of OnClickOkButton reads its
  /// Count.
  /// </summary>
  private List<GachaResultModel> gachaResultList;
  /// <summary>
  /// Keeps adding entries across Initialize calls on the same instance.
  /// </summary>
  private List<SoulResonanceModel> soulResonances = new List<SoulResonanceModel>();

  public void Initialize(List<object> modelList, List<GachaResultModel> gachaResultList) {
    this.gachaResultList = gachaResultList;
    Initialize(modelList);
  }

  public void Initialize(List<object> modelList) {
    if (modelList == null) {
      return;
    }
    List<MstCharacter> mstCharactersList = new List<MstCharacter>();
    List<ItemData> items = new List<ItemData>();
    int zeni = 0;
    int diamond = 0;
    int friend_point = 0;
    // Null entries and objects of other types add nothing, because every nullable stays null.
    foreach (object model in modelList) {
      if (model == null) {
        continue;
      }

      int? mstItemId = null;
      int? itemCount = null;
      int? zeniNullable = null;
      int? diamondNullable = null;
      int? friend_pointNullable = null;

      if (model is UserRewardReceiveModel) {
        UserRewardReceiveModel receiveModel = (UserRewardReceiveModel)model;

        // 魂の共鳴の設定
        if (receiveModel.user_characters != null && receiveModel.user_characters.Length > 0) {
          foreach (ReceiveUserCharacter userCharacter in receiveModel.user_characters) {
            if (userCharacter.soul_resonance != null) {
              this.soulResonances.Add(userCharacter.soul_resonance);
            }
          }
        }

        UserRewardReceiveData(receiveModel, mstCharactersList, ref mstItemId, ref itemCount, ref zeniNullable, ref diamondNullable, ref friend_pointNullable);
      }
      else if (model is MstLoginReward) {
        MstLoginReward loginModel = (MstLoginReward)model;

        LoginRewardData(loginModel, mstCharactersList, ref mstItemId, ref itemCount, ref zeniNullable, ref diamondNullable, ref friend_pointNullable);
      }
      // Each model yields only one reward kind, checked in this order: item, zeni, diamond, friend
      // points. A missing item count counts as 1. Example: two models with zeni 100 and 50 add up
      // to a single zeni cell of 150.
      if (mstItemId != null) {
        itemCount = itemCount == null ? 1 : itemCount;
        ItemData itemData = new ItemData(itemCount.Value, MstItem.FindByID(mstItemId.Value));
        items.Add(itemData);
      }
      else if (zeniNullable != null) {
        zeni += zeniNullable.Value;
      }
      else if (diamondNullable != null) {
        diamond += diamondNullable.Value;
      }
      else if (friend_pointNullable != null) {
        friend_point += friend_pointNullable.Value;
      }
    }
    Initialize(mstCharactersList.ToArray(), items.ToArray(), zeni, diamond, friend_point);
  }

  /// <summary>
  /// Characters and items are only displayed, but the zeni, diamond and friend-point totals are
  /// also added to the user here, so each call credits its totals again.
  /// </summary>
  public void Initialize(MstCharacter[] mstCharacters, ItemData[] items, int zeni = 0, int diamond = 0, int friendPoint = 0) {
    if (mstCharacters != null) {
      foreach (MstCharacter mstCharacter in mstCharacters) {
        ItemConfirmCell cell = (ItemConfirmCell)InstantiateView(uiGrid.gameObject, itemConfirmCellPrefab.gameObject);
        cell.SetMstCharacter(mstCharacter);
      }
    }

    if (items != null) {
      foreach (ItemData item in items) {
        ItemConfirmCell cell = (ItemConfirmCell)InstantiateView(uiGrid.gameObject, itemConfirmCellPrefab.gameObject);
        cell.SetMstItem(item.mstItem, item.count);
      }
    }
    if (zeni > 0) {
      ItemConfirmCell cell = (ItemConfirmCell)InstantiateView(uiGrid.gameObject, itemConfirmCellPrefab.gameObject);
      cell.SetZeni(zeni);
      GameController.Instance.user.AddZeni(zeni);
    }
    if (diamond > 0) {
      ItemConfirmCell cell = (ItemConfirmCell)InstantiateView(uiGrid.gameObject, itemConfirmCellPrefab.gameObject);
      cell.SetDiamond(diamond);
      GameController.Instance.user.AddFreeDiamond(diamond);
    }
    if (friendPoint > 0) {
      ItemConfirmCell cell = (ItemConfirmCell)InstantiateView(uiGrid.gameObject, itemConfirmCellPrefab.gameObject);
      cell.SetFriendPoint(friendPoint);
      GameController.Instance.user.AddFriendPoint(friendPoint);
    }

    // Reposition lays out the newly added cells, and ResetPosition moves the scroll view back to
    // its start.
    uiGrid.Reposition();
    scrollView.ResetPosition();
  }

  /// <summary>
  /// Adds the master character of each received character that has a character id, then copies the
  /// model's item, count and currency fields into the caller's nullables.
  /// </summary>
  private void UserRewardReceiveData(UserRewardReceiveModel receiveModel, List<MstCharacter> mstCharacterList, ref int? mstItemId, ref int? itemCount, ref int? zeni, ref int? diamond, ref int? friendPoint) {
    if (receiveModel.user_characters != null) {
      foreach (ReceiveUserCharacter userChar in receiveModel.user_characters) {
        if (userChar.mst_character_id != null) {
          mstCharacterList.Add(userChar.mstCharacter);
        }
      }
    }

    mstItemId = receiveModel.mst_item_id;
    itemCount = receiveModel.item_count;
    zeni = receiveModel.zeni;
    diamond = receiveModel.free_diamond;
    friendPoint = receiveModel.friend_point;
  }

  /// <summary>
  /// count repeats the character that many times, 1 when unset, and is also copied as the item
  /// count, so one value serves both. Example: count 3 with a character id adds that character
  /// three times.
  /// </summary>
  private void LoginRewardData(MstLoginReward loginModel, List<MstCharacter> mstCharacterList, ref int? mstItemId, ref int? itemCount, ref int? zeni, ref int? diamond, ref int? friend_point) {
    if (loginModel.mst_character_id != null) {
      int count = 1;
      if (loginModel.count != null) {
        count = loginModel.count.Value;
      }
      for (int i = 0; i < count; i++) {
        mstCharacterList.Add(MstCharacter.FindByID(loginModel.mst_character_id.Value));
      }
    }

    mstItemId = loginModel.mst_item_id;
    itemCount = loginModel.count;
    zeni = loginModel.zeni;
    diamond = loginModel.diamond;
    friend_point = loginModel.friend_point;
  }

  public void OnClickOkButton() {
    // With no soul resonances queued, the dialog is simply removed.
    if (this.soulResonances.Count > 0) {
      // 魂の共鳴対象ユーザーキャラクター
      GameController.Instance.SetSoulResonanceList(this.soulResonances);

      if (this.guiController is MenuSceneGUIController) {
        MenuSceneGUIController guiController = this.guiController as MenuSceneGUIController;
        Action<ViewController> initialize = (ViewController vc) =>
        {
          SoulResonanceAnimationView view = vc as SoulResonanceAnimationView;
          view.Initialize(GameController.Instance.GetNextSoulResonance(),
            SoulResonanceAnimationView.SceneContext.Menu, 
            this.guiController);
        };

        // On the menu path, the party is flagged for reload and the next view change goes to the
        // soul-resonance animation, which starts with the next queued resonance.
        SingletonMonoBehaviour<MenuController>.Instance.doPartyReload = true;
        guiController.onTransitionView = guiController.ShowSoulResonanceAnimationView;
        guiController.ChangeView(initialize, null, false);
      }
      else if (this.guiController is GachaSceneGUIController) {
        GachaSceneGUIController gachaSceneGuiController = this.guiController as GachaSceneGUIController;

        Action<ViewController> soulResonanceAnimationViewInitialize = (ViewController vc) =>
        {
          SoulResonanceAnimationView view = vc as SoulResonanceAnimationView;
          view.Initialize(GameController.Instance.GetNextSoulResonance(),
            SoulResonanceAnimationView.SceneContext.Gacha,
            this.guiController);
        };

        // Runs after the gacha animation: removes the dialog, then shows the multi-result view if
        // there was more than one gacha result, or loads the Menu scene otherwise.
        Action<ViewController> nextProcess = (ViewController vc) =>
        {
          this.Remove();
          if (this.gachaResultList.Count > 1) {
            this.MultiGachaResult(gachaSceneGuiController);
          }
          else {
            SceneLoader.LoadLevelWithLoadingScene(ItemConfirmDialog.MENU_SCENE_NAME);
          }
        };

        gachaSceneGuiController.ShowSoulResonanceAnimationView(soulResonanceAnimationViewInitialize, nextProcess);
      }
    }

    // Runs on every path, including right after the hand-off to an animation.
    this.Remove();
  }

  /// <summary>
  /// ガチャ結果表示
  /// </summary>
  /// <param name="gachaSceneGuiController"></param>
  private void MultiGachaResult(GachaSceneGUIController gachaSceneGuiController)
  {
    // Closing the multi-result view returns to the Menu scene.
    Action<ViewController> onClose = (ViewController vc) =>
    {
      SceneLoader.LoadLevelWithLoadingScene(ItemConfirmDialog.MENU_SCENE_NAME);
    };

    gachaSceneGuiController.ShowMultiGachaResultView(this.gachaResultList, null, onClose);
  }
}
