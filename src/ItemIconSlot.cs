/*
 * Shows one of four icons: a loaded item image, or a fixed sprite for zeni, diamond or friend
 * points. The setters only store state. The display changes when the object is enabled: all four
 * icons are hidden, one frame passes, and then the icon for the current type is shown. Item images
 * load through the item's coroutine, and the last sprite is cached together with its image id, so
 * a later enable with the same image reuses the sprite. LoadIconForDeactive fills that cache while
 * this object is inactive, using another MonoBehaviour to run the load.
 */
using UnityEngine;
using System.Collections;

public class ItemIconSlot : ViewController
{

    public enum ItemIconType
    {
        Item = 0,
        Zeni = 1,
        Diamond = 2,
        FriendPoint = 3
    }

    private MstItem _item;

    [SerializeField]
    private UI2DSprite itemIcon;

    [SerializeField]
    private UISprite zeniIcon;

    [SerializeField]
    private UISprite diamondIcon;

    [SerializeField]
    private UISprite friendPointIcon;

    /// <summary>
    /// The default is Zeni, so an icon enabled before either setter runs shows the zeni sprite.
    /// </summary>
    private ItemIconType _itemIconType = ItemIconType.Zeni;

    private Sprite cacheSprite;
    /// <summary>
    /// A value of -1 marks an empty cache. This id pairs with cacheSprite and is compared with the
    /// item's image id.
    /// </summary>
    private int imageID = -1;


    public MstItem item
    {
        get { return this._item; }
        // Nothing is redrawn here, so the change appears only on the next OnEnable.
        set
        {
            this._item = value;
            this._itemIconType = ItemIconType.Item;


        }
    }

    public ItemIconType itemIconType
    {
        get { return this._itemIconType; }
        set
        {
            this._itemIconType = value;
        }
    }

    /// <summary>
    /// Each enable restarts the delayed refresh, so switching the object off and on is what shows
    /// new state.
    /// </summary>
    public void OnEnable()
    {
        StartCoroutine(UpdateItemIconDelay());
    }

    /// <summary>
    /// 1フレーム後にアイコン更新を行います。
    /// </summary>
    IEnumerator UpdateItemIconDelay()
    {
        this.itemIcon.gameObject.SetActive(false);
        this.zeniIcon.gameObject.SetActive(false);
        this.diamondIcon.gameObject.SetActive(false);
        this.friendPointIcon.gameObject.SetActive(false);

        // OnEnable runs inside SetActive(true), so waiting one frame lets setters called right
        // after activation take effect before the icon is chosen.
        yield return null;

        this.UpdateItemIcon();
    }

    void UpdateItemIcon()
    {
        switch (this.itemIconType)
        {
            case ItemIconType.Item:
                {
                    this.itemIcon.gameObject.SetActive(false);
                    this.zeniIcon.gameObject.SetActive(false);
                    this.diamondIcon.gameObject.SetActive(false);
                    this.friendPointIcon.gameObject.SetActive(false);

                    if (this.item != null)
                    {
                        // The cache is used only when the image id matches and a sprite is
                        // present; otherwise a fresh load starts.
                        if (this.imageID == item.image_id && this.cacheSprite != null)
                        {
                            this.itemIcon.sprite2D = this.cacheSprite;
                            itemIcon.gameObject.SetActive(true);
                        }
                        else
                        {
                            MstItem loadingItem = this.item;
                            // The item image stays hidden until the load callback runs.
                            StartCoroutine(loadingItem.LoadIcon((Sprite spr) =>
                            {
                                this.itemIcon.gameObject.SetActive(true);
                                this.itemIcon.sprite2D = spr;
                                this.cacheSprite = spr;
                                // Records the id of the item this load was started for, so a
                                // later item change does not pair its id with this sprite.
                                imageID = loadingItem.image_id;
                            }));
                        }


                    }
                    break;
                }
            case ItemIconType.Zeni:
                {
                    this.itemIcon.gameObject.SetActive(false);
                    this.zeniIcon.gameObject.SetActive(true);
                    this.diamondIcon.gameObject.SetActive(false);
                    this.friendPointIcon.gameObject.SetActive(false);
                    break;
                }
            case ItemIconType.Diamond:
                {
                    this.itemIcon.gameObject.SetActive(false);
                    this.zeniIcon.gameObject.SetActive(false);
                    this.diamondIcon.gameObject.SetActive(true);
                    this.friendPointIcon.gameObject.SetActive(false);
                    break;
                }
            case ItemIconType.FriendPoint:
                {
                    this.itemIcon.gameObject.SetActive(false);
                    this.zeniIcon.gameObject.SetActive(false);
                    this.diamondIcon.gameObject.SetActive(false);
                    this.friendPointIcon.gameObject.SetActive(true);
                    break;
                }
        }

    }
    /// <summary>
    /// ガチャ演出などで非表示時に使用する。MonoBadeとしてコルーチンを走らせて、受け取ったアイテムの画像を受け取る。
    /// </summary>
    public void LoadIconForDeactive(MonoBehaviour coroutineRunnner, MstItem item, System.Action onComplete = null)
    {
        // An inactive object cannot start a coroutine, so the caller's component runs the load.
        // The item setter then marks the type as Item, which applies at the next enable.
        coroutineRunnner.StartCoroutine(item.LoadIcon((Sprite spr) =>
        {
            this.cacheSprite = spr;
            this.imageID = item.image_id;

            this.item = item;

            if (onComplete != null)
            {
                onComplete();
            }
        }));

    }

}
