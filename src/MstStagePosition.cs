/*
 * Plain stage-position row; it does not derive from BaseModel, so it declares its own id and
 * timestamp strings.
 */
using UnityEngine;

/// <summary>
/// DBで管理しているマスタデータと1対1に対応し、MST更新時に更新されるデータクラス。
/// このクラスだけDBは存在しない、JSONにより動的に生成される
/// </summary>
[System.Serializable]
public class MstStagePosition {
	public int		id;
	public int		mst_stage_id;
	public int		mst_stage_step_id;
	public int		position_group_id;
	public int		position_group_rate;
	public string	created_at;
	public string	updated_at;
	public string	deleted_at;
}
