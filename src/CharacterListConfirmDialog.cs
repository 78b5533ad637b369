/*
 * Lists the selected characters of three stars or more and asks the user to confirm a composition,
 * evolution or sale that would use them. A caller filters its selection with SelectRareCharacter,
 * passes the result and the action type to Initialize, and sets onYes and onNo. Either button runs
 * its callback, if set, and then removes the dialog.
 */
using System.Collections.Generic;

/// <summary>
/// 合成、進化、売却するユニットが★３以上の場合に表示するダイアログ
/// </summary>
public class CharacterListConfirmDialog : NavigationView
{
	public enum DialogType
	{
		Composition,
		Evolution,
		Sale
	}

	/// <summary>
	/// Star rating at or above which a character counts as rare, so ★3, ★4 and higher are kept.
	/// </summary>
	private const int CONFIRM_RARITY = 3;

	public System.Action onYes;
	public System.Action onNo;

	[UnityEngine.SerializeField]
	private UILabel titleLabel;

	[UnityEngine.SerializeField]
	private UILabel warningLabel;

	[UnityEngine.SerializeField]
	private CharacterListController characterListController;

	public void Initialize(UserCharacterModel[] rareMaterials, DialogType type)
	{
		this.characterListController.Initialize (rareMaterials, 1);

		// Composition and evolution share the material warning text; only sale has its own
		// warning.
		switch (type)
		{
		case DialogType.Composition:
			this.titleLabel.text = Localization.Get (LocalizationKey.RareCharacterDialogTitleComposition);
			this.warningLabel.text = Localization.Get (LocalizationKey.RareCharacterDialogMaterialText);
			break;
		case DialogType.Evolution:
			this.titleLabel.text = Localization.Get (LocalizationKey.RareCharacterDialogTitleEvolution);
			this.warningLabel.text = Localization.Get (LocalizationKey.RareCharacterDialogMaterialText);
			break;
		case DialogType.Sale:
			this.titleLabel.text = Localization.Get (LocalizationKey.RareCharacterDialogTitleSale);
			this.warningLabel.text = Localization.Get (LocalizationKey.RareCharacterDialogSaleText);
			break;
		}
	}

	public void OnClickYesButton()
	{
		if (this.onYes != null)
		{
			this.onYes();
		}
		// The dialog is removed after the callback, so the callback runs while the dialog is still
		// present.
		this.Remove();
	}

	public void OnClickNoButton()
	{
		if (this.onNo != null)
		{
			this.onNo();
		}
		this.Remove();
	}

	/// <summary>
	/// Keeps input order, and an empty list gives an empty array; e.g. characters with stars 2, 3
	/// and 5 give the last two.
	/// </summary>
	public static UserCharacterModel[] SelectRareCharacter(List<UserCharacterModel> selectCharacters)
	{
		List<UserCharacterModel> rareMaterials = new List<UserCharacterModel> ();
		foreach (var _character in selectCharacters)
		{
			if (_character.mstCharacter.mstCharacterRare.star >= CONFIRM_RARITY)
			{
				rareMaterials.Add(_character);
			}
		}
		
		return rareMaterials.ToArray ();
	}
}
