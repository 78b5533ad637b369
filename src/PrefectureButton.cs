/*
 * Fills one row of the prefecture ranking from a RankingPrefectureModel: a regional background,
 * the prefecture's icon and name, the rank number and a rank-change arrow.
 */
using UnityEngine;

public class PrefectureButton : ViewController
{

    [SerializeField] private UISprite[] prefectureIconBGs;
    [SerializeField] private UISprite[] prefectureIcons;
    [SerializeField] private UILabel rankingNumber;
    [SerializeField] private UISprite[] arrows;
    [SerializeField] private PrefectureNameWidget prefectureNameWidget;
    private const string LASTNUMBER = "47";
	
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="model">Model.</param>
	public void Initialize(RankingPrefectureModel model)
	{
		// 地方のMST取得
		MstPrefectureRegion mstPrefectureRegion = MstPrefectureRegion.FindRegion(
	                                                  MstPrefecture.FindByID(model.mst_prefecture_id));
        for(int i = 0; i < prefectureIconBGs.Length; i++)
        {
            // Backgrounds are indexed by region id minus one.
            if (i == mstPrefectureRegion.id - 1)
            {
                prefectureIconBGs[i].gameObject.SetActive(true);
            }
            else
            {
                prefectureIconBGs[i].gameObject.SetActive(false);
            }
        }
		
		
		// 地方アイコンとラベル取得
        for (int i = 0; i < prefectureIcons.Length; i++)
        {
            // Icons are indexed by prefecture id minus one. The name widget is updated only in the
            // matching iteration, so an id beyond the icon array leaves the name unchanged.
            if (i == model.mst_prefecture_id - 1)
            {
                prefectureIcons[i].gameObject.SetActive(true);
	    
		        // Casts the id directly to Prefecture, so the enum values must equal the master
		        // prefecture ids.
		        prefectureNameWidget.prefecture = (Prefecture)model.mst_prefecture_id;
		        prefectureNameWidget.UpdateLabel();	
            }
            else
            {
                prefectureIcons[i].gameObject.SetActive(false);
            }	
        }
        
		// 貢献度ランキングラベル
		if (model.rank.HasValue == false)
		{
			this.rankingNumber.text = LASTNUMBER;
            this.arrows[0].gameObject.SetActive(true);
            this.arrows[1].gameObject.SetActive(false);
            this.arrows[2].gameObject.SetActive(false);
		}
		else
		{
			
			this.rankingNumber.text = model.rank.Value.ToString ();
		
			// 順位変動
			for(int i = 0; i < arrows.Length; i++) 
			{
				// Shows the arrow whose index equals model.change; for example, change 2 shows
				// arrows[2], and a value outside the array leaves all arrows hidden.
				if (model.change == i) 
				{
					arrows[i].gameObject.SetActive(true);
				} else 
				{
					arrows[i].gameObject.SetActive(false);
				}
			}
		}		
	
	}
}
