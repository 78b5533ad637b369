/// <summary>
/// ソート共通
/// </summary>

using UnityEngine;
using System.Collections.Generic;

public class SortListDialog : NavigationView 
{
	#region Field

	/// <summary>
	/// Localization keys that SetSortLabel passes to Localization.Format to get the label text for
	/// each sort mode.
	/// </summary>
	public const string statusType = "SortStatusType";
	public const string statusPrefactures = "SortStatusPrefactures";
	public const string statusLevel = "SortStatusLevel";
	public const string statusHp = "SortStatusHp";
	public const string statusAttack = "SortStatusAttack";
	public const string statusDefence = "SortStatusDefence";
	public const string statusMove = "SortStatusMove";
	public const string statusRarity = "SortStatusRarity";
	public const string statusGetOrder = "SortStatusGetOrder";
	public const string statusCost = "SortStatusCost";
	public const string orderAscending = "SortOrderAscending";
	public const string orderDescending = "SortOrderDescending";
	public const string orderMyPrefectures = "SortOrderMyPrefectures";

	[SerializeField] private UITable	statusSortUITable;
	[SerializeField] private UITable	orderSortUITable;
	[SerializeField] private UIToggle	characterLockSortUIToggle;

	private CharacterListController	characterListController;
	/// <summary>
	/// Working copies of the controller's modes; they are edited while the dialog is open and
	/// written back only in OnClickSortButton.
	/// </summary>
	private StatusSortMode			statusSortMode;
	private OrderSortMode			orderSortMode;
	private LockSortMode			lockSortMode;

	private List<SortItemButton>	statusSortItemButtonList = new List<SortItemButton>();
	private List<SortItemButton>	orderSortItemButtonList = new List<SortItemButton>();
	#endregion

	#region MonoBehaviour functions
	protected override void Awake()
	{
		base.Awake();

		// The order in which buttons are found sets the index used in Initialize: button i is
		// bound to mode i.
		foreach (var i in statusSortUITable.GetComponentsInChildren<SortItemButton>())
		{
			statusSortItemButtonList.Add(i);
		}

		foreach (var i in orderSortUITable.GetComponentsInChildren<SortItemButton>())
		{
			orderSortItemButtonList.Add(i);
		}
	}
	#endregion

	#region Public function

	public void Initialize(CharacterListController _characterListController)
	{
		characterListController = _characterListController;
		statusSortMode = characterListController.statusSortMode;
		orderSortMode = characterListController.orderSortMode;
		lockSortMode = characterListController.lockSortMode;

		// Requires each list to hold at least _Max buttons, since index i is read for every mode
		// below _Max.
		for (int i=0; i<(int)StatusSortMode._Max; i++)
		{
			StatusSortMode mode = (StatusSortMode)i;

			statusSortItemButtonList[i].Initialize(mode);
			statusSortItemButtonList[i].onClickDelegate = OnSortModeSelect;
			// Preselects the button whose mode equals the controller's current mode, so the dialog
			// opens showing the active sort.
			statusSortItemButtonList[i].isSelected = mode == characterListController.statusSortMode;
		}

		for (int i=0; i<(int)OrderSortMode._Max; i++)
		{
			OrderSortMode mode = (OrderSortMode)i;
			
			orderSortItemButtonList[i].Initialize(mode);
			orderSortItemButtonList[i].onClickDelegate = OnSortModeSelect;
			orderSortItemButtonList[i].isSelected = mode == characterListController.orderSortMode;
		}

		// Runs after both lists are bound, so the prefecture-order button's enabled state matches
		// the status mode taken from the controller.
		ActiveOrderPrefecturesButton();

		// The toggle mirrors the lock mode here and is read back in
		// OnClickCharacterLockSortButton.
		if (lockSortMode == LockSortMode.On)
		{
			characterLockSortUIToggle.value = true;
		}
		else
		{
			characterLockSortUIToggle.value = false;
		}
	}

	#endregion

	#region private function
	private void SortModeSelect(SortItemButton sortItemButton)
	{
		if (sortItemButton == null) { return; }

		// Only a field that is not _Max is copied, so a button changes just the kinds of mode it
		// holds.
		if (sortItemButton.statusSortMode != StatusSortMode._Max)
		{
			statusSortMode = sortItemButton.statusSortMode;
		}
		
		if (sortItemButton.orderSortMode != OrderSortMode._Max)
		{
			orderSortMode = sortItemButton.orderSortMode;
		}

		// Re-checked after every pick, since choosing a status other than Prefectures can leave
		// the MyPrefectures order selected.
		ActiveOrderPrefecturesButton();
	}

