/*
 * Holds either a character icon or an item-style icon in one slot and switches between them.
 * Setting character or item stores the value and changes the type. Every type change runs
 * UpdateIcon, which creates the needed child view the first time, scales it to fit this widget,
 * shows it and hides the other child. Tap and long-press handlers are kept so they reach the
 * character icon whether it already exists or is created later. The None type hides both children.
 */
using UnityEngine;

public class IconSlot : ViewController {
    public enum IconType {
        None = 0,
        Character = 1,
        Item = 2,
        Zeni = 3,
        Diamond = 4,
        FriendPoint = 5
    }
    
    [SerializeField]
    private Prefab characterIconSlotPrefab;

    [SerializeField]
    private Prefab itemIconSlotPrefab;
    
    private IconType _iconType;
    private Character _character;
    private MstItem _item;

    private System.Action<CharacterIconSlot> _onTap;
    private System.Action<CharacterIconSlot> _onLongPress;
    
    /// <summary>
    /// UpdateIcon creates this on first need and keeps it; it stays null until a character type is
    /// first shown.
    /// </summary>
    public CharacterIconSlot characterIconSlot { get; private set; }
    public ItemIconSlot itemIconSlot { get; private set; }

    public IconType iconType {
        get { return this._iconType; }
        set {
            this._iconType = value;
            this.UpdateIcon();
        }
    }

    /// <summary>
    /// Assigning a character runs UpdateIcon twice, once through the iconType setter and once here.
    /// The second run only refreshes the view created by the first.
    /// </summary>
    public Character character {
        get { return this._character; }
        set {
            this._character = value;
            this.iconType = IconType.Character;
            this.UpdateIcon();
        }
    }

    public MstItem item {
        get { return this._item;  }
        set {
            this._item = value;
            this.iconType = IconType.Item;
            this.UpdateIcon();
        }
    }

    /// <summary>
    /// The handler is stored so that a character icon created later receives it, and it is
    /// forwarded at once if the icon already exists.
    /// </summary>
    public System.Action<CharacterIconSlot> onTap {
        set {
            this._onTap = value;
            if (this.characterIconSlot != null)
            {
                this.characterIconSlot.onTap = value;
            }
        }
    }

    public System.Action<CharacterIconSlot> onLongPress {
        set {
            this._onLongPress = value;
            if (this.characterIconSlot != null)
            {
                this.characterIconSlot.onLongPress = value;
            }
        }
    }
    
    private void UpdateIcon() {
        switch(this.iconType) {
            case IconType.Character: {
                if (this.characterIconSlot == null) {
                    this.characterIconSlot = this.InstantiateView(this.gameObject, this.characterIconSlotPrefab.gameObject)as CharacterIconSlot;
                    this.characterIconSlot.onTap = this._onTap;
                    this.characterIconSlot.onLongPress = this._onLongPress;
                    UIWidget parentWidget = this.GetComponent<UIWidget>();
                    if (parentWidget != null) {
                        // Passes this widget's depth to the new icon's depth adjustment.
                        this.characterIconSlot.AdjustWidgetsDepth(parentWidget.depth);
                        UIWidget widget = this.characterIconSlot.GetComponent<UIWidget>();
                        if (widget != null) {
                            Vector2 size = widget.localSize;
                            Vector2 siz = parentWidget.localSize;
                            // The scale comes from width only and is applied to both axes, which
                            // keeps the icon's aspect ratio. For example, a parent 120 wide and an
                            // icon 100 wide give a scale of 1.2.
                            float scale = siz.x / size.x;
                            Vector3 scaleV = widget.transform.localScale;
                            scaleV.x = scale;
                            scaleV.y = scale;
                            widget.transform.localScale = scaleV;
                        }

                    }         
                }
                this.characterIconSlot.gameObject.SetActive(true);
                if (this.itemIconSlot != null) {
                    this.itemIconSlot.gameObject.SetActive(false);
                }
                // A null character leaves the icon showing whatever it last displayed.
                if (this.character != null) {
                    this.characterIconSlot.character = this.character;
                }
                break;
            }
            case IconType.None: {
                    if (this.characterIconSlot != null)
                    {
                        this.characterIconSlot.gameObject.SetActive(false);
                    }
                    if (this.itemIconSlot != null)
                    {
                        this.itemIconSlot.gameObject.SetActive(false);
                    }
                    break;
            }
            // Item, Zeni, Diamond and FriendPoint all share one item icon view, and the inner
            // switch tells that view which kind to show.
            default: {
                if (this.itemIconSlot == null) {
                    this.itemIconSlot = this.InstantiateView(this.gameObject, this.itemIconSlotPrefab.gameObject) as ItemIconSlot;

                    UIWidget parentWidget = this.GetComponent<UIWidget>();
                    if (parentWidget != null) {
                        UIWidget widget = this.itemIconSlot.GetComponent<UIWidget>();
                        if (widget != null) {
                            Vector2 size = widget.localSize;
                            Vector2 siz = parentWidget.localSize;
                            
                            Vector3 scaleV = widget.transform.localScale;
                            // Unlike the character case, each axis is scaled separately, so the
                            // view fills the parent exactly. For example, a 100x80 view in a
                            // 120x120 parent is scaled 1.2 by 1.5.
                            scaleV.x = siz.x / size.x;
                            scaleV.y = siz.y / size.y;
                            widget.transform.localScale = scaleV;
                        }                        
                    }  
                }
                this.itemIconSlot.gameObject.SetActive(true);
                switch(this.iconType) {
                    case IconType.Item: {
                        // Setting item also switches the item view to its Item kind.
                        this.itemIconSlot.item = this.item;
                        break;
                    }
                    case IconType.Zeni: {
                        this.itemIconSlot.itemIconType = ItemIconSlot.ItemIconType.Zeni;
                        break;
                    }
                    case IconType.Diamond: {
                        this.itemIconSlot.itemIconType = ItemIconSlot.ItemIconType.Diamond;
                        break;
                    }
                    case IconType.FriendPoint: {
                        this.itemIconSlot.itemIconType = ItemIconSlot.ItemIconType.FriendPoint;
                        break;
                    }
                }

                if (this.characterIconSlot != null) {
                    this.characterIconSlot.gameObject.SetActive(false);
                }
                break;
            }
        }
    }
}
