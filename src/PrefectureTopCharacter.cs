/*
 * Shows the top ranked character: its full icon as the background, its unit thumbnail, name, level
 * and owner's name, and passes the character model to the status bar. A click is forwarded to
 * onClickTopCharacter, which PrefecturePlazaView sets to open the owner's profile.
 */
using UnityEngine;
using System;

public class PrefectureTopCharacter : ViewController {

	public Action onClickTopCharacter;

	[SerializeField] private UILabel characterNameLabel;
	[SerializeField] private UILabel userNameLabel;
	[SerializeField] private UILabel characterLevelLabel;
	[SerializeField] private UI2DSprite characterBGTextue;
	[SerializeField] private UI2DSprite unitThumbnailSprite;
	[SerializeField] private CharacterStatusBarController csbc;

	public void Initialize(TopCharacterModel topCharacterModel) {
		// With no top character, the whole view is hidden and nothing else is set.
		if (topCharacterModel == null) {
			this.gameObject.SetActive(false);
			return;
		}
		csbc.characterModel = topCharacterModel.user_character;
		// Both images load in coroutines and appear when their sprites arrive; the labels are
		// filled right away.
		StartCoroutine(topCharacterModel.user_character.mstCharacter.LoadFullIcon(delegate(Sprite fullIcon) {
			characterBGTextue.sprite2D = fullIcon;
			characterBGTextue.MakePixelPerfect();
		}));

		StartCoroutine(topCharacterModel.user_character.mstCharacter.LoadUnitThumbnail(delegate (Sprite sprite) {
			unitThumbnailSprite.sprite2D = sprite;
			unitThumbnailSprite.MakePixelPerfect();
		}));
			
		characterNameLabel.text = topCharacterModel.user_character.mstCharacter.name;
		characterLevelLabel.text = topCharacterModel.user_character.level.ToString();
		userNameLabel.text = topCharacterModel.name;
	}

	/// <summary>
	/// Does nothing when no handler has been set.
	/// </summary>
	public void OnClickPrefectureTopCharacter() {
		if (onClickTopCharacter != null) {
			onClickTopCharacter();
		}
	}
}
