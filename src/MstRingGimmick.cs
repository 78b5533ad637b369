/*
 * Holds ring gimmick rows, which sit in Mst.Instance.mstRingGimmicks as base-class elements.
 * FindByID finds an index, and CreateFromBaseAndCaching replaces the base element there with a
 * MstRingGimmick copy. Later lookups return that cached instance.
 */
using System;

using Newtonsoft.Json;

/// <summary>
/// マスタ：リングギミック
/// board
/// </summary>
[Serializable]
public class MstRingGimmick : MstRingGimmickBase
{
	/// <summary>
	/// Looked up again on each read rather than stored; JsonIgnore keeps it out of serialized data.
	/// </summary>
	[JsonIgnore]
	public MstGimmick mstGimmick { get { return MstGimmick.FindByID(mst_gimmick_id); } }

	/// <summary>
	/// 指定IDのリングギミックをマスタから検索して返す
	/// 見つからなかった場合はnullが返る
	/// </summary>
	public static MstRingGimmick FindByID(int id)
	{
		int index = Array.FindIndex(Mst.Instance.mstRingGimmicks, gimmick => gimmick.id == id);
		return CreateFromBaseAndCaching(index);
	}

    #region private

    /// <summary>
    /// MstRingGimmickで必要なフィールドだけを渡す用
    /// ベースクラスをnewしようとする時に使う
    /// </summary>
    public static MstRingGimmick CreateFromBase(MstRingGimmickBase baseModel)
	{
        // Copies exactly the five fields of MstRingGimmickBase plus id; a field added to the base
        // class is dropped from cached instances unless it is also copied here.
        return new MstRingGimmick()
		{
            id                  = baseModel.id,
            mst_ring_id         = baseModel.mst_ring_id,
            mst_gimmick_id      = baseModel.mst_gimmick_id,
			position_x          = baseModel.position_x,
			position_y          = baseModel.position_y
		};
	}

	/// <summary>
	/// キャッシュからリングギミックマスタのキャッシュを取得する
	/// キャッシュにない場合はキャッシュに自クラスのインスタンスのキャッシュを差し込む
	/// </summary>
	private static MstRingGimmick CreateFromBaseAndCaching(int index)
	{
		// Turns the -1 from a failed FindIndex into null.
		if (index < 0 || Mst.Instance.mstRingGimmicks.Length <= index) return null;

		//キャッシュの中身が自クラスのインスタンスではない時
		if (!(Mst.Instance.mstRingGimmicks[index] is MstRingGimmick))
		{
			//キャッシュを作成
			Mst.Instance.mstRingGimmicks[index] = CreateFromBase(Mst.Instance.mstRingGimmicks[index]);
		}

		// The cast holds because the element was either already converted or replaced just above.
		return (MstRingGimmick)Mst.Instance.mstRingGimmicks[index];
	}
    #endregion
}
