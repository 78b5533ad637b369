/*
 * Serializable user status snapshot; UserStageResultModel holds one from before a stage clear and
 * one from after.
 */
using System;

[Serializable]
public class UserStatus
{
	public int zeni;
	public int exp;
	public int level;
	public int action_point_max;
	public int cost_max;
	public int friend_max;
	public int contribution_point;
	public int max_fame_point;
	public int total_fame_degree;
}
