/*
 * Shows stage first-clear rewards and then area-complete rewards one page at a time, and hands
 * control to the next result screen when none remain. Initialize copies the reward arrays into two
 * lists, looks up the stage and its area, and shows the first page. Each OnTapView either pops and
 * shows the next reward or, when both lists are empty, opens the character event reward view or
 * the quest result view through guiController and removes itself. Each page fills one of two
 * panels with an icon, a name-and-count label and a message naming the stage or area.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using System.Linq;

/// <summary>
/// 初回クリア報酬を表示するViewです。
/// </summary>
public class FirstClearRewardView : NavigationView
{
    #region Variables

    /// <summary>
    /// Must be assigned before the last tap, since TryNextPage calls it to choose and open the
    /// following screen.
    /// </summary>
    public ResultSceneGUIController guiController;

    /// <summary>ステージ初回クリア報酬閲覧画面</summary>
    [SerializeField]
    private GameObject stageFirstClearRewardView;

    /// <summary>ステージ初回クリア報酬 - 報酬アイテムアイコン</summary>
    [SerializeField]
    private IconSlot sfRewardItemIcon;

    /// <summary>ステージ初回クリア報酬 - 報酬アイテムラベル</summary>
    [SerializeField]
    private UILabel sfRewardCountLabel;

    /// <summary>ステージ初回クリア報酬 - 報酬メッセージラベル</summary>
    [SerializeField]
    private UILabel sfRewardMessageLabel;

    /// <summary>エリア全クリア報酬閲覧画面</summary>
    [SerializeField]
    private GameObject areaCompleteRewardView;

    /// <summary>エリア全クリア報酬 - 報酬アイテムアイコン</summary>
    [SerializeField]
    private IconSlot acRewardItemIcon;

    /// <summary>エリア全クリア報酬 - 報酬アイテムラベル</summary>
    [SerializeField]
    private UILabel acRewardCountLabel;

    /// <summary>エリア全クリア報酬 - 報酬メッセージラベル</summary>
    [SerializeField]
    private UILabel acRewardMessageLabel;


    /// <summary>
    /// Looked up once in Initialize; its name fills the first-clear message on every stage page.
    /// </summary>
    private MstStage mstStage;

    /// <summary>
    /// Stays null when the stage has no area id, in which case area pages keep whatever message
    /// text the label already had.
    /// </summary>
    private MstStageArea mstStageArea;

    /// <summary>
    /// Rewards still to show; NextRewardView removes from the front, so the order follows the array
    /// passed to Initialize.
    /// </summary>
    private List<MstStageFirstClearReward> mstStageFirstClearRewards = new List<MstStageFirstClearReward>();

    private List<MstStageAreaCompleteReward> mstStageAreaCompleteRewards = new List<MstStageAreaCompleteReward>();

    #endregion

    #region Public Methods

    /// <summary>
    /// 引数をもとに初期化を行います
    /// </summary>
    /// <param name="_mstStageFirstClearRewards">ステージ初回クリア報酬</param>
    public void Initialize(MstStageFirstClearReward[] _mstStageFirstClearRewards, int stageID, MstStageAreaCompleteReward[] _mstStageAreaCompleteRewards)
    {
        // ステージマスタ情報を取得
        mstStage = MstStage.FindByID(stageID);
        // エリアマスタ情報を取得
        if ( mstStage.mst_stage_area_id != null )
        {
            // The nullable area id is cast only after the null check, so stages without an area
            // skip the lookup.
            mstStageArea = MstStageArea.FindByID((int)mstStage.mst_stage_area_id);
        }

        // ステージ初回クリア報酬Viewの生成
        if (_mstStageFirstClearRewards != null && _mstStageFirstClearRewards.Length > 0)
        {
            // A null or empty array leaves the field as the empty list created at its declaration,
            // so RewardsEmpty never sees null.
            mstStageFirstClearRewards = new List<MstStageFirstClearReward>(_mstStageFirstClearRewards);
        }

        // エリア全クリア報酬Viewの生成
        if (_mstStageAreaCompleteRewards != null && _mstStageAreaCompleteRewards.Length > 0)
        {
            mstStageAreaCompleteRewards = new List<MstStageAreaCompleteReward>(_mstStageAreaCompleteRewards);
        }

        // Shows the first reward right away; if both lists are empty, both panels are hidden and
        // the first tap moves on to the next screen.
        NextRewardView();
    }

    public void OnTapView()
    {
        // Each tap advances one page; the page shown by the final pop stays visible until one more
        // tap finds both lists empty.
        TryNextPage();
    }

    #endregion

    #region Private Methods

    // 次ページを見れるかどうか試みる、見られない場合はViewを削除して報酬画面に進む
    void TryNextPage()
    {
        // Example with two stage rewards and one area reward: Initialize shows stage reward 1, the
        // next taps show stage reward 2 and area reward 1, and the fourth tap reaches this branch.
        if (RewardsEmpty())
        {
            if (guiController.IsExistCharacterEventReward() == true)
            {
                // Character event rewards take precedence over the quest result view; both
                // arguments are passed as null.
                guiController.ShowCharacterEventRewardView(null,null);
            }
            else
            {
                guiController.ShowQuestResultView();
            }

            Remove();
            return;
        }

        NextRewardView();
    }

    // 次に獲得した報酬が入っているビュー（FstCR or ApCCR）を有効にし、報酬表示を行う
    void NextRewardView()
    {
        // 全部非表示にする。
        stageFirstClearRewardView.SetActive(false);
        // Both panels are hidden first so that at most one is active; when nothing remains,
        // neither is shown.
        areaCompleteRewardView.SetActive(false);

        // ステージクリア報酬がまだあったら表示する
        if ((mstStageFirstClearRewards != null) && (mstStageFirstClearRewards.Count > 0))
        {
            MstStageFirstClearReward reward = mstStageFirstClearRewards[0];
            // Popping before display means RewardsEmpty reflects only what is left after the
            // current page.
            mstStageFirstClearRewards.RemoveAt(0);

            UpdateFirstStageClearRewardView(reward);

            return;
        }

        // エリア全クリア報酬がまだあったら表示する
        if ((mstStageAreaCompleteRewards != null) && (mstStageAreaCompleteRewards.Count > 0))
        {
            MstStageAreaCompleteReward reward = mstStageAreaCompleteRewards[0];
            mstStageAreaCompleteRewards.RemoveAt(0);

            UpdateAreaCompleteRewardView(reward);

            return;
        }
    }

    // ステージクリア報酬の受け取りview
    void UpdateFirstStageClearRewardView(MstStageFirstClearReward reward)
    {
        stageFirstClearRewardView.SetActive(true);

        // テキストの設定
        if ( mstStage != null )
        {
            // Skipped when the stage was not found, leaving the label's previous text.
            sfRewardMessageLabel.text = Localization.Format(LocalizationKey.StageFirstClearStageName, mstStage.name);
        }

        // 報酬アイテム等の設定
        if (reward.mst_character_id != null)
        {
            // Only the first non-null of character id, item id, zeni and diamond is used, so a
            // reward carrying several shows the character.
            MstCharacter mstCharacter = MstCharacter.FindByID((int)reward.mst_character_id);
            if (mstCharacter != null)
            {
                // キャラクターアイコン設定
                // ユーザーキャラクターオブジェクトを作ってステータス計算した後Characterをnewする
                UserCharacterModel userCharacter = UserCharacterModel.CreateCharacterForMstCharacter (mstCharacter);
                // キャラレベル指定がある場合
                if ( reward.character_level != null )
                {
                    // The level override is applied to userCharacter before it is passed to the
                    // Character constructor below.
                    userCharacter.level = (int)reward.character_level;
                }
                sfRewardItemIcon.iconType = IconSlot.IconType.Character;
                sfRewardItemIcon.character = new Character (userCharacter);
            }
            else
            {
                // An unknown character id hides the icon; the label below still shows the count.
                sfRewardItemIcon.gameObject.SetActive(false);
            }

            // With a count of 3 the label reads the name followed by "x3", with no space between.
            if (reward.count != null)
            {
                // The count label uses an empty name when the lookup above returned null.
                sfRewardCountLabel.text = (mstCharacter != null ? mstCharacter.name : string.Empty) + "x" + reward.count;
            }
            else
            {
                sfRewardCountLabel.text = (mstCharacter != null ? mstCharacter.name : string.Empty);
            }
        }
        else if (reward.mst_item_id != null)
        {
            MstItem mstItem = MstItem.FindByID((int)reward.mst_item_id);
            if (mstItem != null)
            {
                sfRewardItemIcon.iconType = IconSlot.IconType.Item;
                sfRewardItemIcon.item = mstItem;
            }
            else
            {
                sfRewardItemIcon.gameObject.SetActive(false);
            }

            if (reward.count != null)
            {
                // Example: count 10 on a found item gives the item name followed by "x10"; a null
                // count gives the name alone.
                sfRewardCountLabel.text = (mstItem != null ? mstItem.name : string.Empty) + "x" + reward.count;
            }
            else
            {
                sfRewardCountLabel.text = (mstItem != null ? mstItem.name : string.Empty);
            }
        }
        else if (reward.zeni != null)
        {
            sfRewardItemIcon.iconType = IconSlot.IconType.Zeni;
            // Zeni and diamond rewards have no master lookup; the label is the localized currency
            // name, "x" and the amount.
            sfRewardCountLabel.text = Localization.Format(LocalizationKey.Zeni) + "x" + reward.zeni;
        }
        else if (reward.diamond != null)
        {
            sfRewardItemIcon.iconType = IconSlot.IconType.Diamond;
            sfRewardCountLabel.text = Localization.Format(LocalizationKey.Diamond) + "x" + reward.diamond;
        }
    }


    // エリア全クリア報酬の受け取りview
    void UpdateAreaCompleteRewardView(MstStageAreaCompleteReward reward)
    {
        // Mirrors UpdateFirstStageClearRewardView on the area panel; only the message text
        // differs.
        areaCompleteRewardView.SetActive(true);

        // テキストの設定
        if ( mstStageArea != null )
        {
            // The message is formatted with the area's name and lap, and is skipped when the area
            // lookup failed or the stage had no area.
            acRewardMessageLabel.text = Localization.Format(LocalizationKey.AreaCompleteAreaName, mstStageArea.name, mstStageArea.lap);
        }

        // 報酬アイテム等の設定
        if (reward.mst_character_id != null)
        {
            MstCharacter mstCharacter = MstCharacter.FindByID((int)reward.mst_character_id);
            if (mstCharacter != null)
            {
                // キャラクターアイコン設定
                // ユーザーキャラクターオブジェクトを作ってステータス計算した後Characterをnewする
                UserCharacterModel userCharacter = UserCharacterModel.CreateCharacterForMstCharacter (mstCharacter);
                // キャラレベル指定がある場合
                if ( reward.character_level != null )
                {
                    userCharacter.level = (int)reward.character_level;
                }
                acRewardItemIcon.iconType = IconSlot.IconType.Character;
                acRewardItemIcon.character = new Character (userCharacter);
            }
            else
            {
                acRewardItemIcon.gameObject.SetActive(false);
            }

            if (reward.count != null)
            {
                // Same label rule as the stage page: name, "x" and count, or the name alone when
                // count is null.
                acRewardCountLabel.text = (mstCharacter != null ? mstCharacter.name : string.Empty) + "x" + reward.count;
            }
            else
            {
                acRewardCountLabel.text = (mstCharacter != null ? mstCharacter.name : string.Empty);
            }
        }
        else if (reward.mst_item_id != null)
        {
            MstItem mstItem = MstItem.FindByID((int)reward.mst_item_id);
            if (mstItem != null)
            {
                acRewardItemIcon.iconType = IconSlot.IconType.Item;
                acRewardItemIcon.item = mstItem;
            }
            else
            {
                acRewardItemIcon.gameObject.SetActive(false);
            }

            if (reward.count != null)
            {
                acRewardCountLabel.text = (mstItem != null ? mstItem.name : string.Empty) + "x" + reward.count;
            }
            else
            {
                acRewardCountLabel.text = (mstItem != null ? mstItem.name : string.Empty);
            }
        }
        else if (reward.zeni != null)
        {
            acRewardItemIcon.iconType = IconSlot.IconType.Zeni;
            acRewardCountLabel.text = Localization.Format(LocalizationKey.Zeni) + "x" + reward.zeni;
        }
        else if (reward.diamond != null)
        {
            acRewardItemIcon.iconType = IconSlot.IconType.Diamond;
            acRewardCountLabel.text = Localization.Format(LocalizationKey.Diamond) + "x" + reward.diamond;
        }
    }

    // 報酬が残っているかどうか
    private bool RewardsEmpty()
    {
        // Checked only after a page has been popped, so true means nothing is left beyond the page
        // currently on screen.
        return mstStageFirstClearRewards.Count <= 0 && mstStageAreaCompleteRewards.Count <= 0;
    }

    #endregion
}
