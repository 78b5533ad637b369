//
// CampaignLoginSheetDialog.cs
//
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 期間限定ログインボーナス
/// </summary>
public class CampaignLoginSheetDialog : NavigationView
{
    private const int CENTERING_SPACE_OBJ_HEIGHT = 114;    // スクロール端にくるオブジェクト用の空タイルサイズ
    private const int CENTERING_SPACE_OBJ_WIDTH_HEAD = 134;// スクロール端にくるオブジェクト用の空タイルサイズ(本日分の前)
    private const int CENTERING_SPACE_OBJ_WIDTH_LAST = 250;// スクロール端にくるオブジェクト用の空タイルサイズ(本日分の後)
    /// <summary>
    /// These three waits run one after another in GetLoginBonusItemAnimation: 0.5 s before today's
    /// item is looked up, 1.5 s more before its stamp appears, then 1 s before the reward dialog
    /// opens, so the dialog opens about 3 s after the coroutine starts.
    /// </summary>
    private const float ANIMATION_WAIT_SECOND_START = 0.5f;// 起動からアニメーション開始までの秒数
    private const float ANIMATION_WAIT_SECOND_PRESS_STAMP = 1.5f;    // 移動からハンコ押下までの秒数
    private const float ANIMATION_WAIT_SECOND_ANIM_END = 1f;// ハンコ押下からアニメーション終了までの秒数

    /// <summary>
    /// The {0:00} pattern zero-pads to two digits, so 1 gives "01_LoginBonusWidget"; the tomorrow
    /// widget is named with 1 and the last-day or complete widget with 2.
    /// </summary>
    private const string bonusWidgetFormat = "{0:00}_LoginBonusWidget";
    /// <summary>
    /// Filled with the zero-based loop index, so the row for day 1 is named "00_NextDayBonusWidget"
    /// and the row for day 10 is named "09_NextDayBonusWidget".
    /// </summary>
    private const string nextDayBonusWidgetFormat = "{0:00}_NextDayBonusWidget";

    /// <summary>
    /// Passed on to every generated LoginBonusItem and used to open the reward dialog when an item
    /// is tapped or the animation ends.
    /// </summary>
    public MenuSceneGUIController guiController;
    [SerializeField]
    private UIWidget tommorowBonusWidget;
    [SerializeField]
    private UIGrid bonusScrollGrid;
    [SerializeField]
    private Prefab loginBonusItemPrefab;
    [SerializeField]
    private UITable nextDayBonusScrollGrid;
    [SerializeField]
    private Prefab loginNextDayBonusPrefab;
    [SerializeField]
    private UIWidget loginLastDayWidget;
    [SerializeField]
    private UIWidget loginCompleteWidget;
    [SerializeField]
    private UIWidget pageTitleWidget;
    [SerializeField]
    private Transform closeCollider;
    [SerializeField]
    private UITable loginBonusScrollListTable;
    [SerializeField]
    private UILabel lastItemTitleLabel;
    [SerializeField]
    private LoginBonusItem lastItemIconBox;
    [SerializeField]
    private UILabel lastItemNameLabel;
    [SerializeField]
    private UIWidget lastItemCharacterWidget;
    [SerializeField]
    private UILabel lastItemCharacterNameLabel;
    [SerializeField]
    private UISprite[] lastItemCharacterRarity;
    [SerializeField]
    private UIButton closeButton;

    /// <summary>
    /// Index i holds the item for day i + 1, so the animation finds today's item at index dayCount
    /// - 1.
    /// </summary>
    private List<GameObject> bonusItemList = new List<GameObject>();

    /// <summary>
    /// Decides both the stamp rule in CanStampActive and whether the stamp animation runs at all.
    /// </summary>
    private bool fromTitle = false;
    /// <summary>
    /// While true, OnClickItemAction ignores taps; it is cleared only by the close callback of the
    /// dialog opened in ShowLoginBonusConfirmDialog.
    /// </summary>
    private bool isShowingAnimation = false;
    /// <summary>
    /// Its day becomes dayCount and its mst_campaign_id is the key for every reward lookup in this
    /// class.
    /// </summary>
    private MstCampaignLogins todayMstLogin = null;
    /// <summary>
    /// The whole mstCampaignLogins table; its Length is the day count of the sheet, and the last
    /// day's rewards are looked up with that Length.
    /// </summary>
    private MstCampaignLogins[] loginSheetData;
    /// <summary>
    /// Counts every row of the table; loops treat index i as day i + 1.
    /// </summary>
    private int itemCount = 0;
    /// <summary>
    /// 1-based login day for today, e.g. 3 on the third day.
    /// </summary>
    private int dayCount = 0;

