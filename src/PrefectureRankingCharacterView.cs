/*
 * Shows a character's full icon, name and type icon, and tints the name background by the region
 * of the character's prefecture.
 */
using UnityEngine;

public class PrefectureRankingCharacterView : ViewController {

	[SerializeField] private UI2DSprite fullIconTexture;
	[SerializeField] private UILabel characterName;
	[SerializeField] private UISprite characterNameBGSprite;
	[SerializeField] private Color32[] characterNameBgColor;

	public void Initialize(int mstCharacterID) {
		MstCharacter character = MstCharacter.FindByID(mstCharacterID);

		// The icon stays hidden until the coroutine delivers the loaded sprite.
		fullIconTexture.gameObject.SetActive(false);
		StartCoroutine(character.LoadFullIcon(delegate(Sprite fullIcon) {
			fullIconTexture.gameObject.SetActive(true);
			fullIconTexture.sprite2D = fullIcon;
			fullIconTexture.MakePixelPerfect();
		}));

		characterName.text = character.name;
		MstPrefecture prefecture = MstPrefecture.FindByID(character.mst_prefecture_id);
		MstPrefectureRegion region = MstPrefectureRegion.FindRegion(prefecture);
		// Region ids map to colors from index 0, so id 1 uses the first color. The array needs one
		// entry for each region id.
		characterNameBGSprite.color = characterNameBgColor[region.id - 1];

		TypeIcon typeIcon = this.gameObject.GetComponent<TypeIcon>();
		// The type icon is optional; without that component, this step is skipped.
		if (typeIcon != null) {
			typeIcon.mstCharacterType = character.mstCharacterType;
		}
	}

}
