/*
 * Turns on the one regional background, and in one overload one prefecture name label, matching
 * the given ids, and turns the rest off.
 */
using UnityEngine;


public class PrefectureBackgroundController : ViewController
{
    [SerializeField] private UIWidget[] prefectureBG;
    [SerializeField] private UILabel[] prefectureName;
    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(MstPrefectureRegion userRegionMst, int prefectureID)
    {
        for (int i = 0; i < this.prefectureBG.Length; i++)
        {
            // Backgrounds are indexed by region id minus one; for example, region id 3 shows
            // element 2. An id outside 1 to the array length leaves every background hidden.
            if (i == userRegionMst.id - 1)
            {
                this.prefectureBG[i].gameObject.SetActive(true);
            }
            else
            {
                this.prefectureBG[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < this.prefectureName.Length; i++)
        {
            // Name labels are indexed by prefecture id minus one, in the same way as the
            // backgrounds.
            if (i == prefectureID - 1)
            {
                this.prefectureName[i].gameObject.SetActive(true);
            }
            else
            {
                this.prefectureName[i].gameObject.SetActive(false);
            }
        }

    }
    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(MstPrefectureRegion userRegionMst)
    {
        // This overload sets only the background and leaves the name labels as they are;
        // ContributionRankingWidget uses it.
        for (int i = 0; i < this.prefectureBG.Length; i++)
        {
            if (i == userRegionMst.id - 1)
            {
                this.prefectureBG[i].gameObject.SetActive(true);
            }
            else
            {
                this.prefectureBG[i].gameObject.SetActive(false);
            }
        }

    }
}
