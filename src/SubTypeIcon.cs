/*
 * Shows a sprite for a character subtype, picking the sprite name by subtype id, and refreshes
 * each time mstCharacterSubtype is assigned.
 */
using UnityEngine;

public class SubTypeIcon : MonoBehaviour {
	
	#region Inspector
	[SerializeField]
	private UISprite subtypeIconSprite;
	#endregion

	private MstCharacterSubtype _mstCharacterSubtype;
	public MstCharacterSubtype mstCharacterSubtype{
		get{
			return _mstCharacterSubtype;
		}
		set{
			_mstCharacterSubtype = value;
			UpdateView();
		}
	}

	public void UpdateView() {
		// A null subtype hides the sprite; a later valid
		// subtype shows it again.
		if (mstCharacterSubtype == null) {
			subtypeIconSprite.gameObject.SetActive(false);
			return;
		}
		subtypeIconSprite.gameObject.SetActive(true);
		Debug.Log("TODO:'SubTypeIcon.cs' Change SpriteName");
		// Ids 1 to 3 select a sprite. Any other id hides the sprite again right after it was
		// shown, and logs a message.
		switch (mstCharacterSubtype.id) {
		case 1:
			subtypeIconSprite.spriteName = "TypeJitsuzai";
			break;
		case 2:
			subtypeIconSprite.spriteName = "TypeTokusan";
			break;
		case 3:
			subtypeIconSprite.spriteName = "TypeShinpi";
			break;
		default:
			subtypeIconSprite.gameObject.SetActive(false);
			Debug.Log("SubTypeIcon - null get MstSubtype ");
			break;
		}
	}
	
}
