/*
 * Reduces the base frame to one shared sprite marker: the typeIconKanto object's UISprite is
 * re-pointed at the player, enemy or region sprite instead of switching separate objects. Only the
 * Kanto, None and NonGet markers are used, and the base Start reaches these overrides through the
 * virtual calls.
 */
using UnityEngine;

public class CharacterIconFrameLight : CharacterIconFrame {

	/// <summary>
	/// Sprite names written to the shared marker's UISprite; each has to match a sprite that the
	/// UISprite can display.
	/// </summary>
	public static readonly string frameSpriteNamePlayer = "CharacterIcon_Player";
	public static readonly string frameSpriteNameEnemy = "CharacterIcon_Enemy";
    public static readonly string frameSpriteNameKanto = "CharacterIcon_Kanto";
	public static readonly string frameSpriteNameKinki = "CharacterIcon_Kinki";
	public static readonly string frameSpriteNameKyusyuOkinawa = "CharacterIcon_KyusyuOkinawa";
	public static readonly string frameSpriteNameTohokuHokkaido = "CharacterIcon_TohokuHokkaido";
	public static readonly string frameSpriteNameChubu = "CharacterIcon_Tyubu";
	public static readonly string frameSpriteNameChugokuShikoku = "CharacterIcon_TyugokuShikoku";
	public static readonly string frameSpriteNameOverseas = "CharacterIcon_OverSeas";
	public static readonly string frameSpriteNameNone = "CharacterIcon_None";
    
    /// <summary>
    /// Hides only the three markers this class drives; the other base markers are left in their
    /// prefab state.
    /// </summary>
    public override void ResetIconFrameActive() {
		if( this.charaIconSlot != null ) {
			if( this.typeIconKanto != null ) { this.typeIconKanto.gameObject.SetActive( false ); }
			if( this.typeIconNone != null ) { this.typeIconNone.gameObject.SetActive( false ); }
			if( this.typeIconNonGet != null ) { this.typeIconNonGet.gameObject.SetActive( false ); }
		}
	}

	public override void UpdateVisual() {
		if( this.charaIconSlot != null ) {
			if( this.charaIconSlot.character != null ) {
				if( this.charaIconSlot.iconSlotMode == CharacterIconSlot.IconSlotMode.Battle ) {
					if( this.typeIconKanto != null ) {
						// The former flag wins: when both flags are true the player sprite is
						// used, and when neither is true the shared marker is left as it was.
						if( this.charaIconSlot.isShowFormerFrame ) {
							this.UpdateFrameSpriteName( frameSpriteNamePlayer );
						} else if( this.charaIconSlot.isShowLatterFrame ) {
							this.UpdateFrameSpriteName( frameSpriteNameEnemy );
						}
					}

				} else if( this.charaIconSlot.iconSlotMode == CharacterIconSlot.IconSlotMode.Menu ) {
					if( this.typeIconKanto != null ) {
						// Independent has no entry in this chain, so for that region the shared
						// marker is not changed here and typeIconNone is shown below instead.
						if( this.charaIconSlot.character.prefectureRegion == PrefectureRegion.Kanto ) { this.UpdateFrameSpriteName( frameSpriteNameKanto ); }
						else if( this.charaIconSlot.character.prefectureRegion == PrefectureRegion.Hokkaido_Tohoku ) { this.UpdateFrameSpriteName( frameSpriteNameTohokuHokkaido ); }
						else if( this.charaIconSlot.character.prefectureRegion == PrefectureRegion.Kinki ) { this.UpdateFrameSpriteName( frameSpriteNameKinki ); }
						else if( this.charaIconSlot.character.prefectureRegion == PrefectureRegion.Kyushu_Okinawa ) { this.UpdateFrameSpriteName( frameSpriteNameKyusyuOkinawa ); }
						else if( this.charaIconSlot.character.prefectureRegion == PrefectureRegion.Chubu ) { this.UpdateFrameSpriteName( frameSpriteNameChubu ); }
						else if( this.charaIconSlot.character.prefectureRegion == PrefectureRegion.Chugoku_Shikoku ) { this.UpdateFrameSpriteName( frameSpriteNameChugokuShikoku ); }
						else if( this.charaIconSlot.character.prefectureRegion == PrefectureRegion.Overseas ) { this.UpdateFrameSpriteName( frameSpriteNameOverseas ); }
					}
					if( this.typeIconNone != null ) { this.typeIconNone.gameObject.SetActive( ( this.charaIconSlot.character.prefectureRegion == PrefectureRegion.Independent ) ? true : false ); }
					if( this.typeIconNonGet != null ) { this.typeIconNonGet.gameObject.SetActive( this.charaIconSlot.isShowNonGetFrame ); }
				}
			} else {
				// Unlike the base class, a slot with no character still updates the non-get
				// marker.
				if( this.typeIconNonGet != null ) { this.typeIconNonGet.gameObject.SetActive( this.charaIconSlot.isShowNonGetFrame ); }
			}
		}
	}

	/// <summary>
	/// Callers check typeIconKanto for null first; the object also needs a UISprite component, or
	/// GetComponent returns null and the assignment throws.
	/// </summary>
	void UpdateFrameSpriteName( string name ) {
		// Activating the marker before setting the name makes the sprite show even after the reset
		// has hidden it.
		this.typeIconKanto.gameObject.SetActive( true );
		this.typeIconKanto.GetComponent<UISprite>().spriteName = name;
	}
}
