/*
 * A sort-option button that shows a localized label for one of three sort-mode kinds and passes
 * clicks to a delegate the caller supplies. Setting any mode property rewrites the label through
 * the matching SetLocalizeKey overload. Setting isSelected pushes the value into a UIToggle on the
 * same object. Awake sets all three modes to _Max, then caches the toggle and button, and a caller
 * then picks one mode with an Initialize overload. isEnable reads and writes the cached UIButton,
 * so it depends on Awake having run.
 */
using System;
using UnityEngine;

public class SortItemButton : ViewController {
	#region field
	[SerializeField]
	private UILabel textLabel;

	/// <summary>
	/// The label shows whichever mode was last set to a value with a case; the other two keep their
	/// stored values but do not change the text.
	/// </summary>
	private StatusSortMode _statusSortMode;
	private FriendStatusSortMode _friendStatusSortMode;
	private OrderSortMode _orderSortMode;
	private bool _isSelected;
	#endregion
	#region properties
	public StatusSortMode statusSortMode{
		get{
			return _statusSortMode;
		}
		set{
			_statusSortMode = value;
			SetLocalizeKey(_statusSortMode);
		}
	}
	public FriendStatusSortMode friendStatusSortMode{
		get{
			return _friendStatusSortMode;
		}
		set{
			_friendStatusSortMode = value;
			SetLocalizeKey(_friendStatusSortMode);
		}
	}
	public OrderSortMode orderSortMode{
		get{
			return _orderSortMode;
		}
		set{
			_orderSortMode = value;
			SetLocalizeKey(_orderSortMode);
		}
	}
	public bool isSelected{
		get{
			return _isSelected;
		}
		set{
			_isSelected = value;
			// While selectedToggle is still null this has no effect, which is why Start pushes the
			// stored value again.
			SetSelectedBackgroundToggle();
		}
	}
	public bool isEnable{
		get{
			return button.isEnabled;
		}
		set{
			button.isEnabled = value;
		}
	}
	#endregion

	public Action<SortItemButton> onClickDelegate;
	private UIToggle selectedToggle;
	private UIButton button;

	private void Awake() {
		// _Max has no case in any switch, so these assignments store a no-mode state and leave the
		// label text as it was.
		statusSortMode = StatusSortMode._Max;
		friendStatusSortMode = FriendStatusSortMode._Max;
		orderSortMode = OrderSortMode._Max;
		selectedToggle = gameObject.GetComponent<UIToggle>();
		button = gameObject.GetComponent<UIButton>();
	}
	#region Initialize

	public void Initialize(OrderSortMode _orderSortMode) {
		orderSortMode = _orderSortMode;
	}
	
	public void Initialize(FriendStatusSortMode _friendStatusSortMode) {
		friendStatusSortMode = _friendStatusSortMode;
	}
	public void Initialize(StatusSortMode _statusSortMode) {
		statusSortMode = _statusSortMode;
	}
	#endregion
	void Start() {
		SetSelectedBackgroundToggle();
	}

	/// <summary>
	/// Modes without a case, including _Max, leave textLabel showing its previous text.
	/// </summary>
	private void SetLocalizeKey(StatusSortMode sortMode) {
		switch (sortMode) {
		case StatusSortMode.Type:
			textLabel.text = Localization.Format(LocalizationKey.SortStatusType);
			break;
		case StatusSortMode.Prefectures:
			textLabel.text = Localization.Format(LocalizationKey.SortStatusPrefectures);
			break;
		case StatusSortMode.Level:
			textLabel.text = Localization.Format(LocalizationKey.SortStatusLevel);
			break;
		case StatusSortMode.Hp:
			textLabel.text = Localization.Format(LocalizationKey.SortStatusHp);
			break;
		case StatusSortMode.Attack:
			textLabel.text = Localization.Format(LocalizationKey.SortStatusAttack);
			break;
		case StatusSortMode.Defence:
			textLabel.text = Localization.Format(LocalizationKey.SortStatusDefence);
			break;
		case StatusSortMode.Move:
			textLabel.text = Localization.Format(LocalizationKey.SortStatusMove);
			break;
		case StatusSortMode.Rarity:
			textLabel.text = Localization.Format(LocalizationKey.SortStatusRarity);
			break;
		case StatusSortMode.GetOrder:
			textLabel.text = Localization.Format(LocalizationKey.SortStatusGetOrder);
			break;
		case StatusSortMode.Cost:
			textLabel.text = Localization.Format(LocalizationKey.SortStatusCost);
			break;
		}
	}

	/// <summary>
	/// UserPrefecture and UserLevel reuse the same keys as the status modes Prefectures and Level.
	/// </summary>
	private void SetLocalizeKey(FriendStatusSortMode sortMode) {
		switch (sortMode) {
		case FriendStatusSortMode.UserPrefecture:
			textLabel.text = Localization.Format(LocalizationKey.SortStatusPrefectures);
			break;
		case FriendStatusSortMode.UserLevel:
			textLabel.text = Localization.Format(LocalizationKey.SortStatusLevel);
			break;
		case FriendStatusSortMode.AddFriend:
			textLabel.text = Localization.Format(LocalizationKey.SortStatusAddFriend);
			break;
		case FriendStatusSortMode.LastLogin:
			textLabel.text = Localization.Format(LocalizationKey.SortStatusLastLogin);
			break;
		}
	}

	private void SetLocalizeKey(OrderSortMode sortMode) {
		switch (sortMode) {
		case OrderSortMode.Ascending:
			textLabel.text = Localization.Format(LocalizationKey.SortOrderAscending);
			break;
		case OrderSortMode.Descending:
			textLabel.text = Localization.Format(LocalizationKey.SortOrderDescending);
			break;
		case OrderSortMode.MyPrefectures:
			textLabel.text = Localization.Format(LocalizationKey.SortOrderMyPrefectures);
			break;
		}
	}

	private void SetSelectedBackgroundToggle() {
		if (selectedToggle != null)
		{
			selectedToggle.value = isSelected;
		}
	}

	/// <summary>
	/// Passes this button, so one handler can serve several buttons and read the clicked button's
	/// mode; nothing happens when no delegate is set.
	/// </summary>
	public void OnClickButton () {
		if (onClickDelegate != null) {
			onClickDelegate(this);
		}
	}

}
