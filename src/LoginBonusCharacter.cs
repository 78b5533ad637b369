// LoginBonusCharacter.cs
//
using UnityEngine;


/// <summary>
/// ログインボーナスキャラ
/// </summary>
public class LoginBonusCharacter : ViewController
{
    /// <summary>
    /// キャラ名
    /// </summary>
    [SerializeField]
    private UILabel characterName;

    /// <summary>
    /// レアリティ
    /// </summary>
    [SerializeField]
    private UISprite[] raritySprite;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(Character chara, int count)
    {
        // レアリティのセット
        int rarityCount = chara.rarity;
        // Shows the first rarity sprites and hides the rest. With 5 sprites and rarity 3, indices
        // 0 to 2 show and 3 to 4 hide; a rarity above the sprite count shows them all.
        for (int i = 0; i < this.raritySprite.Length; i++)
        {
            if (i < rarityCount)
            {
                this.raritySprite[i].gameObject.SetActive(true);
            }
            else
            {
                this.raritySprite[i].gameObject.SetActive(false);
            }
        }

        // キャラ名
        this.characterName.text = Localization.Format(LocalizationKey.MultiItemsContent, chara.name, count);
    }
}