    /// <summary>
    /// GetLoginBonusData must run before the two widget builders, because they read itemCount,
    /// dayCount and todayMstLogin that it fills.
    /// </summary>
    public void Initialize(bool fromTitle)
    {
        // パラメータが存在しなければ
        if (!SingletonMonoBehaviour<GameController>.Instance.user.mst_campaign_login_id.HasValue)
        {
            return;
        }

        this.fromTitle = fromTitle;
        // Set at once when opened from the title, so taps are ignored during the 0.5 s before the
        // coroutine sets the flag itself.
        this.isShowingAnimation = fromTitle;

        if (fromTitle)
        {
            // タイトルは表示しない
            this.pageTitleWidget.gameObject.SetActive(false);

            // クローズコライダーは非アクティブにして、メニューシーンまで戻るようにする
            this.closeCollider.gameObject.SetActive(false);

            // スクロールリストViewの表示領域を、画面いっぱいまで拡大する
            UIPanel panel = GetComponent<UIPanel>();
            // Top edge follows the anchor target's top (relative 1) and bottom edge its bottom
            // (relative 0), each with an absolute offset of 100.
            if (panel != null)
            {
                panel.topAnchor.relative = 1.0f;

                panel.topAnchor.absolute = 100;

                panel.bottomAnchor.relative = 0.0f;

                panel.bottomAnchor.absolute = 100;
            }

            // 閉じるボタンを表示する
            this.closeButton.gameObject.SetActive(true);
        }

        // 全ログインボーナスの配置
        GetLoginBonusData();
        // The top builder also starts the stamp animation when fromTitle is set; the bottom
        // builder fills the tomorrow area, the per-day rows and the remaining-days area.
        TopWidgetsInitialize();
        BottomWidgetsInitialize();
    }

    /// <summary>
    /// ログインボーナスのデータを取得
    /// </summary>
    private void GetLoginBonusData()
    {
        // パラメータが存在しなければ
        if (!SingletonMonoBehaviour<GameController>.Instance.user.mst_campaign_login_id.HasValue)
        {
            return;
        }

        // 有効な期間内ログを取得
        this.todayMstLogin = MstCampaignLogins.FindById(SingletonMonoBehaviour<GameController>.Instance.user.mst_campaign_login_id.Value);
        // With no matching master row, itemCount and dayCount stay 0; the later steps then build
        // no items, and BottomWidgetsInitialize reads todayMstLogin only when it is set.
        if (this.todayMstLogin == null) 
        {
            return;
        }

        // ログインボーナスリストの取得
        this.loginSheetData = Mst.Instance.mstCampaignLogins;

        // 全ログインボーナス数
        this.itemCount = this.loginSheetData.Length;

        // 本日のログイン日数
        this.dayCount = this.todayMstLogin.day;
    }

    /// <summary>
    /// 上部のウィジェット群を初期化する
    /// </summary>
    private void TopWidgetsInitialize()
    {
        // パラメータが存在しなければ
        if (!SingletonMonoBehaviour<GameController>.Instance.user.mst_campaign_login_id.HasValue)
        {
            return;
        }

        // 全ログインボーナス数分、ログインボーナスアイテムを生成
        for (int i = 0; i < this.itemCount; i++)
        {
            // InstantiateView places the prefab under the grid; if the result is not a
            // LoginBonusItem, the cast yields null and the exception stops the build.
            LoginBonusItem loginBonusItem = InstantiateView(this.bonusScrollGrid.gameObject, this.loginBonusItemPrefab.gameObject) as LoginBonusItem;
            if (loginBonusItem == null)
            {
                throw new UnityException("LonginBonusItemPrefab is Null");
            }

            // 報酬情報を取得し設定しておく
            MstCampaignLoginRewards[] mstCampaignLoginRewards = MstCampaignLoginRewards.FindAllByBonusDay(this.todayMstLogin.mst_campaign_id, i + 1);

            // 初期化処理
            loginBonusItem.Initialize_Campaign(mstCampaignLoginRewards);

            // ハンコ表示可能なものはすべて押しておく。
            if (CanStampActive(i))
            {
                // Only days that pass CanStampActive get a stamp here; when opened from the title,
                // today's stamp stays hidden until the coroutine shows it.
                loginBonusItem.StampSetActive(true);
                loginBonusItem.SetStampAnimationState(this.fromTitle, true);
            }
            else
            {
                loginBonusItem.StampSetActive(false);
            }

            // The lambda captures this pass's own array, so each item opens the rewards for its
            // own day.
            loginBonusItem.onClickItem = () => OnClickItemAction(mstCampaignLoginRewards);

            loginBonusItem.guiController = this.guiController;
            // The GameObject is kept so the animation can reach today's item by index.
            this.bonusItemList.Add(loginBonusItem.gameObject);
        }

        // アイテム並べ替え
        this.bonusScrollGrid.Reposition();

        // When opened from the menu, today's stamp is already shown by CanStampActive, so no
        // animation is needed.
        if(!this.fromTitle)
        {
            // タイトルからの起動でない場合は、アニメーションをスタートしない
            return;
        }

        // アニメーションを開始
        StartCoroutine(GetLoginBonusItemAnimation());
    }

