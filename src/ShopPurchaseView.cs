/*
 * Builds the in-app diamond shop: Initialize fetches the store's product list, sorts it by price
 * and adds one purchase button per product, using the large prefab in the menu scene and the small
 * one in the battle scene. A button tap runs PurchaseRoutine as a coroutine. It locks UI input,
 * checks that the product is still listed and waits for the store purchase. It then unlocks and
 * either reloads the user and shows a completion dialog or shows a cancel dialog. The inPurchase
 * flag is shared by the coroutine and the dialog dismiss handlers, and it decides when
 * onPurchaseEnd fires.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ZaldeTia;

public class ShopPurchaseView : NavigationView
{
    // gui controller
    MenuSceneGUIController menuSceneGUIController;
    /// <summary>
    /// Only one of the two controllers is set by Initialize; which one is non-null decides the
    /// button prefab and whether the back button does anything.
    /// </summary>
    BattleSceneGUIController battleSceneGUIController;

    // members
    [SerializeField] UITable parentGrid;
    [SerializeField] UIScrollView parentScrollView;
    [SerializeField] Prefab purchaseButtonPrefab;
    [SerializeField] Prefab purchaseButtonSmallPrefab;
    [SerializeField] Transform nowLoadingWidget;
    /// <summary>
    /// Shown instead of the product buttons when the store returns an empty product list.
    /// </summary>
    [SerializeField] Transform titleClosingView;
    [SerializeField] PageTitleWidget titleWidget;
    /// <summary>
    /// Shown in closed beta mode, where no product list is requested at all.
    /// </summary>
    [SerializeField] Transform cbtCloseMessageWidget;
    /// <summary>
    /// True while a purchase flow is running; cleared on success, on the not-buyable path or when a
    /// cancel dialog is dismissed, and PurchaseRoutine waits for it to clear before calling
    /// onPurchaseEnd.
    /// </summary>
    bool inPurchase;
    bool inLoadingProductList;

    /////////////////////////////////////////////////////////////////////////////////////
    // initializer

    public void Initialize(SceneGUIController guiController, bool dispBackButton = true)
    {
        // setup gui controller
        if (guiController is MenuSceneGUIController) {
            menuSceneGUIController = guiController as MenuSceneGUIController;
        }
        else if (guiController is BattleSceneGUIController) {
            battleSceneGUIController = guiController as BattleSceneGUIController;
        }

        // setup title widget
        if (titleWidget != null) {
            titleWidget.Initialize(dispBackButton);
        }

        // Closed beta returns before subscribing to restore events, so DidDisappear's unsubscribe
        // has nothing to remove in that case.
        if (ServerConfig.ClosedBetaMode)
        {
            OnClosedBeta();
            return;
        }

        // fetch products info from server
        inLoadingProductList = true;
        // Subscribed for the lifetime of the view; DidDisappear removes it, and OnRestoreAction
        // also removes it if it fires after the object is destroyed.
        GameController.Instance.onRestorePurchase += OnRestoreAction;

        List<ProductItem> productItemList = new List<ProductItem>();

        // Collects ProductItem data passed back by ProductList; the linking step below reads
        // whatever has been gathered by the time the product callback runs.
        Action<ProductItem[]> completedWebView = (items) =>
        {
            productItemList.AddRange(items);
        };

        InAppPurchase.ProductList(products =>
        {
            // The store reply is asynchronous, so the view may be gone by then; returning early
            // avoids touching destroyed widgets.
            if (AlreadyDestroyed())
            { return; }

            // sort
            products.Sort((product1, product2) =>
            {
                // Sorts ascending by numeric price, e.g. "¥1,200" becomes 1200 and comes after
                // "¥480" (480).
                int int1 = PriceTryParse(product1);
                int int2 = PriceTryParse(product2);
                return int1.CompareTo(int2);
            });

            // link
            foreach (var product in products)
            {
                // Attaches matching ProductItem data to each store product by productId.
                product.productItem = ProductItem.FindById(productItemList.ToArray(), product.productId);
            }

            if (products.Count > 0)
            {
                // initiallize contents
                for (int i = 0; i < products.Count; i++)
                {   
                    DiamondPurchaseButton content = null;

                    if(menuSceneGUIController != null)
                    {
                        content = (DiamondPurchaseButton)InstantiateView(parentGrid.gameObject, purchaseButtonPrefab.gameObject);
                    }
                    //戦闘シーンの場合
                    else if(battleSceneGUIController != null)
                    {
                        content = (DiamondPurchaseButton)InstantiateView(parentGrid.gameObject, purchaseButtonSmallPrefab.gameObject);
                    }
                    
                    content.Initialize(products[i], parentScrollView, OnClickContent);

                    // Zero-padded index, e.g. i = 7 gives "0007", so the names compare
                    // alphabetically in the same order as the price sort.
                    content.name = string.Format("{0:0000}", i);
                }

                // sort position
                parentGrid.Reposition();

                // dislabe now loading widget
                inLoadingProductList = false;
                // Hides the loading widget only after the buttons are built and the table
                // repositioned.
                nowLoadingWidget.gameObject.SetActive(inLoadingProductList);
            }
            else
            {
                nowLoadingWidget.gameObject.SetActive(false);
                titleClosingView.gameObject.SetActive(true);
            }
        }, null, completedWebView);
    }

    private void OnClosedBeta()
    {
        cbtCloseMessageWidget.gameObject.SetActive(true);
        nowLoadingWidget.gameObject.SetActive(false);
    }

    private int PriceTryParse(InAppProduct product)
    {
        // Strips half-width and full-width yen signs and thousands commas, so "￥1,200" parses to
        // 1200; any other leftover character, such as a decimal point, makes TryParse fail and
        // this method throws.
        string tmpStr = product.price.Replace("¥", string.Empty).Replace(",", string.Empty).Replace("￥", string.Empty);
        int value;
        bool result = int.TryParse(tmpStr, out value);
        if (!result){
            throw new UnityException("InAppProduct int Parse Error - :" + tmpStr + "productId:" + product.productId);
        }
        return value;
    }


    /////////////////////////////////////////////////////////////////////////////////////
    // action

    public void OnClickContent(DiamondPurchaseButton content)
    {
        // Success reloads the user and then shows the purchase-complete dialog through
        // OnPaidAction.
        StartPurchaseFlow(content.product, OnPaidAction);
    }

    void StartPurchaseFlow(InAppProduct product, System.Action onPaid)
    {
        // Cancel and end callbacks are empty here; only the success path has an effect.
        BeginPurchase(product, (purchase, amount) =>
        {
            // update user info by server
            GameController.Instance.user.Reload(GameController.Instance.onUpdatedUser);

            // callback
            if (onPaid != null) { onPaid(); }
        }, () => { }, () => { });
    }

    public void BeginPurchase(InAppProduct product, Action<InAppPurchase, int> onSuccess, Action onCancel, Action onPurchaseEnd)
    {
        // Runs on this MonoBehaviour, so the coroutine stops if the view's object is destroyed.
        StartCoroutine(PurchaseRoutine(product, onSuccess, onCancel, onPurchaseEnd));
    }

    IEnumerator PurchaseRoutine(InAppProduct product, Action<InAppPurchase, int> onSuccess, Action onCancel, Action onPurchaseEnd)
    {
        inPurchase = true;
        bool complete = false;
        InAppPurchase purchase = null;
        int amount = 0;
        //UIハンドリングをロックする
        OperationLockManager.Instance.RequestOperationLock(gameObject);

        bool isLoadedProducts = false;
        // Re-fetches the product list so a product that is no longer offered is rejected before
        // the store purchase begins.
        InAppPurchase.ProductList(products =>
        {
            if (!products.Exists(pr => pr.productId == product.productId))
            {
                ShowNotBuyMessage(onPurchaseEnd);
                OperationLockManager.Instance.UnrequestOperationLock(gameObject);
                // Clearing inPurchase here makes the check after the wait loop stop the coroutine.
                inPurchase = false;
            }
            isLoadedProducts = true;
        }, null, null);

        //購入可能リストの取得待ち
        while (!isLoadedProducts)
        {
            yield return null;
        }

        // リスト取得中に戻るボタンを押した時 購入を始めない
        if( !inPurchase )
        {
            yield break;
        }

        InAppPurchase.Purchase(product, (p, a, bonus) =>
        {
            purchase = p;
            // Total granted is the base amount plus the bonus, e.g. 100 + 10 gives 110.
            amount = a + bonus;
            complete = true;
            GameController.OnPurchaseComplete(product.productId, product.price);
        },
        http =>
        {
            // A non-null HTTP error shows a retry dialog and leaves complete false, so the wait
            // loop keeps waiting for the retried request; a null error ends the wait with purchase
            // still null, which is treated as a cancel.
            if (http != null)
            { ShowRetryMessage(http); }
            else
            { complete = true; }
        }, () => { complete = true; });

        // 購入完了待ち
        while (!complete)
        {
            yield return null;
        }

        // Short pause after the store returns before unlocking input and showing any result
        // dialog.
        yield return new WaitForSeconds(0.5f);

        //UI操作のロック解除
        OperationLockManager.Instance.UnrequestOperationLock(gameObject);

        if (purchase != null)
        {
            // Cleared before onSuccess, so the wait loop below passes at once and onPurchaseEnd
            // follows directly.
            inPurchase = false;
            onSuccess(purchase, amount);
        }
        else
        {
            ShowCancelMessage(onPurchaseEnd);
            onCancel();
        }

        // On the cancel path this waits until the cancel dialog is dismissed and its handler
        // clears inPurchase.
        while (inPurchase)
        {
            yield return null;
        }

        onPurchaseEnd();
    }

    void ShowRetryMessage(ZaldeTia.HTTP http)
    {
        var confirm = ConfirmDialog.Generate(
            navigationController,
            Localization.Format(LocalizationKey.NetworkErrorTitle),
            Localization.Format(LocalizationKey.NetworkErrorContent),
            ConfirmDialog.ButtonStyle.NotCloseOk
        );
        confirm.DidDisappearDelegate = (vc) =>
        {
            // Stamps the retried request with the current time in RFC 1123 format ("R"), then
            // retries with zero delay once the dialog closes.
            http.request.SetHeader("Accept-DateTime", DateTimeOffset.Now.ToString("R"));
            http.Retry(0d);
        };
    }

    void ShowCancelMessage(System.Action onPurchaseEnd)
    {
        var confirm = ConfirmDialog.Generate(
            navigationController,
            string.Empty,
            Localization.Format(LocalizationKey.DiamondPurchaseCansel),
            ConfirmDialog.ButtonStyle.NotCloseOk
        );
        confirm.DidDisappearDelegate = (vc) => {
            // Releases the wait loop at the end of PurchaseRoutine so onPurchaseEnd can run.
            inPurchase = false;
        };
    }

    void ShowNotBuyMessage(System.Action onPurchaseEnd)
    {
        var confirm = ConfirmDialog.Generate(
            navigationController,
            string.Empty,
            Localization.Format(LocalizationKey.DiamondPurchaseCanNotBuy),
            ConfirmDialog.ButtonStyle.NotCloseOk
        );
        confirm.DidDisappearDelegate = (vc) =>{
            inPurchase = false;
        };
    }

    void OnPaidAction()
    {
        var confirm = ConfirmDialog.Generate(
            navigationController,
            string.Empty,
            Localization.Format(LocalizationKey.DiamondPurchaseComplete),
            ConfirmDialog.ButtonStyle.NotCloseOk
        );
    }

    void OnRestoreAction()
    {
        // A destroyed Unity object compares equal to null, so a restore event arriving after
        // destruction unsubscribes instead of opening a dialog.
        if(this == null)
        {
            GameController.Instance.onRestorePurchase -= OnRestoreAction;
            return;
        }
        
        var confirm = ConfirmDialog.Generate(
            navigationController,
            string.Empty,
            Localization.Format(LocalizationKey.DiamondRestoreComplete),
            ConfirmDialog.ButtonStyle.NotCloseOk
        );
    }

    //前のメニューに戻る
    public void OnClickBackButton()
    {
        // Only acts in the menu scene: the controller navigates back to the previous view.
        if (menuSceneGUIController != null)
        {
            menuSceneGUIController.onTransitionView = menuSceneGUIController.BackPreviousView;
            menuSceneGUIController.ChangeView(null, null, false);
        }
    }

    public void OnClickCloseButton()
    {
        Remove();
    }

    //「所持ダイヤの内訳を見る」ボタン
    public void OnClickHaveContentButton()
    {
        string title = Localization.Format(LocalizationKey.PossessionContentofDiamond);
        string message = Localization.Format(LocalizationKey.YourPoossessionDiamondBreakDownOfIsAsFollows);

        // diamond is the purchased balance and free_diamond the free balance; both are read at tap
        // time from the cached user.
        string pur_num = GameController.Instance.user.diamond.ToString();
        string free_num = GameController.Instance.user.free_diamond.ToString();

        // The "\n\r" separators place the breakdown lines below the heading text.
        message += "\n\r\n\r\n\r";
        message += Localization.Format(LocalizationKey.PurchaseWorth) + ":";
        message += pur_num + Localization.Format(LocalizationKey.Count) + "\n\r";
        message += Localization.Format(LocalizationKey.FreeDistributionAmount) + ":";
        message += free_num + Localization.Format(LocalizationKey.Count) + "\n\r";
        message += Localization.Format(LocalizationKey.DiamondIsConsumedFromThePurchaseWorth);

        //ダイアログを表示する
        ConfirmDialog.Generate(
            navigationController,
            title,
            message,
            ConfirmDialog.ButtonStyle.TextOnly
        );
    }


    /// <summary>
    /// ダイヤが足りないキャンセル
    /// </summary>
    public void OnClickFundsLowButton()
    {
        Debug.LogWarning("FundsLowView is Empty");
    }


    /// <summary>
    /// 特定商取引法のダイアログを開く
    /// </summary>
    public void OnClickTradeLowButton()
    {
        // The dialog's object is destroyed when it closes.
        menuSceneGUIController.ShowTradeLowDialogPrefab(null, (vc) =>
        {
            Destroy(vc.gameObject);
        });
    }

    /// <summary>
    /// ゲーム利用規約画面を開く
    /// </summary>
    public void OnClickAgreementButton()
    {
        System.Action<ViewController> onTransit = (vc) =>
        {
            AgreementDialog _view = vc as AgreementDialog;
            _view.Initialize(AgreementDialog.ViewContext.Shop);
        };

        System.Action<ViewController> callbackEndView = (vc) =>
        {
            Destroy(((MonoBehaviour)vc).gameObject);
        };

        // The transition method must be assigned before ChangeView, which uses it to pick the view
        // shown; onTransit sets up the dialog in the shop context and callbackEndView destroys it
        // afterwards.
        menuSceneGUIController.onTransitionView = menuSceneGUIController.ShowAgreementDialog;
        menuSceneGUIController.ChangeView(onTransit, callbackEndView, false);
    }

    public override void DidDisappear()
    {
        // Balances the subscription made in Initialize so the event does not keep calling into
        // this view.
        GameController.Instance.onRestorePurchase -= OnRestoreAction;
        base.DidDisappear();
    }
}
