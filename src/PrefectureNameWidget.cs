/*
 * Shows the localized name of the assigned prefecture in a single label. UpdateLabel picks a
 * localization key from the prefecture value and writes the formatted text. Start runs it once for
 * the value present at startup. After that, callers such as CharacterIconSlot assign prefecture
 * and call UpdateLabel themselves.
 */
using UnityEngine;

public class PrefectureNameWidget : MonoBehaviour
{
	/// <summary>
	/// Must be assigned. Every branch of UpdateLabel writes to it without a null check.
	/// </summary>
	[SerializeField]
	private UILabel prefectureNameLabel;

	/// <summary>
	/// Assigning this does not change the label. UpdateLabel must be called afterwards.
	/// </summary>
	public Prefecture prefecture;

	private void Start()
	{
		UpdateLabel();
	}

	/// <summary>
	/// Each call overwrites the label text completely, so calling it repeatedly with the same
	/// prefecture gives the same result.
	/// </summary>
	public void UpdateLabel()
	{
		// The key for each listed member is "Prefecture" followed by the member name. For example,
		// Prefecture.Kyoto looks up "PrefectureKyoto". A new enum member needs its own case and
		// key, or it falls through to the default.
		switch (prefecture)
		{
		// Invalid has its own key, separate from the default fallback.
		case Prefecture.Invalid:
			// The empty array passes no format arguments, so the localized text is used as it is.
			prefectureNameLabel.text = Localization.Format("PrefectureInvalid", new object[0]);
			break;
		case Prefecture.Hokkaido:
			prefectureNameLabel.text = Localization.Format("PrefectureHokkaido", new object[0]);
			break;
		case Prefecture.Aomori:
			prefectureNameLabel.text = Localization.Format("PrefectureAomori", new object[0]);
			break;
		case Prefecture.Iwate:
			prefectureNameLabel.text = Localization.Format("PrefectureIwate", new object[0]);
			break;
		case Prefecture.Miyagi:
			prefectureNameLabel.text = Localization.Format("PrefectureMiyagi", new object[0]);
			break;
		case Prefecture.Akita:
			prefectureNameLabel.text = Localization.Format("PrefectureAkita", new object[0]);
			break;
		case Prefecture.Yamagata:
			prefectureNameLabel.text = Localization.Format("PrefectureYamagata", new object[0]);
			break;
		case Prefecture.Fukushima:
			prefectureNameLabel.text = Localization.Format("PrefectureFukushima", new object[0]);
			break;
		case Prefecture.Ibaraki:
			prefectureNameLabel.text = Localization.Format("PrefectureIbaraki", new object[0]);
			break;
		case Prefecture.Tochigi:
			prefectureNameLabel.text = Localization.Format("PrefectureTochigi", new object[0]);
			break;
		case Prefecture.Gunma:
			prefectureNameLabel.text = Localization.Format("PrefectureGunma", new object[0]);
			break;
		case Prefecture.Saitama:
			prefectureNameLabel.text = Localization.Format("PrefectureSaitama", new object[0]);
			break;
		case Prefecture.Chiba:
			prefectureNameLabel.text = Localization.Format("PrefectureChiba", new object[0]);
			break;
		case Prefecture.Tokyo:
			prefectureNameLabel.text = Localization.Format("PrefectureTokyo", new object[0]);
			break;
		case Prefecture.Kanagawa:
			prefectureNameLabel.text = Localization.Format("PrefectureKanagawa", new object[0]);
			break;
		case Prefecture.Nigata:
			prefectureNameLabel.text = Localization.Format("PrefectureNigata", new object[0]);
			break;
		case Prefecture.Toyama:
			prefectureNameLabel.text = Localization.Format("PrefectureToyama", new object[0]);
			break;
		case Prefecture.Ishikawa:
			prefectureNameLabel.text = Localization.Format("PrefectureIshikawa", new object[0]);
			break;
		case Prefecture.Fukui:
			prefectureNameLabel.text = Localization.Format("PrefectureFukui", new object[0]);
			break;
		case Prefecture.Yamanashi:
			prefectureNameLabel.text = Localization.Format("PrefectureYamanashi", new object[0]);
			break;
		case Prefecture.Nagano:
			prefectureNameLabel.text = Localization.Format("PrefectureNagano", new object[0]);
			break;
		case Prefecture.Gifu:
			prefectureNameLabel.text = Localization.Format("PrefectureGifu", new object[0]);
			break;
		case Prefecture.Shizuoka:
			prefectureNameLabel.text = Localization.Format("PrefectureShizuoka", new object[0]);
			break;
		case Prefecture.Aichi:
			prefectureNameLabel.text = Localization.Format("PrefectureAichi", new object[0]);
			break;
		case Prefecture.Mie:
			prefectureNameLabel.text = Localization.Format("PrefectureMie", new object[0]);
			break;
		case Prefecture.Shiga:
			prefectureNameLabel.text = Localization.Format("PrefectureShiga", new object[0]);
			break;
		case Prefecture.Kyoto:
			prefectureNameLabel.text = Localization.Format("PrefectureKyoto", new object[0]);
			break;
		case Prefecture.Osaka:
			prefectureNameLabel.text = Localization.Format("PrefectureOsaka", new object[0]);
			break;
		case Prefecture.Hyogo:
			prefectureNameLabel.text = Localization.Format("PrefectureHyogo", new object[0]);
			break;
		case Prefecture.Nara:
			prefectureNameLabel.text = Localization.Format("PrefectureNara", new object[0]);
			break;
		case Prefecture.Wakayama:
			prefectureNameLabel.text = Localization.Format("PrefectureWakayama", new object[0]);
			break;
		case Prefecture.Tottori:
			prefectureNameLabel.text = Localization.Format("PrefectureTottori", new object[0]);
			break;
		case Prefecture.Shimane:
			prefectureNameLabel.text = Localization.Format("PrefectureShimane", new object[0]);
			break;
		case Prefecture.Okayama:
			prefectureNameLabel.text = Localization.Format("PrefectureOkayama", new object[0]);
			break;
		case Prefecture.Hiroshima:
			prefectureNameLabel.text = Localization.Format("PrefectureHiroshima", new object[0]);
			break;
		case Prefecture.Yamaguchi:
			prefectureNameLabel.text = Localization.Format("PrefectureYamaguchi", new object[0]);
			break;
		case Prefecture.Tokushima:
			prefectureNameLabel.text = Localization.Format("PrefectureTokushima", new object[0]);
			break;
		case Prefecture.Kagawa:
			prefectureNameLabel.text = Localization.Format("PrefectureKagawa", new object[0]);
			break;
		case Prefecture.Ehime:
			prefectureNameLabel.text = Localization.Format("PrefectureEhime", new object[0]);
			break;
		case Prefecture.Kochi:
			prefectureNameLabel.text = Localization.Format("PrefectureKochi", new object[0]);
			break;
		case Prefecture.Fukuoka:
			prefectureNameLabel.text = Localization.Format("PrefectureFukuoka", new object[0]);
			break;
		case Prefecture.Saga:
			prefectureNameLabel.text = Localization.Format("PrefectureSaga", new object[0]);
			break;
		case Prefecture.Nagasaki:
			prefectureNameLabel.text = Localization.Format("PrefectureNagasaki", new object[0]);
			break;
		case Prefecture.Kumamoto:
			prefectureNameLabel.text = Localization.Format("PrefectureKumamoto", new object[0]);
			break;
		case Prefecture.Oita:
			prefectureNameLabel.text = Localization.Format("PrefectureOita", new object[0]);
			break;
		case Prefecture.Miyazaki:
			prefectureNameLabel.text = Localization.Format("PrefectureMiyazaki", new object[0]);
			break;
		case Prefecture.Kagoshima:
			prefectureNameLabel.text = Localization.Format("PrefectureKagoshima", new object[0]);
			break;
		case Prefecture.Okinawa:
			prefectureNameLabel.text = Localization.Format("PrefectureOkinawa", new object[0]);
			break;
		// Any value without a case, including an integer cast to Prefecture that names no member,
		// gets the "PrefectureIndependent" text.
		default:
			prefectureNameLabel.text = Localization.Format("PrefectureIndependent", new object[0]);
			break;
		}
	}
}
