/*
 * Fills one reward row with either a character, showing its name and rarity, or an item, zeni,
 * diamond or friend-point amount. Every setter toggles both the character widget and the item
 * label, so the cell shows exactly one of the two layouts, set by whichever setter ran last.
 */
using UnityEngine;

public class ItemConfirmCell : ViewController {
  [SerializeField] private IconSlot iconSlot;
  [SerializeField] private UIWidget characterWidget;
  [SerializeField] private UILabel itemLabel;
  [SerializeField] private UILabel characterLabel;
  [SerializeField] private UILabel rareLabel;

  public void SetMstCharacter(MstCharacter mstCharacter) {
    iconSlot.character = new Character(UserCharacterModel.CreateCharacterForMstCharacter(mstCharacter));
    characterWidget.gameObject.SetActive(true);
    characterLabel.text = mstCharacter.name;
    // Shows the rarity's star value as a number.
    rareLabel.text = mstCharacter.mstCharacterRare.star.ToString();
    itemLabel.gameObject.SetActive(false);
  }

  /// <summary>
  /// Works like the single overload but appends the count after '×', so a count of 3 reads as the
  /// name followed by ×3.
  /// </summary>
  public void SetMstCharacter(MstCharacter mstCharacter, int count)
  {
    iconSlot.character = new Character(UserCharacterModel.CreateCharacterForMstCharacter(mstCharacter));
    characterWidget.gameObject.SetActive(true);
    characterLabel.text = mstCharacter.name + "×" + count;
    rareLabel.text = mstCharacter.mstCharacterRare.star.ToString();
    itemLabel.gameObject.SetActive(false);
  }

  public void SetMstItem(MstItem mstItem) {
    iconSlot.item = mstItem;
    itemLabel.text = mstItem.name;
    itemLabel.gameObject.SetActive(true);
    characterWidget.gameObject.SetActive(false);
  }
  public void SetMstItem(MstItem mstItem, int count) {
    iconSlot.item = mstItem;
    itemLabel.text = mstItem.name + "×" + count;
    itemLabel.gameObject.SetActive(true);
    characterWidget.gameObject.SetActive(false);
  }

  /// <summary>
  /// Currency rows set an icon type instead of an item or character; the label is the localized
  /// currency name followed by '×' and the amount, so 150 ends in ×150.
  /// </summary>
  public void SetZeni(int zeni) {
    iconSlot.iconType = IconSlot.IconType.Zeni;
    itemLabel.text = Localization.Get(LocalizationKey.Zeni) + "×" + zeni;
    itemLabel.gameObject.SetActive(true);
    characterWidget.gameObject.SetActive(false);
  }

  public void SetDiamond(int diamond) {
    iconSlot.iconType = IconSlot.IconType.Diamond;
    itemLabel.text = Localization.Get(LocalizationKey.Diamond) + "×" + diamond.ToString();
    itemLabel.gameObject.SetActive(true);
    characterWidget.gameObject.SetActive(false);
  }

  public void SetFriendPoint(int friendPoint) {
    iconSlot.iconType = IconSlot.IconType.FriendPoint;
    itemLabel.text = Localization.Get(LocalizationKey.FriendPoint) + "×" + friendPoint.ToString();
    itemLabel.gameObject.SetActive(true);
    characterWidget.gameObject.SetActive(false);
  }
}
