/*
 * Activates the single region widget that matches a prefecture's region and hides the others;
 * unassigned widgets are skipped. The MstPrefecture overload first converts the region id to the
 * enum.
 */
using UnityEngine;

public class RegionWidgets : MonoBehaviour
{

	[SerializeField]
	private UIWidget hokkaidoTohokuWidget;

	[SerializeField]
	private UIWidget kantoWidget;

	[SerializeField]
	private UIWidget chubuWidget;

	[SerializeField]
	private UIWidget kinkiWidget;

	[SerializeField]
	private UIWidget chugokuShikokuWidget;

	[SerializeField]
	private UIWidget kyushuOkinawaWidget;

    [SerializeField]
    private UIWidget independentWidget;    
	
	public void Initialize(MstPrefecture mstPrefecture) {
		// Converts the region id directly with IdToPrefectureRegion.
		Initialize(MstPrefectureRegion.IdToPrefectureRegion(mstPrefecture.mst_prefecture_region_id));
	}

	/// <summary>
	/// A region with no matching widget, such as Overseas, leaves every widget hidden.
	/// </summary>
	public void Initialize(PrefectureRegion region) {
		if (hokkaidoTohokuWidget != null) {
			hokkaidoTohokuWidget.gameObject.SetActive(region == PrefectureRegion.Hokkaido_Tohoku);
		}

		if (kantoWidget != null) {
			kantoWidget.gameObject.SetActive(region == PrefectureRegion.Kanto);
		}

		if (chubuWidget != null) {
			chubuWidget.gameObject.SetActive(region == PrefectureRegion.Chubu);
			// The widget with this exact name is moved back to its local origin on every call,
			// whatever the region.
			if(chubuWidget.name == "MainHeader_Areabg_Tyubu")
			{
				chubuWidget.gameObject.transform.localPosition = new Vector3(0,0,0);
			}
		}

		if (kinkiWidget != null) {
			kinkiWidget.gameObject.SetActive(region == PrefectureRegion.Kinki);
		}

		if (chugokuShikokuWidget != null) {
			chugokuShikokuWidget.gameObject.SetActive(region == PrefectureRegion.Chugoku_Shikoku);
		}

        if (kyushuOkinawaWidget != null)
        {
			kyushuOkinawaWidget.gameObject.SetActive(region == PrefectureRegion.Kyushu_Okinawa);
		}
        if (this.independentWidget != null)
        {
            this.independentWidget.gameObject.SetActive(region == PrefectureRegion.Independent);
        }
    }

}
