/*
 * Builds the login bonus sheet dialog. It looks up today's login record from the user's
 * mst_login_id and works out which sheet and day to show. It then fills an upper grid with one
 * stamped or unstamped item per day, and a lower area with tomorrow's reward, a per-day list and
 * the sheet's final reward. Initialize must run first, because every later step reads the
 * fromTitle, itemCount, dayCount and sheet fields it sets. When the dialog opens from the title
 * screen, it also animates today's stamp and then shows a reward dialog. Item taps are ignored
 * until that dialog closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoginSheetDialog : NavigationView
{
    private const int CENTERING_SPACE_OBJ_HEIGHT = 114; // ※インスペクタのHEIGHT_1 と同等のもの
    private const int CENTERING_SPACE_OBJ_WIDTH_HEAD = 134; //最上部スペースのサイズ
    private const int CENTERING_SPACE_OBJ_WIDTH_LAST = 250; //最上部スペースのサイズ
    /// <summary>
    /// The three ANIMATION_WAIT values are the pauses in GetLoginBonusItemAnimation, in order:
    /// before waiting for the stamp, before the stamp plays, and before the reward dialog opens.
    /// That is 3 seconds in all.
    /// </summary>
    private const float ANIMATION_WAIT_SECOND_START = 0.5f; // アニメーション開始から待機時間
    private const float ANIMATION_WAIT_SECOND_PRESS_STAMP = 1.5f; // スタンプアニメーション再生までの待機時間
    private const float ANIMATION_WAIT_SECOND_ANIM_END = 1f; // 演出終了処理を行うまでの待機時間

    // Widget(GameObject)の名前フォーマット
    private const string bonusWidgetFormat = "{0:00}_LoginBonusWidget";
    /// <summary>
    /// Both formats pad the number to two digits, so 1 gives "01_LoginBonusWidget" and 0 gives
    /// "00_NextDayBonusWidget".
    /// </summary>
    private const string nextDayBonusWidgetFormat = "{0:00}_NextDayBonusWidget";
    public MenuSceneGUIController guiController;

    [SerializeField]
    private UIWidget tommorowBonusWidget; // 2回目からの翌日ボーナスを表示するWidget

    [SerializeField]
    private UIGrid bonusScrollGrid;
    [SerializeField]
    private Prefab loginBonusItemPrefab; // ログインボーナスアイテムのPrefab

    [SerializeField]
    private UITable nextDayBonusScrollGrid;
    [SerializeField]
    private Prefab loginNextDayBonusPrefab; // 2回目からの翌日ボーナスを表示するPrefab
    [SerializeField]
    private UIWidget loginLastDayWidget; // 1週目の翌日用ボーナスを表示するWidget

    [SerializeField]
    private UIWidget pageTitleWidget; // ページタイトル
    [SerializeField]
    private Transform closeCollider; // 閉じる用の透明パネル

    [SerializeField]
    private UITable loginBonusScrollListTable; //UITBale

    // 最終日アイテム詳細
    [SerializeField]
    private UILabel lastItemTitleLabel; // 最終日アイテム タイトル
    [SerializeField]
    private LoginBonusItem lastItemIconBox; // 取得アイテム
    [SerializeField]
    private UILabel lastItemNameLabel; // 取得アイテム名
    [SerializeField]
    private UIWidget lastItemCharacterWidget; // キャラクターWidget
    [SerializeField]
    private UILabel lastItemCharacterNameLabel; // キャラクター名
    [SerializeField]
    private UISprite[] lastItemCharacterRarity; // キャラクターのRarity

    [SerializeField]
    private UIButton closeButton; //閉じるボタン Arrow

    /// <summary>
    /// Set by Initialize before anything else. It chooses the title-screen layout, the stamp rule
    /// in CanStampActive, and whether GetLoginBonusData switches to the next sheet.
    /// </summary>
    private bool fromTitle; // タイトルからの表示かどうかフラグ
    /// <summary>
    /// Upper-grid items kept in day order, so index dayCount - 1 is today's item;
    /// GetLoginBonusItemAnimation relies on this.
    /// </summary>
    private List<GameObject> bonusItemList = new List<GameObject>();
    /// <summary>
    /// Starts true when the dialog opens from the title and is cleared only when the dialog from
    /// ShowLoginBonusConfirmDialog closes. While it is true, OnClickBonusItemAction does nothing.
    /// </summary>
    private bool isShowingAnimation; // ボーナス演出中かどうかのフラグ


    //login_bonusのレコード
    private MstLogin todayMstLogin;

    //login_bonusのシートデータが入ったMstLogin型配列
    //3日目のデータであれば、1日目 2日目 3日目分のデータが
    //MstLogin型配列にすべて格納されている。
    private MstLogin[] loginSheetData;

    /// <summary>
    /// Filled only when today is the last day of the current sheet. Every read of it sits behind a
    /// dayCount check: dayCount == 0, itemCount == dayCount, or itemCount - dayCount &lt;= 0.
    /// </summary>
    private MstLogin[] nextLoginSheetData;

    /// <summary>
    /// Number of days laid out in both lists: the current sheet's length, or the next sheet's
    /// length once GetLoginBonusData has switched to it.
    /// </summary>
    private int itemCount; // ログイン受取履歴に保存されている日付
    /// <summary>
    /// Today's 1-based day within the sheet, or 0 after the switch to the next sheet, meaning no
    /// day of the shown sheet is received yet.
    /// </summary>
    private int dayCount;  // ルームに保存されている現在の何日経過しているかのデータ

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="fromTitle">fromTitle</param>
    public void Initialize(bool fromTitle)
    {
        this.fromTitle = fromTitle;
        // ボーナス演出中のフラグを初期化
        isShowingAnimation = fromTitle;

        // タイトル画面からの表示
        if (fromTitle)
        {
            // タイトル文言を非表示に
            pageTitleWidget.gameObject.SetActive(false);
            closeCollider.gameObject.SetActive(false);
            UIPanel panel = base.GetComponent<UIPanel>();
            if (panel != null)
            {
                // Relative 1.0 ties the top edge to the anchor target's top and relative 0.0 ties
                // the bottom edge to its bottom, each offset by 100 units.
                panel.topAnchor.relative = 1.0f;
                panel.topAnchor.absolute = 100;
                panel.bottomAnchor.relative = 0.0f;
                panel.bottomAnchor.absolute = 100;
            }
            closeButton.gameObject.SetActive(true);
        }

        //現在のログインシート情報を取得
        GetLoginBonusData();
        // Without a login record there is no sheet data, so both halves are skipped and no items
        // are built.
        if (todayMstLogin == null)
        {
            return;
        }

        // 画面の上半分
        TopWidgetsInitialize();

        //下半分
        BottomWidgetsInitialize();
    }

    //現在のログインシート情報を取得
    private void GetLoginBonusData()
    {
        //nullチェック
        if (!SingletonMonoBehaviour<GameController>.Instance.user.mst_login_id.HasValue)
        {
            // Leaving early keeps todayMstLogin and loginSheetData null and itemCount and dayCount
            // at 0. Initialize then skips both halves.
            return;
        }

        //WebAPIで取得した、現在のログインボーナスを取得
        todayMstLogin = MstLogin.FindById(SingletonMonoBehaviour<GameController>.Instance.user.mst_login_id.Value);

        //nullチェック
        if (todayMstLogin == null)
        {
            // Leaves loginSheetData null and both counts at 0; Initialize then sees the null
            // record and stops.
            return;
        }

        //現在のログインシートのIDから、シートデータを１つのMstLogin配列として作る
        loginSheetData = MstLogin.FindAllBySheetId(todayMstLogin.mst_login_sheet_id);

        //MstLogin型配列の要素数をログインシートのアイテム数として保存。
        itemCount = loginSheetData.Length;

        //現在のログインシートの経過日数を保存。
        dayCount = todayMstLogin.day;

        //もし、経過日数とログインシートのアイテム数が同じだったら、次のログインシートのデータを取得。
        if (itemCount == dayCount)
        {
            // The MstLoginSheet record for today's sheet supplies, in its own mst_login_sheet_id
            // field, the id whose days are loaded into nextLoginSheetData.
            MstLoginSheet currentLoginSheetData = MstLoginSheet.FindById(todayMstLogin.mst_login_sheet_id);
            nextLoginSheetData = MstLogin.FindAllBySheetId(currentLoginSheetData.mst_login_sheet_id);

            // Outside the title flow the dialog switches straight to the next sheet, with
            // itemCount set to its length and dayCount to 0, so nothing shows as stamped. From the
            // title the finished sheet stays in view so today's stamp can be animated. Example: a
            // 7-day sheet on day 7 opened from the menu shows the next sheet with none of its days
            // received.
            if (fromTitle == false)
            {
                itemCount = nextLoginSheetData.Length;
                dayCount = 0;
            }
        }
    }

    //============================================================
    //画面の上半分
    //===========================================================

    //ボーナスの初期化
    private void TopWidgetsInitialize()
    {
        //login_bonusの数分生成
        //1~18
        for (int i = 0; i < itemCount; i++)
        {
            //ログインボーナスリワードが入脳メモリを変数rewardにセット。
            MstLoginReward[] reward;

            //GUI上にLoginBonusのオブジェクトを作る
            LoginBonusItem item = this.InstantiateView(bonusScrollGrid.gameObject, loginBonusItemPrefab.gameObject) as LoginBonusItem;

            if (item == null)
            {
                // The prefab instance must be a LoginBonusItem; otherwise building the grid stops
                // with this exception.
                throw new UnityException("LonginBonusItemPrefab is Null");
            }

            //ログインボーナスの日付が今日のものか、次のログインシートのものか判定
            if(dayCount != 0)
            {
                //今日のログインシートのリワードデータを取得
                reward = MstLoginReward.FindAllByBonusDay(todayMstLogin.mst_login_sheet_id, i + 1);
            } else {
                //明日のログインシートのリワードデータを取得
                reward = MstLoginReward.FindAllByBonusDay(nextLoginSheetData[0].mst_login_sheet_id, i + 1);
            }

            //作ったログインボーナスアイテムオブジェクトにリワードデータを読み込み
            item.Initialize(reward);

            // CanStampActive takes the zero-based loop index. Stamps laid out here are passed
            // true, while the live stamp in the animation is passed false.
            if (CanStampActive(i))
            {
                // ログイン時
                item.StampSetActive(true);
                item.SetStampAnimationState(fromTitle, true);
            }
            else
            {
                // ログイン前
                item.StampSetActive(false);
            }

            // reward is declared inside the loop, so each lambda captures its own day's array
            // rather than the last one.
            item.onClickItem = () => this.OnClickBonusItemAction(reward);
            item.guiController = guiController;

            //1日の報酬一覧を作ったオブジェクトのリストに格納
            bonusItemList.Add(item.gameObject);
        }

        //オブジェクトの再配置
        bonusScrollGrid.Reposition();

        // タイトルからの初回表示の場合は、アニメーション開始
        if (fromTitle == false)
        {
            return;
        }

        // Runs only from the title. The coroutine indexes bonusItemList at dayCount - 1, which the
        // loop above has filled. On this path dayCount is never reset to 0, so that index is
        // today's item.
        StartCoroutine(GetLoginBonusItemAnimation());
    }

    //============================================================
    //画面の下半分
    //===========================================================

    //ボーナスの初期化
    private void BottomWidgetsInitialize()
    {
        // オブジェクト名指定
        tommorowBonusWidget.name = string.Format(bonusWidgetFormat, 1);

        //翌日に報酬アイテムを変数に格納
        MstLoginReward[] nextReward;

        //翌日の報酬アイテムのUI用オブジェクト(LoginNextDayBonusItem)を作る。
        LoginNextDayBonusItem nextItem;

        //今日が7日目もしくは、ログインシートから初めてのもの出ないかを判定して
        //翌日に報酬アイテムを取得
        if (itemCount == dayCount || dayCount == 0)
        {
            // On the last day of a sheet, or after the switch to the next sheet, tomorrow is day 1
            // of the next sheet.
            nextReward = MstLoginReward.FindAllByBonusDay(nextLoginSheetData[0].mst_login_sheet_id, 1);
            nextItem = tommorowBonusWidget.GetComponent<LoginNextDayBonusItem>();
            if (nextItem != null)
            {
                nextItem.Initialize(nextReward, 0, false);
            }
        }
        else
        {
            // Otherwise tomorrow is the following day of today's sheet; for example, day 3 shows
            // day 4's reward.
            nextReward = MstLoginReward.FindAllByBonusDay(todayMstLogin.mst_login_sheet_id, dayCount + 1);
            nextItem = tommorowBonusWidget.GetComponent<LoginNextDayBonusItem>();
            if (nextItem != null)
            {
                nextItem.Initialize(nextReward, 0, false);
            }
        }

        //1週目を使用してる最中かを判定してログイン シートを保存
        int LoginSheetID;
        // The per-day list shows today's sheet unless dayCount is 0, in which case it shows the
        // next sheet.
        if (dayCount != 0)
        {
            LoginSheetID = todayMstLogin.mst_login_sheet_id ;
        } else {
            LoginSheetID = nextLoginSheetData[0].mst_login_sheet_id;
        }

        // One entry per day. An entry is flagged received when its day number i + 1 is at most
        // dayCount. For example, on day 3 days 1 to 3 are flagged, and after a sheet switch none
        // are.
        for (int i = 0; i < itemCount; i++)
        {
            //翌日の報酬アイテムオブジェクト（LoginNextDayBonusItem）のプレハブを
            //nextDayBonusScrollにChildとして追加。
            GameObject NextItemList = NGUITools.AddChild(nextDayBonusScrollGrid.gameObject, loginNextDayBonusPrefab.gameObject);

            //現在アイテムオブジェクトにLoginNextDayBonusItemコンポーネントをアタッチ。
            LoginNextDayBonusItem item = NextItemList.GetComponent<LoginNextDayBonusItem>();

            //DBから、何回目のログインボーナスかの報酬のデータを取得
            MstLoginReward[] reward = MstLoginReward.FindAllByBonusDay(LoginSheetID, i + 1);

            if (item != null)
            {
                //報酬データをアイテムオブジェクトにセット
                item.Initialize(reward, i + 1, (i + 1) <= dayCount); //リワードデータのSetUPと受け取ったかどうかをセット
                // Names use the zero-based index, so the first entry is "00_NextDayBonusWidget".
                item.name = string.Format(nextDayBonusWidgetFormat, i); //名前をformatに指定されたものに変更
            }
        }

        //最終日報酬のオブジェクトセット
        LastWidgetsInitialize();

        //翌日の報酬一覧オブジェクトを再生要するメソッドを実行
        nextDayBonusScrollGrid.Reposition();

        //クラスで指定したスクロールビューオブジェクトを再配置するメソッを実行
        loginBonusScrollListTable.Reposition();
    }


    //LoginSheetで最終日にある報酬の画面を初期化
    private void LastWidgetsInitialize()
    {
        MstLoginReward[] reward;

        // オブジェクト名指定
        loginLastDayWidget.name = string.Format(bonusWidgetFormat, 2);

        //次のログインシートリワード数を使用してより大きいものを決定
        int lastItemDayCount = itemCount - dayCount;

        // lastItemDayCount is the number of days until the final reward; a 7-day sheet on day 3
        // gives 4. On the final day from the title this is 0, so the next sheet's length is used
        // instead. After the menu switch dayCount is 0, so the value is simply the next sheet's
        // length.
        if (lastItemDayCount <= 0)
        {
            lastItemDayCount = nextLoginSheetData.Length;
        }

        //最終日であるn日ログインを言語設定用メモリを導入してテキストに反映
        lastItemTitleLabel.text = Localization.Format(LocalizationKey.LoginBonusLastItemGuid, lastItemDayCount);

        //1週目の最終日か、最終日で次の配列から
        if (itemCount == dayCount || dayCount == 0)
        {
            // The final reward is the next sheet's last day when today ends the current sheet or
            // the next sheet is in view; otherwise it is the current sheet's last day.
            reward = MstLoginReward.FindAllByBonusDay(nextLoginSheetData[0].mst_login_sheet_id, nextLoginSheetData.Length);
        }
        else
        {
            reward = MstLoginReward.FindAllByBonusDay(todayMstLogin.mst_login_sheet_id, loginSheetData.Length);
        }

        //UI上ボーナスアイテムに報酬のデータをセットする
        lastItemIconBox.Initialize(reward);

        //その報酬アイテム毎のテキスト等
        lastItemIconBox.onClickItem = () => this.OnClickBonusItemAction(reward);

        //アイテム名を表示するメソッドを実行
        SetLastItemName(reward);

    }

    /// <summary>
    /// 最終日のアイテム名（キャラクターの場合、キャラクター名）をセット
    /// </summary>
    /// <param name="lastReward">最終日のアイテム</param>
    private void SetLastItemName(MstLoginReward[] lastReward)
    {
        // Only the first reward in the array is described. A character reward switches to the
        // character widget with rarity stars; any other reward uses the plain name label.
        if (lastReward[0].mst_character_id != null)
        {
            lastItemCharacterWidget.gameObject.SetActive(true);
            lastItemNameLabel.gameObject.SetActive(false);

            int characterID = lastReward[0].mst_character_id.Value;
            var character = new Character(MstCharacter.FindByID( characterID ) );

            if (character != null)
            {
                // The first character.rarity stars are shown and the rest hidden. For example,
                // rarity 3 with five star sprites shows indexes 0 to 2.
                for (int i = 0; i < lastItemCharacterRarity.Length; i++)
                {
                    if (i < character.rarity)
                    {
                        lastItemCharacterRarity[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        lastItemCharacterRarity[i].gameObject.SetActive(false);
                    }
                }
                lastItemCharacterNameLabel.text = Localization.Format(LocalizationKey.MultiItemsContent, character.name, lastReward[0].count.Value);
            }
        }
        else
        {
            lastItemCharacterWidget.gameObject.SetActive(false);
            lastItemNameLabel.gameObject.SetActive(true);

            // Diamond, item, friend point and zeni are tried in that order, and the first non-null
            // one wins. If none is set, the label keeps its previous text.
            if (lastReward[0].diamond != null)
            {
                lastItemNameLabel.text = Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.Diamond), lastReward[0].diamond.Value);
            }
            else if (lastReward[0].mst_item_id != null)
            {
                int itemID = lastReward[0].mst_item_id.Value;
                MstItem item = MstItem.FindByID(itemID);
                lastItemNameLabel.text = Localization.Format(LocalizationKey.MultiItemsContent, item.name, lastReward[0].count.Value);
            }
             else if (lastReward[0].friend_point != null)
            {
                lastItemNameLabel.text = Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.FriendPoint), lastReward[0].friend_point.Value);
            }
            else if (lastReward[0].zeni != null)
            {
                lastItemNameLabel.text = Localization.Format(LocalizationKey.MultiItemsContent, Localization.Get(LocalizationKey.Zeni), lastReward[0].zeni.Value);
            }
           
        }
    }

    /// <summary>
    ///　アイテム獲得演出のアニメーション処理
    /// </summary>
    public IEnumerator GetLoginBonusItemAnimation()
    {
        // 処理開始前に演出中のフラグをON
        isShowingAnimation = true;

        // 処理が開始される前に少し時間をおく
        yield return new WaitForSeconds(ANIMATION_WAIT_SECOND_START);

        // ボーナスアイテム取得
        GameObject bonusItem = bonusItemList[dayCount - 1];

        // アイテムを中央に表示
        var centerComponent = bonusItem.AddComponent<UICenterOnChild>();

        // LoginBonusItemの取得
        LoginBonusItem item = bonusItem.GetComponent<LoginBonusItem>();

        // スタンプアニメーション前に待機時間
        yield return new WaitForSeconds(ANIMATION_WAIT_SECOND_PRESS_STAMP);

        // スタンプアニメーション
        item.StampSetActive(true);
        // Passing false marks this as the live stamp, unlike the already-pressed stamps set with
        // true in TopWidgetsInitialize.
        item.SetStampAnimationState(fromTitle, false);

        // アニメーション再生後に無効化
        centerComponent.enabled = false;

        // ボーナスウィンドウ表示までの待機時間
        yield return new WaitForSeconds(ANIMATION_WAIT_SECOND_ANIM_END);

        // ボーナスウィンドウ表示
        this.ShowLoginBonusConfirmDialog();
        // Yields once more before ending. isShowingAnimation stays true until the reward dialog is
        // closed.
        yield return 0;
    }

    /// <summary>
    /// ボーナス取得演出（初回表示）
    /// </summary>
    private void ShowLoginBonusConfirmDialog()
    {
        // Today's rewards on today's sheet. This path runs only from the title, where dayCount is
        // still today's day rather than the 0 used after a switch.
        MstLoginReward[] rewards = MstLoginReward.FindAllByBonusDay(todayMstLogin.mst_login_sheet_id, dayCount);

        Action<ViewController> onShowLoginBonusRewardDialogAction = (vc) =>
        {
            LoginBonusRewardDialog dialog = vc as LoginBonusRewardDialog;
            dialog.Initialize(rewards);
        };

        Action<ViewController> onClosedDialogAction = (vc) =>
        {
            // This is the only place the lock set in Initialize is released, so item taps start
            // working once this dialog closes.
            isShowingAnimation = false;
            UnityEngine.Object.Destroy(vc.gameObject);
        };

        guiController.ShowLoginBonusRewardDialog(onShowLoginBonusRewardDialogAction, onClosedDialogAction);
    }

    /// <summary>
    ///　ボーナス受取済みかどうかを判定
    /// </summary>
    /// <param name="day">判定する日</param>
    /// <returns>受取済みならtrue</returns>
    private bool CanStampActive(int day)
    {
        // day is a zero-based index. From the menu, days 1 to dayCount count as received (index <=
        // dayCount - 1). From the title, today is left out (index < dayCount - 1) so the animation
        // can stamp it. With dayCount 3, the menu stamps indexes 0 to 2 and the title stamps 0 to
        // 1.
        if (!fromTitle)
        {
            if (day <= dayCount - 1)
            {
                return true;
            }
        }
        else
        {
            // タイトルからの表示の場合は、初回表示に合わせて処理
            if (day < dayCount - 1)
            {
                return true;
            }
        }
        // 受取済ではない
        return false;
    }

    /// <summary>
    ///　ボーナスアイテム選択（ボーナスウィンドウ表示）
    /// </summary>
    /// <param name="mstLoginRewards"> ボーナス状況（未受取は空）</param>
    private void OnClickBonusItemAction(MstLoginReward[] mstLoginRewards)
    {
        //ボーナス演出中は選択不可
        if (isShowingAnimation)
        {
            // Taps are dropped during the title animation and until its reward dialog closes.
            return;
        }

        Action<ViewController> onShowLoginBonusRewardDialogAction = (vc) =>
        {
            LoginBonusRewardDialog dialog = vc as LoginBonusRewardDialog;
            dialog.Initialize(mstLoginRewards);
        };

        Action<ViewController> onClosedDialogAction = (vc) =>
        {
            // Unlike the title dialog, closing this one leaves isShowingAnimation as it is.
            UnityEngine.Object.Destroy(vc.gameObject);
        };

        guiController.ShowLoginBonusRewardDialog(onShowLoginBonusRewardDialogAction, onClosedDialogAction);
    }
}
