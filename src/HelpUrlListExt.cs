/*
 * Maps each HelpUrlList value to the anchor fragment for the help page by using the enum's integer
 * value as an index into a fixed array of 29 entries.
 */
using UnityEngine;

/// <summary>
/// ヘルプ画面URl
/// </summary>
static class HelpUrlListExt
{
		public static string GetUrlName(this HelpUrlList urlList)
		{
				// The array is rebuilt on every call, and its order must match the enum's
				// declaration order.
				string[] hash = { "#mission", "#quest", "#recruit_pass", "#supporter", "#strengthen"
						, "#evolve", "#party", "#first_position", "#sell", "#gacha"
						, "#board", "#prefecture_ranking", "#contribution", "#battle"
						, "#battle_ranking", "#battle_rank", "#national_battle", "#friend_battle"
						, "#helper_battle", "#national_recruit_pass", "#friend_recruit_pass"
						, "#friend", "#comment", "#growth_ranking", "#data_transfer", "#friend_invite"
						, "#fame_event", "#bonds_level", ""};
				// Any value whose integer is outside 0 to 28 throws IndexOutOfRangeException.
				return hash[(int)urlList];
		}
}
