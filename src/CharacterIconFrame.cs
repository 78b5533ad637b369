/*
 * Shows or hides marker child objects on a character icon according to the state of the linked
 * CharacterIconSlot. Awake fills in the slot reference, then Start hides every marker and applies
 * the slot's current state. In Battle mode only the player and enemy markers follow the slot's
 * former and latter frame flags. In Menu mode each region marker is shown when its
 * PrefectureRegion value matches the character's region, and the non-get marker follows its own
 * flag. Both public methods are virtual so subclasses can replace the display scheme.
 */
using UnityEngine;

public class CharacterIconFrame : MonoBehaviour {
    //キャラアイコンスロット
    [SerializeField] protected CharacterIconSlot charaIconSlot;
    //キャラ地域タグ表示 無所属
    [SerializeField] protected Transform typeIconNone;
    //キャラ地域タグ表示 関東地方
    [SerializeField] protected Transform typeIconKanto;
    //キャラ地域タグ表示 近畿地方
    [SerializeField] Transform typeIconKinki;
    //キャラ地域タグ表示 九州・沖縄地方
    [SerializeField] Transform typeIconKyusyuShikoku;
    //キャラ地域タグ表示 東北・北海道地方
    [SerializeField] Transform typeIconTohokuHokkaido;
    //キャラ地域タグ表示 中部地方
    [SerializeField] Transform typeIconCyubu;
    //キャラ地域タグ表示 中国・四国地方
    [SerializeField] Transform typeIconCyugokuShikoku;
    //キャラ地域タグ表示 サーヴァント
    [SerializeField] Transform typeIconEnemy;
    //キャラ地域タグ表示 マスター
    [SerializeField] Transform typeIconPlayer;
    //キャラ地域タグ表示 未保有発見
    [SerializeField] protected Transform typeIconNonGet;
    //キャラ地域タグ表示 海外
    [SerializeField] Transform typeIconOverSeas;

    /// <summary>
    /// Falls back to a CharacterIconSlot on the same GameObject when none is assigned in the
    /// inspector; if none exists the slot stays null and both later methods change nothing.
    /// </summary>
    private void Awake() {
        if (this.charaIconSlot == null) {
            this.charaIconSlot = base.GetComponent<CharacterIconSlot>();
        }
    }
    private void Start() {
        // The reset must run first because UpdateVisual only touches the markers of the current
        // mode; in Battle mode any region marker left active in the prefab would otherwise stay
        // visible.
        this.ResetIconFrameActive();
        this.UpdateVisual();
    }

    public virtual void ResetIconFrameActive() {
        // When there is no slot the whole reset is skipped, so markers keep whatever active state
        // the prefab gave them.
        if (this.charaIconSlot != null) {
            if (this.typeIconPlayer != null) { this.typeIconPlayer.gameObject.SetActive(false); }
            if (this.typeIconEnemy != null) { this.typeIconEnemy.gameObject.SetActive(false); }
            if (this.typeIconKanto != null) { this.typeIconKanto.gameObject.SetActive(false); }
            if (this.typeIconTohokuHokkaido != null) { this.typeIconTohokuHokkaido.gameObject.SetActive(false); }
            if (this.typeIconKinki != null) { this.typeIconKinki.gameObject.SetActive(false); }
            if (this.typeIconKyusyuShikoku != null) { this.typeIconKyusyuShikoku.gameObject.SetActive(false); }
            if (this.typeIconCyubu != null) { this.typeIconCyubu.gameObject.SetActive(false); }
            if (this.typeIconCyugokuShikoku != null) { this.typeIconCyugokuShikoku.gameObject.SetActive(false); }
            if (this.typeIconOverSeas != null) { this.typeIconOverSeas.gameObject.SetActive(false); }
            if (this.typeIconNone != null) { this.typeIconNone.gameObject.SetActive(false); }
            if (this.typeIconNonGet != null) { this.typeIconNonGet.gameObject.SetActive(false); }
        }

    }

	public virtual void UpdateVisual() {
		// With no character nothing is changed, and markers keep their previous state rather than
		// being hidden.
		if( ( this.charaIconSlot != null ) && ( this.charaIconSlot.character != null ) ) {
			if( this.charaIconSlot.iconSlotMode == CharacterIconSlot.IconSlotMode.Battle ) {
				// The two flags are read independently, so when both are true both markers show,
				// and when both are false both are hidden.
				if( this.typeIconPlayer != null ) { this.typeIconPlayer.gameObject.SetActive( this.charaIconSlot.isShowFormerFrame ); }
				if( this.typeIconEnemy  != null ) { this.typeIconEnemy.gameObject.SetActive( this.charaIconSlot.isShowLatterFrame ); }

			} else if( this.charaIconSlot.iconSlotMode == CharacterIconSlot.IconSlotMode.Menu ) {
				// Each region marker is set on its own from a single comparison, so for a region
				// value not listed here every region marker ends up hidden.
				if( this.typeIconKanto != null ) { this.typeIconKanto.gameObject.SetActive( ( this.charaIconSlot.character.prefectureRegion == PrefectureRegion.Kanto ) ? true : false ); }
				if( this.typeIconTohokuHokkaido != null ) { this.typeIconTohokuHokkaido.gameObject.SetActive( ( this.charaIconSlot.character.prefectureRegion == PrefectureRegion.Hokkaido_Tohoku ) ? true : false ); }
				if( this.typeIconKinki != null ) { this.typeIconKinki.gameObject.SetActive( ( this.charaIconSlot.character.prefectureRegion == PrefectureRegion.Kinki ) ? true : false ); }
				if( this.typeIconKyusyuShikoku != null ) { this.typeIconKyusyuShikoku.gameObject.SetActive( ( this.charaIconSlot.character.prefectureRegion == PrefectureRegion.Kyushu_Okinawa ) ? true : false); }
				if( this.typeIconCyubu != null ) { this.typeIconCyubu.gameObject.SetActive( ( this.charaIconSlot.character.prefectureRegion == PrefectureRegion.Chubu ) ? true : false ); }
				if( this.typeIconCyugokuShikoku != null ) { this.typeIconCyugokuShikoku.gameObject.SetActive( ( this.charaIconSlot.character.prefectureRegion == PrefectureRegion.Chugoku_Shikoku ) ? true : false ); }
				if( this.typeIconOverSeas != null ) { this.typeIconOverSeas.gameObject.SetActive( ( this.charaIconSlot.character.prefectureRegion == PrefectureRegion.Overseas ) ? true : false ); }
				if( this.typeIconNone != null ) { this.typeIconNone.gameObject.SetActive( ( this.charaIconSlot.character.prefectureRegion == PrefectureRegion.Independent ) ? true : false ); }
				// The non-get marker does not depend on the region and can show alongside a region
				// marker.
				if( this.typeIconNonGet != null ) { this.typeIconNonGet.gameObject.SetActive( this.charaIconSlot.isShowNonGetFrame ); }
			}
		}
	}
}
