/*
 * Fills one character row of the rate dialog with its prefecture icon, type sprite and name.
 */
using UnityEngine;

/// <summary>
/// ガチャの目玉のキャラクターを表示するコントローラー。
/// </summary>
public class GachaRateCharacterView : ViewController
{
	[SerializeField] private PrefectureIcon prefectureIcon;
	[SerializeField] private UISprite typeSprite;
	[SerializeField] private UILabel nameLabel;

	public void Initialize(MstCharacter mstCharacter)
	{
		prefectureIcon.Initialize(mstCharacter.mstPrefecture);
		// Character types other than the three listed leave the sprite name unchanged.
		switch((CharacterType)mstCharacter.mst_character_type_id) {
		case CharacterType.Jitsuzai:
			{
				typeSprite.spriteName = "TypeJitsuzai";
			}
			break;
		case CharacterType.Shinpi:
			{
				typeSprite.spriteName = "TypeShinpi";
			}
			break;
		case CharacterType.Tokusan:
			{
				typeSprite.spriteName = "TypeTokusan";
			}
			break;
		}		
		nameLabel.text = mstCharacter.name;
	}
}
