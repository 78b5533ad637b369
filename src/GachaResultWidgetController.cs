/*
 * Shows one drawn character as a tappable icon with a new or soul resonance badge, and opens a
 * character detail view on tap.
 */
using UnityEngine;

/// <summary>
/// ガチャの結果を表示する各キャラクターのwidgetのコントローラー。
/// </summary>
public class GachaResultWidgetController : ViewController
{
	[SerializeField] private CharacterIconSlot characterIconSlot;
	[SerializeField] private UIWidget newGetIcon;
	[SerializeField] private UISprite soulResonanceIconSprite;

	private GachaSceneGUIController guiController;

	private System.Action<ViewController> action;

	public void Initialize (GachaResultModel result, GachaSceneGUIController controller)
	{
		guiController = controller;

		if (characterIconSlot != null)
		{
			UserCharacterModel model = null;
			// For a soul resonance result, the character from soul_resonance is shown and opened
			// in detail instead of result.userCharacter.
			if (result.soul_resonance != null)
			{
				model = result.soul_resonance.userCharacter;
			} else {
				model = result.userCharacter;
			}

			// アイコンスロットキャラクターを設定する
			characterIconSlot.character = new Character (model);
			characterIconSlot.isTapEnable = true;

			characterIconSlot.onTap = (slot) =>
			{
				// キャラクター詳細Viewを表示する
				ShowGachaCharacterDetail(model);
			};
		}

		// The badges are exclusive: a new character shows only the new icon, even if
		// soul_resonance is set.
		if (result.new_character)
		{
			newGetIcon.gameObject.SetActive(true);

			soulResonanceIconSprite.gameObject.SetActive(false);
		}
		else
		{
			newGetIcon.gameObject.SetActive(false);

			// 覚醒時は覚醒アイコンを表示する
			if (result.soul_resonance != null)
			{
				soulResonanceIconSprite.gameObject.SetActive(true);
			} else {
				soulResonanceIconSprite.gameObject.SetActive(false);
			}
		}
	}

	private void ShowGachaCharacterDetail(UserCharacterModel model)
	{
		// The detail view is initialized in UnitGet mode once created. Its back action removes it,
		// and the close callback destroys its GameObject.
		System.Action<ViewController> onFinished = (vc) =>
		{
			CharacterDetailView characterDetail = vc as CharacterDetailView;
			characterDetail.Initialize(model, CharacterDetailView.ShowMode.UnitGet);
			characterDetail.onBackView = () => vc.Remove();
		};

		System.Action<ViewController> checkViewCloseCallback = (vc) =>
		{
			Destroy(vc.gameObject);
		};

		guiController.ShowCharacterDetailView(onFinished, checkViewCloseCallback);
	}

}
