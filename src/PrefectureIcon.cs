/*
 * Labels a prefecture with its name and chooses a background sprite from the region of the
 * prefecture's region record.
 */
using UnityEngine;

public class PrefectureIcon : ViewController {
	
	[SerializeField]
	UISprite prefectureSprite;
	
	[SerializeField]
	UILabel prefectureLabel;
	
	public void Initialize(MstPrefecture mstPrefecture) {
		prefectureLabel.text = mstPrefecture.name;
		// The region record is fetched by id and then converted to the enum, both through
		// MstPrefectureRegion.
		MstPrefectureRegion mstRegion = MstPrefectureRegion.FindByID(mstPrefecture.mst_prefecture_region_id);
		PrefectureRegion region = MstPrefectureRegion.MstToRegion(mstRegion);	
		// Any region not listed, such as Independent, falls through to the None sprite.
		switch(region) {
			case PrefectureRegion.Hokkaido_Tohoku :
				prefectureSprite.spriteName = "PrefectureTextBg_TohokuHokkaido";
				break;
			case PrefectureRegion.Kanto :
				prefectureSprite.spriteName = "PrefectureTextBg_Kanto";
				break;
			case PrefectureRegion.Chubu :
				prefectureSprite.spriteName = "PrefectureTextBg_Tyubu";
				break;
			case PrefectureRegion.Kinki :
				prefectureSprite.spriteName = "PrefectureTextBg_Kinki";
				break;
			case PrefectureRegion.Chugoku_Shikoku :
				prefectureSprite.spriteName = "PrefectureTextBg_TyugokuShikoku";
				break;
			case PrefectureRegion.Kyushu_Okinawa :
				prefectureSprite.spriteName = "PrefectureTextBg_KyusyuOkinawa";
				break;
			case PrefectureRegion.Overseas :
				prefectureSprite.spriteName = "PrefectureTextBg_Overseas";
				break;
			default :
				prefectureSprite.spriteName = "PrefectureTextBg_None";
				break;
		}
	}
}