    /// <summary>
    /// 下部のウィジェット群を初期化する
    /// </summary>
    private void BottomWidgetsInitialize()
    {
        // パラメータが存在しなければ
        if (!SingletonMonoBehaviour<GameController>.Instance.user.mst_campaign_login_id.HasValue)
        {
            return;
        }

        // [明日のボーナス]エリアウィジェットがアニメーションさせられるよう名前をセット
        this.tommorowBonusWidget.gameObject.name = string.Format(bonusWidgetFormat, 1);

        // 期間限定ログイン最終日の場合は、[明日のボーナス]エリアをなくす。
        if (this.dayCount >= this.itemCount)
        {
                // On the last day, e.g. day 7 of 7, there is no next day, so the area is hidden.
                // If todayMstLogin was null, both counts are 0 and this branch is taken, so the
                // else branch, which reads todayMstLogin, is not reached.
                this.tommorowBonusWidget.gameObject.SetActive(false);
        }
        else
        {
            // 報酬情報を取得し設定しておく
            MstCampaignLoginRewards[] mstCampaignLoginRewards = MstCampaignLoginRewards.FindAllByBonusDay(this.todayMstLogin.mst_campaign_id, this.dayCount + 1);

            // 中身を設定していく
            LoginNextDayBonusItem loginNextDayBonusItem = this.tommorowBonusWidget.GetComponent<LoginNextDayBonusItem>();
            if (loginNextDayBonusItem != null)
            {
                // Filled with tomorrow's rewards, day dayCount + 1, with 0 and false as its other
                // two arguments.
                loginNextDayBonusItem.Initialize_Campaign(mstCampaignLoginRewards, 0, false);
            }
        }

        // スライダー(Scroll View)セットアップ
        int id = (this.todayMstLogin != null) ? this.todayMstLogin.mst_campaign_id : 0;
        // One row per day; the third argument is true for days up to today, e.g. with dayCount 3,
        // days 1 to 3 get true and later days false.
        for (int i = 0; i < this.itemCount; i++)
        {
            GameObject obj = NGUITools.AddChild(this.nextDayBonusScrollGrid.gameObject, this.loginNextDayBonusPrefab.gameObject);
            LoginNextDayBonusItem item = obj.GetComponent<LoginNextDayBonusItem>();

            // 報酬情報を取得し設定しておく
            MstCampaignLoginRewards[] mstCampaignLoginRewards = MstCampaignLoginRewards.FindAllByBonusDay(id, i + 1);

            if (item != null)
            {
                item.Initialize_Campaign(mstCampaignLoginRewards, i + 1, ((i + 1) <= this.dayCount));
                // The row is renamed only when the LoginNextDayBonusItem component exists.
                obj.name = string.Format(nextDayBonusWidgetFormat, i);
            }
        }

        // スライダー単独で生成される部分を初期化
        LastWidgetsInitialize();

        // The grid is repositioned before the outer table, so the table lays out using the grid's
        // final size.
        this.nextDayBonusScrollGrid.Reposition();

        // リスト全体の並べ替え
        this.loginBonusScrollListTable.Reposition();
    }

