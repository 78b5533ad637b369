/*
 * Holds the prefecture region master rows, stored in Mst.Instance.mstPrefectureRegions as
 * base-class elements. Each lookup finds an index, and CreateFromBaseAndCaching then replaces that
 * element in place with a MstPrefectureRegion copy. Later lookups of the same row therefore return
 * that one shared instance. The file also maps region ids to display colors and to the
 * PrefectureRegion enum.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// マスタデータ用都道府県地域モデル
/// </summary>
[Serializable]
public class MstPrefectureRegion : MstPrefectureRegionBase
{
	/// <summary>
	/// Region id 1 to 6 mapped to an opaque RGBA color, each with alpha 255; other region ids have
	/// no entry, so indexing this dictionary with them throws.
	/// </summary>
	public static Dictionary<int, Color32> regionIdentifiers = new Dictionary<int, Color32>()
	{
		{ 1, new Color32(78, 178, 213, 255) },
		{ 2, new Color32(154, 204, 45, 255) },
		{ 3, new Color32(187, 128, 201, 255) },
		{ 4, new Color32(240, 207, 13, 255) },
		{ 5, new Color32(252, 183, 86, 255) },
		{ 6, new Color32(238, 87, 87, 255) },
	};

	public static MstPrefectureRegion FindByID(int id)
	{
		// FindIndex gives -1 on a miss, which CreateFromBaseAndCaching turns into null.
		int index = Array.FindIndex(Mst.Instance.mstPrefectureRegions, item => item.id == id);
		return CreateFromBaseAndCaching(index);
	}


	/// <summary>
	/// Name が name と一致したものを返す
	/// </summary>
	public static MstPrefectureRegion Find(string name)
	{
		// string.Compare here is case-sensitive and culture-aware; two null names compare as
		// equal.
		int index = Array.FindIndex(Mst.Instance.mstPrefectureRegions, region => string.Compare(region.name, name) == 0);
		return CreateFromBaseAndCaching(index);
	}

	/// <summary>
	/// 指定都道府県の地域
	/// </summary>
	public static MstPrefectureRegion FindRegion(MstPrefecture prefacture)
	{
		// A null prefacture throws once the array has at least one element.
		int index = Array.FindIndex(Mst.Instance.mstPrefectureRegions, region => region.id == prefacture.mst_prefecture_region_id);
		return CreateFromBaseAndCaching(index);
	}

	public static PrefectureRegion IdToPrefectureRegion(int mstPrefectureRegionId)
	{
		// A plain cast with no range check, the same as MstPrefecture.IdToPrefecture.
		return (PrefectureRegion)mstPrefectureRegionId;
	}

	// 毎回idToRoleのような大きなswitch文を書かなくて済むように、
	[JsonIgnore]
	public PrefectureRegion prefectureRegion {
		// Computed from id on each read; JsonIgnore keeps it out of serialized data.
		get { return MstPrefectureRegion.IdToPrefectureRegion(id); }
	}
	public static PrefectureRegion MstToRegion(MstPrefectureRegion mst)
	{
		return IdToPrefectureRegion(mst.id);
	}

	//////////////////////////////////////////////////////////////////////
	// デバッグ用
	//

    public static MstPrefectureRegion CreateDummy(int id, string name)
    {
        // The dummy is not placed in the master array, so no lookup can return it.
        return new MstPrefectureRegion
        {
            id = id,
			name = name,
        };
    }

    //////////////////////////////////////////////////////////////////////
    // 内部メソッドsta

	private static MstPrefectureRegion CreateFromBase(MstPrefectureRegionBase baseModel)
	{
		// Copies only id and name, the two fields the base row carries.
		return new MstPrefectureRegion{
			id                  = baseModel.id,
			name              	= baseModel.name,
		};
	}

	private static MstPrefectureRegion CreateFromBaseAndCaching(int index)
	{
		// Covers the -1 a failed FindIndex returns, so each finder gives null instead of throwing.
		if(index < 0 || Mst.Instance.mstPrefectureRegions.Length <= index) return null;

		// キャッシュにデータがないよの印
		if(!(Mst.Instance.mstPrefectureRegions[index] is MstPrefectureRegion)) {
			// Writes into the shared master array, so every later lookup of this index skips the
			// conversion.
			Mst.Instance.mstPrefectureRegions[index] = CreateFromBase(Mst.Instance.mstPrefectureRegions[index]);
		}
		// The cast holds because the element was either converted earlier or replaced just above.
		return (MstPrefectureRegion)Mst.Instance.mstPrefectureRegions[index];
	}

    //////////////////////////////////////////////////////////////////////
    // 内部メソッドend

}
