/*
 * Shows a gacha's featured characters grouped by rarity. Two GachaItemView copies are placed above
 * and below the list with this dialog passed in, so a draw attempt from them closes the dialog
 * when no character can be taken. One GachaRateCharacterListView is created per star level,
 * highest first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガチャの排出率を表示するダイアログのコントローラー。
/// </summary>
public class GachaRateDialog : NavigationView
{
	public MenuSceneGUIController guiController;

	[SerializeField] private UITable rootTable;
	[SerializeField] private UITable rarityListTable;
	[SerializeField] private UITable characterListTable;
	[SerializeField] private UIWidget topGachaItemWidget;
	[SerializeField] private UIWidget bottomGachaItemWidget;
	[SerializeField] private Prefab gachaRatePercentageViewPrefab;
	[SerializeField] private Prefab gachaRateCharacterListViewPrefab;
	[SerializeField] private Prefab gachaItemViewPrefab;
	[SerializeField] private UIScrollView scrollView;
	
	private UserGachaModel userGacha;
	private MstGachaReward[] mstGachaRewards;

	/// <summary>
	/// ガチャの排出率を初期化する。
	/// </summary>
	/// <param name="gachaData">Gacha data.</param>
	/// <param name="rewardData">Reward data.</param>
	public void Initialize(UserGachaModel gachaData, MstGachaReward[] rewardData)
	{
		userGacha = gachaData;
		mstGachaRewards = rewardData;

		UpdateRareRate();
	}

	private void UpdateRareRate()
	{
		GachaItemView topGachaItem = (GachaItemView)(InstantiateView(topGachaItemWidget.gameObject, gachaItemViewPrefab.gameObject));
		GachaItemView bottomGachaItem = (GachaItemView)(InstantiateView(bottomGachaItemWidget.gameObject, gachaItemViewPrefab.gameObject));
		topGachaItem.Initialize(userGacha, this);
		bottomGachaItem.Initialize(userGacha, this);
		// The copies inside this dialog have their rare-rate button hidden.
		topGachaItem.isRareRateButtonActive = false;
		bottomGachaItem.isRareRateButtonActive = false;
		topGachaItem.guiController = guiController;
		bottomGachaItem.guiController = guiController;

		List<int> starList = new List<int>();
		Dictionary<int, List<MstCharacter>> characterDict = new Dictionary<int, List<MstCharacter>>();

		// Rewards whose character is not found are skipped; a character listed in several rewards
		// is added once per reward.
		foreach (MstGachaReward gachaReward in mstGachaRewards) {
			MstCharacter mstCharacter = MstCharacter.FindByID(gachaReward.mst_character_id);
			if (mstCharacter == null)
			{
				continue;
			}
			int star = mstCharacter.mstCharacterRare.star;

			if(!starList.Contains(star))
			{
				starList.Add(star);
				characterDict[star] = new List<MstCharacter>();
			}
			characterDict[star].Add(mstCharacter);
		}

		// Sorting and then reversing gives descending stars, so 3, 5, 4 becomes 5, 4, 3.
		starList.Sort();
		starList.Reverse();
		foreach(var star in starList)
		{
			GachaRateCharacterListView characterListView = (GachaRateCharacterListView)(InstantiateView(characterListTable.gameObject, gachaRateCharacterListViewPrefab.gameObject));
			characterListView.Initialize(star, characterDict[star].ToArray());
		}
		// The inner table is laid out before the root table so the root uses the final list size;
		// then the scroll view returns to its start.
		characterListTable.Reposition();
		rootTable.Reposition();
		scrollView.ResetPosition();
	}

	public void OnClickCloseButton()
	{
		Remove ();
	}
}