	/// <summary>
	/// 出身地ソートでないときに「自分の出身地に近い順」が選ばれていたら、
	/// 先頭の並び順の選択に戻す
	/// </summary>
	private void ActiveOrderPrefecturesButton()
	{
		SortItemButton orderMyPrefecturesButton = orderSortItemButtonList[(int)OrderSortMode.MyPrefectures];
		// The MyPrefectures order button is enabled only while the status mode is Prefectures.
		orderMyPrefecturesButton.isEnable = (statusSortMode == StatusSortMode.Prefectures);

		if (!orderMyPrefecturesButton.isEnable && orderSortMode == OrderSortMode.MyPrefectures)
		{
			// Falls back to the button at index 0, which Initialize bound to order mode 0.
			// Selecting it through SortModeSelect also updates the stored order mode.
			// SortModeSelect then calls this method once more, and the check above runs again
			// against the new mode.
			SortItemButton orderDescendingButton = orderSortItemButtonList[0];
			orderDescendingButton.isSelected = true;
			SortModeSelect(orderDescendingButton);
		}
	}
	#endregion

	#region UI callback
	/// <summary>
	/// Set as every button's click delegate in Initialize.
	/// </summary>
	public void OnSortModeSelect(SortItemButton sortItemButton)
	{
		SortModeSelect(sortItemButton);
	}

	public void OnClickCharacterLockSortButton()
	{
		// Copies the toggle's current value into the pending lock mode; it takes effect only when
		// the sort button is pressed.
		if (characterLockSortUIToggle.value)
		{
			lockSortMode = LockSortMode.On;
		}
		else
		{
			lockSortMode = LockSortMode.Off;
		}
	}

	public void OnClickSortButton()
	{
		// The controller is changed and re-sorted only when at least one of the three modes
		// differs; the dialog closes either way.
		if  (characterListController.statusSortMode != statusSortMode ||
			 characterListController.orderSortMode != orderSortMode ||
			 characterListController.lockSortMode != lockSortMode)
		{
			characterListController.statusSortMode = statusSortMode;
			characterListController.orderSortMode = orderSortMode;
			characterListController.lockSortMode = lockSortMode;

			characterListController.SortCharacterList();
		}
		Remove();
	}

	/// <summary>
	/// Static helper for other views that sets each label from the matching localization key. A
	/// null label is skipped, and a mode with no case, such as _Max, leaves its label unchanged.
	/// </summary>
	public static void SetSortLabel(StatusSortMode statusMode, UILabel statusSortLabel,  OrderSortMode orderMode, UILabel orderSortLabel)
	{
		if (statusSortLabel != null)
		{
			switch (statusMode)
			{
				case StatusSortMode.Type:
				statusSortLabel.text = Localization.Format(statusType);
				break;

				case StatusSortMode.Prefectures:
				statusSortLabel.text = Localization.Format(statusPrefactures);
				break;
				
				case StatusSortMode.Level:
				statusSortLabel.text = Localization.Format(statusLevel);
				break;

				case StatusSortMode.Hp:
				statusSortLabel.text = Localization.Format(statusHp);
				break;

				case StatusSortMode.Attack:
				statusSortLabel.text = Localization.Format(statusAttack);
				break;

				case StatusSortMode.Defence:
				statusSortLabel.text = Localization.Format(statusDefence);
				break;

				case StatusSortMode.Move:
				statusSortLabel.text = Localization.Format(statusMove);
				break;

				case StatusSortMode.Rarity:
				statusSortLabel.text = Localization.Format(statusRarity);
				break;

				case StatusSortMode.GetOrder:
				statusSortLabel.text = Localization.Format(statusGetOrder);
				break;

				case StatusSortMode.Cost:
				statusSortLabel.text = Localization.Format(statusCost);
				break;
			}
		}

		// Uses Unity's object truth test, which is also false for a destroyed label.
		if (orderSortLabel)
		{
			switch (orderMode)
			{
				case OrderSortMode.Ascending:
				orderSortLabel.text = Localization.Format(orderAscending);
				break;
				
				case OrderSortMode.Descending:
				orderSortLabel.text = Localization.Format(orderDescending);
				break;

				case OrderSortMode.MyPrefectures:
				orderSortLabel.text = Localization.Format(orderMyPrefectures);
				break;
			}
		}
	}
	#endregion
}
