/*
 * Fills one row of the training ranking from a CharacterRankingModel and passes that model to
 * onClickRankingUser when the row is tapped.
 */
using UnityEngine;
public class TrainingRankingButton :ViewController
{
	[SerializeField] private IconSlot iconSlot;
	[SerializeField] private UILabel dataLeaderLevel;
	[SerializeField] private UILabel dataRank;
	[SerializeField] private UILabel userName;
	[SerializeField] private UILabel dataGrowingPt;
	[SerializeField] private UIWidget[] trainingRankingBackgrounds;
	
	public System.Action<CharacterRankingModel > onClickRankingUser;
	
	private CharacterRankingModel characterRankingModel;
	public void Initialize(CharacterRankingModel crm)
	{
		this.characterRankingModel = crm;
		// The icon is built from the master character found by the ranking's character id.
		iconSlot.character	=	new Character(
		MstCharacter.FindByID(
		crm.mst_character_id));
		dataLeaderLevel.text = crm.user_character.level.ToString();
		dataRank.text = crm.rank.ToString();
		userName.text = crm.name;
		dataGrowingPt.text = crm.score.ToString();
		
		// mst_prefecture_id is a string; int.Parse throws FormatException on non-numeric text and
		// leaves the row partly filled.
		Prefecture pref = MstPrefecture.IdToPrefecture(int.Parse(crm.mst_prefecture_id));
		
		// Requires a PrefectureNameWidget on the same GameObject; otherwise GetComponent returns
		// null.
		PrefectureNameWidget prefectureNameWidget = GetComponent<PrefectureNameWidget>();
		prefectureNameWidget.prefecture = pref;
		prefectureNameWidget.UpdateLabel();
		
		
		MstPrefecture mstPrefecture = MstPrefecture.FindByID(int.Parse(crm.mst_prefecture_id));
		
		for ( int i = 0; i < trainingRankingBackgrounds.Length; i++ )
        {
            // Background i is shown when the prefecture's region id equals i + 1; for example,
            // region 2 shows element 1.
            if( mstPrefecture.mst_prefecture_region_id == i+1 )
            {
                trainingRankingBackgrounds[i].gameObject.SetActive(true);
            }
            else
            {
                trainingRankingBackgrounds[i].gameObject.SetActive(false);
            }
        }
	}
	
	/// <summary>
	/// ランキングされたユーザーボタンが押された時の処理
	/// </summary>
	public void onClickRankingUserButton()
	{
		// Hands back the model stored by Initialize, so the handler always gets this row's data.
		if( onClickRankingUser != null)
		{
			onClickRankingUser(characterRankingModel);
		}
	}
}