    /// <summary>
    /// 下部のウィジェットのうち、スライダー単独で生成される部分を初期化する
    /// </summary>
    private void LastWidgetsInitialize()
    {
        // 残りログイン日数を計算し、表示できるだけ表示
        int lastCount = this.itemCount - this.dayCount;
        // Example: itemCount 7 and dayCount 5 give 2 days left; 0 or less shows the complete
        // widget. With a null todayMstLogin both counts are 0, so the else branch that reads it is
        // never reached.
        if (lastCount <= 0) 
        {
            this.loginLastDayWidget.gameObject.SetActive(false);
            this.loginCompleteWidget.gameObject.SetActive(true);

            //オブジェクト名アニメーション用（[01]番に配置されているウィジェットとアニメーションさせたいので名前をセット）
            this.loginCompleteWidget.gameObject.name = string.Format(bonusWidgetFormat, 2);
        }
        else 
        {
            // オブジェクト名アニメーション用（本ボタン押下でアニメーションさせられるよう名前をセット）
            this.loginLastDayWidget.gameObject.name = string.Format(bonusWidgetFormat, 2);

            this.loginLastDayWidget.gameObject.SetActive(true);
            this.loginCompleteWidget.gameObject.SetActive(false);

            // The label is formatted with the number of days left.
            this.lastItemTitleLabel.text = Localization.Format(LocalizationKey.LoginBonusLastItemGuid, lastCount);

            // 最終日のログインボーナスのデータを取得し格納しておく
            MstCampaignLoginRewards[] lastDayReward = MstCampaignLoginRewards.FindAllByBonusDay(this.todayMstLogin.mst_campaign_id, loginSheetData.Length);

            // The icon box shows the final day's rewards, and tapping it opens them through the
            // same handler as the sheet items.
            this.lastItemIconBox.Initialize_Campaign(lastDayReward);
            this.lastItemIconBox.onClickItem = () => OnClickItemAction(lastDayReward);
            this.SetLastItemName(lastDayReward);
        }

    }

