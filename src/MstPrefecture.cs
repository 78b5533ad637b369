/*
 * Holds the prefecture master rows and the static lookups over them. Every lookup does a linear
 * scan of Mst.Instance.mstPrefectures and returns the array element itself, with no conversion or
 * caching. Ids become Prefecture enum values by a plain cast. GetUserPrefecture builds on that
 * cast to choose a Localization key, so the enum values and the master ids must share one
 * numbering. Rows link to regions through mst_prefecture_region_id, which is matched against
 * MstPrefectureRegion.id here and in MstPrefectureRegion.FindRegion.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// マスタデータ用都道府県モデル
/// </summary>
[Serializable]
public class MstPrefecture : BaseModel
{
	/// <summary>
	/// Must equal the id of a row in Mst.Instance.mstPrefectureRegions for FindPrefectures and
	/// MstPrefectureRegion.FindRegion to connect the two tables.
	/// </summary>
	public int mst_prefecture_region_id;
    public string name;

	/// <summary>
	/// Static and mutable, keyed 1 to 47 with romanized names; it is separate from the Localization
	/// keys chosen in GetUserPrefecture, so editing one does not update the other.
	/// </summary>
	public static Dictionary<int, string> prefectureIdentifiers = new Dictionary<int, string>()
	{
		{ 1, "Hokkaido" },
		{ 2, "Aomori" },
		{ 3, "Iwate" },
		{ 4, "Miyagi" },
		{ 5, "Akita" },
		{ 6, "Yamagata" },
		{ 7, "Fukushima" },
		{ 8, "Ibaraki" },
		{ 9, "Tochigi" },
		{ 10, "Gunma" },
		{ 11, "Saitama" },
		{ 12, "Chiba" },
		{ 13, "Tokyo" },
		{ 14, "Kanagawa" },
		{ 15, "Niigata" },
		{ 16, "Toyama" },
		{ 17, "Ishikawa" },
		{ 18, "Fukui" },
		{ 19, "Yamanashi" },
		{ 20, "Nagano" },
		{ 21, "Gifu" },
		{ 22, "Shizuoka" },
		{ 23, "Aichi" },
		{ 24, "Mie" },
		{ 25, "Shiga" },
		{ 26, "Kyoto" },
		{ 27, "Osaka" },
		{ 28, "Hyogo" },
		{ 29, "Nara" },
		{ 30, "Wakayama" },
		{ 31, "Tottori" },
		{ 32, "Shimane" },
		{ 33, "Okayama" },
		{ 34, "Hiroshima" },
		{ 35, "Yamaguchi" },
		{ 36, "Tokushima" },
		{ 37, "Kagawa" },
		{ 38, "Ehime" },
		{ 39, "Kochi" },
		{ 40, "Fukuoka" },
		{ 41, "Saga" },
		{ 42, "Nagasaki" },
		{ 43, "Kumamoto" },
		{ 44, "Oita" },
		{ 45, "Miyazaki" },
		{ 46, "Kagoshima" },
		{ 47, "Okinawa" }
	};

	/// <summary>
	/// Returns the first row whose id equals the argument, or null when none matches.
	/// </summary>
	public static MstPrefecture FindByID(int? id)
	{
		return Array.Find(Mst.Instance.mstPrefectures, item => item.id == id);
	}


	/// <summary>
	/// Name の中に name部分一致したものを返す
	/// </summary>
	public static MstPrefecture Find(string name)
	{
		// Partial match: returns the first row, in master-array order, whose name contains the
		// argument, so a short fragment can match an unintended earlier row; an empty string
		// matches the first row, a null argument throws, and a row with a null name throws when it
		// is reached.
		return Array.Find(Mst.Instance.mstPrefectures, prefecture => prefecture.name.Contains(name));
	}

	/// <summary>
	/// 指定地域の都道府県すべて
	/// </summary>
	public static MstPrefecture[] FindPrefectures(MstPrefectureRegion region)
	{
		// Returns every row of the region in master order, or an empty array when none matches; a
		// null region throws once the array has at least one element.
		return Array.FindAll(Mst.Instance.mstPrefectures, prefecture => prefecture.mst_prefecture_region_id == region.id);
	}

	public static Prefecture IdToPrefecture(int mstPrefectureId)
	{
		// An enum cast does no range check, so an id with no named member gives an unnamed
		// Prefecture value instead of an error.
		return (Prefecture)mstPrefectureId;
	}

	public static Prefecture MstToPrefecture(MstPrefecture mst)
	{
		// Throws on a null argument, because mst.id is read before the cast.
		return IdToPrefecture(mst.id);
	}

    public static MstPrefecture CreateDummy(int id, int regionId, string name)
    {
        // The dummy is never added to Mst.Instance.mstPrefectures, so FindByID, Find and
        // FindPrefectures cannot return it.
        return new MstPrefecture
        {
            id = id,
			mst_prefecture_region_id = regionId,
			name = name,
        };
    }

	public static string GetUserPrefecture(int id)
	{
		// The id is first cast by IdToPrefecture, and the key is then chosen from the enum member;
		// for example, a value equal to Prefecture.Okinawa yields the key "PrefectureOkinawa".
		switch(IdToPrefecture(id))
		{
			case Prefecture.Invalid: 	return Localization.Format("PrefectureInvalid");
			case Prefecture.Hokkaido: 	return Localization.Format("PrefectureHokkaido");
			case Prefecture.Aomori: 	return Localization.Format("PrefectureAomori");
			case Prefecture.Iwate: 		return Localization.Format("PrefectureIwate");
			case Prefecture.Miyagi: 	return Localization.Format("PrefectureMiyagi");
			case Prefecture.Akita: 		return Localization.Format("PrefectureAkita");
			case Prefecture.Yamagata: 	return Localization.Format("PrefectureYamagata");
			case Prefecture.Fukushima: 	return Localization.Format("PrefectureFukushima");
			case Prefecture.Ibaraki: 	return Localization.Format("PrefectureIbaraki");
			case Prefecture.Tochigi: 	return Localization.Format("PrefectureTochigi");
			case Prefecture.Gunma: 		return Localization.Format("PrefectureGunma");
			case Prefecture.Saitama: 	return Localization.Format("PrefectureSaitama");
			case Prefecture.Chiba: 		return Localization.Format("PrefectureChiba");
			case Prefecture.Tokyo: 		return Localization.Format("PrefectureTokyo");
			case Prefecture.Kanagawa: 	return Localization.Format("PrefectureKanagawa");
			// This case uses the member and key spelled "Nigata", while prefectureIdentifiers
			// spells it "Niigata", so a rename has to match the enum and the localization table,
			// not the dictionary.
			case Prefecture.Nigata: 	return Localization.Format("PrefectureNigata");
			case Prefecture.Toyama: 	return Localization.Format("PrefectureToyama");
			case Prefecture.Ishikawa: 	return Localization.Format("PrefectureIshikawa");
			case Prefecture.Fukui: 		return Localization.Format("PrefectureFukui");
			case Prefecture.Yamanashi: 	return Localization.Format("PrefectureYamanashi");
			case Prefecture.Nagano: 	return Localization.Format("PrefectureNagano");
			case Prefecture.Gifu: 		return Localization.Format("PrefectureGifu");
			case Prefecture.Shizuoka: 	return Localization.Format("PrefectureShizuoka");
			case Prefecture.Aichi: 		return Localization.Format("PrefectureAichi");
			case Prefecture.Mie: 		return Localization.Format("PrefectureMie");
			case Prefecture.Shiga: 		return Localization.Format("PrefectureShiga");
			case Prefecture.Kyoto: 		return Localization.Format("PrefectureKyoto");
			case Prefecture.Osaka: 		return Localization.Format("PrefectureOsaka");
			case Prefecture.Hyogo: 		return Localization.Format("PrefectureHyogo");
			case Prefecture.Nara: 		return Localization.Format("PrefectureNara");
			case Prefecture.Wakayama: 	return Localization.Format("PrefectureWakayama");
			case Prefecture.Tottori: 	return Localization.Format("PrefectureTottori");
			case Prefecture.Shimane: 	return Localization.Format("PrefectureShimane");
			case Prefecture.Okayama: 	return Localization.Format("PrefectureOkayama");
			case Prefecture.Hiroshima: 	return Localization.Format("PrefectureHiroshima");
			case Prefecture.Yamaguchi: 	return Localization.Format("PrefectureYamaguchi");
			case Prefecture.Tokushima: 	return Localization.Format("PrefectureTokushima");
			case Prefecture.Kagawa: 	return Localization.Format("PrefectureKagawa");
			case Prefecture.Ehime: 		return Localization.Format("PrefectureEhime");
			case Prefecture.Kochi: 		return Localization.Format("PrefectureKochi");
			case Prefecture.Fukuoka: 	return Localization.Format("PrefectureFukuoka");
			case Prefecture.Saga: 		return Localization.Format("PrefectureSaga");
			case Prefecture.Nagasaki: 	return Localization.Format("PrefectureNagasaki");
			case Prefecture.Kumamoto: 	return Localization.Format("PrefectureKumamoto");
			case Prefecture.Oita: 		return Localization.Format("PrefectureOita");
			case Prefecture.Miyazaki: 	return Localization.Format("PrefectureMiyazaki");
			case Prefecture.Kagoshima: 	return Localization.Format("PrefectureKagoshima");
			case Prefecture.Okinawa: 	return Localization.Format("PrefectureOkinawa");
			// Any value that matches none of the cases above, such as an out-of-range id, gets the
			// "PrefectureIndependent" text instead of throwing.
			default: 	return Localization.Format("PrefectureIndependent");
		}
	}
}
