/*
 * Shows a sprite for a character type and refreshes it each time mstCharacterType is assigned.
 */
using UnityEngine;

public class TypeIcon : MonoBehaviour {
	

    #region Inspector
    [SerializeField]
    private UISprite typeIconSprite;
    #endregion

    /// <summary>
    /// The same names SubTypeIcon uses for subtype ids 1 to 3.
    /// </summary>
    string typeIconNameJitsuzai = "TypeJitsuzai";
    string typeIconNameTokusan = "TypeTokusan";
    string typeIconNameShinpi = "TypeShinpi";

	private MstCharacterType _mstCharacterType;
	public MstCharacterType mstCharacterType{
		get{
			return _mstCharacterType;
		}
		set{
			_mstCharacterType = value;
			UpdateView();
		}
	}

	public void UpdateView() {
		if (mstCharacterType == null) {
			typeIconSprite.gameObject.SetActive(false);
			return;
		}

        if ( typeIconSprite == null ) throw new UnityException("TypeIcon.cs TypeIconSprite is Null");
        typeIconSprite.gameObject.SetActive(true);
		// An unlisted type leaves the sprite visible with whatever spriteName it had before and
		// only logs a warning.
		switch (mstCharacterType.characterType) {
		case CharacterType.Jitsuzai:
			typeIconSprite.spriteName = typeIconNameJitsuzai;
			break;
		case CharacterType.Tokusan:
			typeIconSprite.spriteName = typeIconNameTokusan;
			break;
		case CharacterType.Shinpi:
			typeIconSprite.spriteName = typeIconNameShinpi;
			break;
		default:
           
			Debug.LogWarning("TypeIcon - null get MstType ");
			break;
		}
	}
	
}