    /// <summary>
    /// 下部のウィジェットのうち、スライダー単独で生成される部分（[残り日数]）で使う、「アイテム名を書いたラベル or キャラクター」を有効化する
    /// </summary>
    private void SetLastItemName(MstCampaignLoginRewards[] lastReward)
    {
        // キャラクター情報のみ先に取得しておく
        if (lastReward[0].mst_character_id.HasValue)
        {
            // キャラクター処理
            this.lastItemCharacterWidget.gameObject.SetActive(true);
            // Only the first reward row decides what is shown: a character takes precedence, then
            // diamonds, then an item, then friend points, then zeni; if none is set, the label
            // keeps its current text.
            this.lastItemNameLabel.gameObject.SetActive(false);

            int characterId = lastReward[0].mst_character_id.Value;
            Character chara = new Character(MstCharacter.FindByID(characterId));

            if (chara != null)
            {
                // キャラクターのレアリティ表示を処理
                for (int i = 0; i < this.lastItemCharacterRarity.Length; i++)
                {
                    // Sprites with an index below the rarity are shown, e.g. rarity 3 lights
                    // indices 0 to 2 and hides the rest.
                    if (i < chara.rarity)
                    {
                        lastItemCharacterRarity[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        lastItemCharacterRarity[i].gameObject.SetActive(false);
                    }
                }

                // キャラクターの名前と数を書いたラベルを更新
                this.lastItemCharacterNameLabel.text = Localization.Format(LocalizationKey.MultiItemsContent, chara.name, lastReward[0].count.Value);
            }
        }
        else
        {
            // キャラクター以外の場合は、キャラクターウィジェットを非アクティブに
            this.lastItemCharacterWidget.gameObject.SetActive(false);
            // The name label is shown here and given text by the first matching reward kind below.
            this.lastItemNameLabel.gameObject.SetActive(true);

            // それぞれの処理
            if (lastReward[0].diamond.HasValue) 
            {
                // ダイヤ処理
                this.lastItemNameLabel.text = Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.Diamond), lastReward[0].diamond.Value);
            }
            else if (lastReward[0].mst_item_id.HasValue) 
            {
                // アイテム処理
                int itemId = lastReward[0].mst_item_id.Value;
                // The item name comes from the MstItem master row, and the count comes from the
                // reward's count field.
                MstItem item = MstItem.FindByID(itemId);
                this.lastItemNameLabel.text = Localization.Format(LocalizationKey.MultiItemsContent, item.name, lastReward[0].count.Value);
            }
            else if (lastReward[0].friend_point.HasValue) 
            {
                // Friend points and zeni pass the nullable value itself to the formatter, while
                // the diamond branch passes .Value.
                this.lastItemNameLabel.text = Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.FriendPoint), lastReward[0].friend_point);
            }
            else if (lastReward[0].zeni.HasValue) 
            {
                this.lastItemNameLabel.text = Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.Zeni), lastReward[0].zeni);
            }
        }
    }

    /// <summary>
    /// ログインボーナス差し込みアニメーション
    /// </summary>
    public IEnumerator GetLoginBonusItemAnimation()
    {
        // Set again here so the flag also holds when the coroutine is started without Initialize.
        this.isShowingAnimation = true;

        // 起動から本日分アイテムの移動開始地点へ向かうまでの待機
        yield return new WaitForSeconds(ANIMATION_WAIT_SECOND_START);

        // dayCount is 1-based, so day 3 reads index 2; this assumes the list holds at least
        // dayCount items.
        GameObject bonusItem = this.bonusItemList[this.dayCount - 1];

        // スクロールが吸い付くスクリプトをつける
        UICenterOnChild center = bonusItem.AddComponent<UICenterOnChild>();

        // 本日分LoginBonusItemコンポーネント
        LoginBonusItem item = bonusItem.GetComponent<LoginBonusItem>();


        // スクロール開始から、スタンプが押されるまでの待機
        yield return new WaitForSeconds(ANIMATION_WAIT_SECOND_PRESS_STAMP);

        // ハンコを表示する（今まで非表示にしていたハンコを表示する）
        item.StampSetActive(true);
        // Today's stamp was left hidden by CanStampActive when opened from the title; it is shown
        // now, 1.5 s after the centering component is added.
        item.SetStampAnimationState(this.fromTitle, false);

        // スクロールビューがアイテムを吸い付かせる処理を一時停区させる
        center.enabled = false;

        // スタンプが押されてから、ダイアログが表示されるまでの待機
        yield return new WaitForSeconds(ANIMATION_WAIT_SECOND_ANIM_END);

        // ログインボーナスをもらうダイアログを表示する
        ShowLoginBonusConfirmDialog();

        // Waits one more frame, then the coroutine ends.
        yield return 0;
    }

    /// <summary>
    /// ログインボーナスをもらうダイアログを表示する
    /// </summary>
    private void ShowLoginBonusConfirmDialog()
    {
        // 報酬情報を取得し設定しておく
        MstCampaignLoginRewards[] rewards = MstCampaignLoginRewards.FindAllByBonusDay(this.todayMstLogin.mst_campaign_id, this.dayCount);

        // Before the dialog shows, it is filled with today's rewards, looked up for day dayCount.
        Action<ViewController> action1 = (vc) =>
        {
            LoginBonusRewardDialog loginBonusDialog = vc as LoginBonusRewardDialog;
            loginBonusDialog.Initialize_Campaign(rewards);
        };

        // Closing the dialog clears isShowingAnimation, which re-enables item taps, and destroys
        // the dialog.
        Action<ViewController> action2 = (vc) =>
        {
            this.isShowingAnimation = false;

            Destroy(vc.gameObject);
        };

        // Called as the last step of the animation, after the stamp has been shown.
        this.guiController.ShowLoginBonusRewardDialog(action1, action2);
    }

    #region 自分

    /// <summary>
    /// 期間限定ログインのハンコ表示可否状態
    /// </summary>
    private bool CanStampActive(int day)
    {
        // day is the zero-based index. With dayCount 3, opening from the menu stamps indices 0 to
        // 2, and opening from the title stamps 0 and 1, leaving index 2 for the animation.
        if (!this.fromTitle && day <= this.dayCount - 1)
        {
            // メニューからの起動で、[本日分以前(本日含む)]のものは、ハンコを表示させておく
            return true;
        }

        if (this.fromTitle && day < this.dayCount - 1)
        {
            // タイトルからの起動で、[本日分より前]のものは、ハンコを表示させておく
            return true;
        }

        // それ以外は"ハンコ非アクティブな状態"にしておき、
        // タイトルからの起動時はアニメーションで本日分を押す。

        return false;
    }

    #endregion

    #region 自分

    /// <summary>
    /// 押したLoginBonusItemのアクション
    /// </summary>
    private void OnClickItemAction(MstCampaignLoginRewards[] mstCampaignLoginRewards)
    {
        // Taps are ignored until the animation's reward dialog has been closed.
        if (this.isShowingAnimation)
        {
            return;
        }

        // Fills the dialog with the tapped day's rewards before it appears.
        Action<ViewController> beforeAction = (vc) =>
        {
            LoginBonusRewardDialog loginBonusDialog = vc as LoginBonusRewardDialog;
            loginBonusDialog.Initialize_Campaign(mstCampaignLoginRewards);
        };

        // Closing the dialog destroys it; unlike the animation path, the flag is not changed here.
        Action<ViewController> afterAction = (vc) =>
        {
            Destroy(vc.gameObject);
        };

        // The same dialog call as the animation uses, but with the tapped day's rewards.
        this.guiController.ShowLoginBonusRewardDialog(beforeAction, afterAction);
    }

    #endregion
}
