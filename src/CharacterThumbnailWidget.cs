/*
 * Shows a character's thumbnail on this object's UI2DSprite, setting the sprite when the
 * character's loading coroutine calls back.
 */
using UnityEngine;

/// <summary>
/// キャラクターのサムネイルを表示するWidgetコンポーネントです。
/// </summary>
public class CharacterThumbnailWidget : ViewController
{
  private UI2DSprite ui2dSprite;

  private Character character;

  void Awake()
  {
    ui2dSprite = GetComponent<UI2DSprite>();
  }

  public void Initialize(Character character)
  {
    // Without the sprite cached in Awake it only warns, and the character is not stored.
    if (ui2dSprite == null)
    {
      Debug.LogWarning("UI2DSprite is Null");
      return;
    }

    this.character = character;
    StartCoroutine(this.character.LoadUnitThumbnail(this, (Sprite thumbnail) =>
    {
      ui2dSprite.sprite2D = thumbnail;
    }));
  }
}
