/// <summary>
/// Uses a TutorialViewList value's integer as an index into eight prefab names, so 0 gives
/// Tutorial_01.
/// </summary>
static class TutorialViewListExt
{
	public static string GetPrefabName(this TutorialViewList viewList)
	{
		string[] prefabNames = new string[]{
			"Tutorial_01",
			"Tutorial_02",
			"Tutorial_03",
			"Tutorial_04",
			"Tutorial_05",
			"Tutorial_06",
			"Tutorial_07",
			"Tutorial_08"
		};
		
		return prefabNames[(int)viewList];
	}
}
