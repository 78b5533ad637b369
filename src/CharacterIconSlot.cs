/*
 * Shows one character as a tappable slot in a list or grid: the portrait, a parameter label and
 * badges for selection, shading, party, leader, helper, friend, rarity, prefecture name, select
 * number, lock and new status. Most public flag properties store their value and then call one
 * refresh method (UpdateWidget, UpdateLabels, UpdateTypeFrame or UpdateSelectSprite), or switch
 * one view directly. Assigning character or unitController runs the full UpdateVisual pass and
 * then UpdateCollider. The portrait loads asynchronously through character.LoadIcon, with imageID
 * and loadRequest tracking which load is current. OnEnable restarts a load that was pending when
 * the object was inactive.
 */
using System;
using UnityEngine;

public class CharacterIconSlot : ViewController
{
	public enum SelectIconsState
	{
		None,
		Sale,
		EvolutionBase,
		Material,
		CompositionBase
	}

	public enum IconSlotMode
	{
		Menu,
		Battle
	}

	/// <summary>
	/// Written by the four isShowSelect* setters. It holds the state of whichever setter ran last,
	/// or None after any of them is set to false.
	/// </summary>
	public SelectIconsState selectIconState;

	/// <summary>
	/// True from the start of an icon load until its callback runs. UpdateIcon uses it to keep the
	/// cached sprite hidden while a load is pending, and OnEnable uses it to restart a load.
	/// </summary>
	private bool loadRequest;

	private bool _isSelected;

	private bool _isShowSelectSaleIcon;

	private bool _isShowSelectEvolutionBaseIcon;

	private bool _isShowSelectMaterialIcon;

	private bool _isShowSelectCompositionBaseIcon;

	/// <summary>
	/// Serialized, so the starting shade can be set on the prefab.
	/// </summary>
	[SerializeField]
	private bool _isShaded;

	private bool _isShowRarityIcon = true;

	private bool _isShowBlankIcon;

	private bool _isShowPartyIcon;

	private bool _isShowLeaderIcon;

	private bool _isShowHelperIcon;

	private bool _isShowFriendIcon;

	private bool _isTapEnable = true;

	private bool _isShowPrefectureNameUI;

	private bool _isShowSelectNumIcon;

	public int listPositionNumber = -1;

	private bool _isShowLevel;

	private bool _isShowCost;

	private bool _isShowHp;

	private bool _isShowAttack;

	private bool _isShowDefence;

	private bool _isShowMove;

	private bool _isShowFormerFrame;

	private bool _isShowLatterFrame;

	private bool _isShowNonGetFrame;

	private bool _isShowLockedIcon;

	private bool _isShowNewLabel;

	/// <summary>
	/// When true, UpdateCollider enables the collider only while a character is assigned. When
	/// false, the collider is always enabled.
	/// </summary>
	private bool _colliderOffWhenDeactive;

	[SerializeField]
	private UIDragScrollView dragScrollView;

	[SerializeField]
	private Transform selectView;

	[SerializeField]
	private Transform shadeView;

	[SerializeField]
	private UI2DSprite characterIcon;

	[SerializeField]
	private Transform blankIconView;

	[SerializeField]
	private Transform lockedView;

	[SerializeField]
	private Transform newCharacterView;

	[SerializeField]
	private Transform leaderCharacterView;

	[SerializeField]
	private Transform helperCharacterView;

	[SerializeField]
	private Transform friendCharacterView;

	[SerializeField]
	private Transform partyIconView;

	[SerializeField]
	private Transform rarityView;

	[SerializeField]
	private Transform prefectureNameView;

	[SerializeField]
	private Transform selectNumberView;

	[SerializeField]
	private UILabel paramLabel;

	[SerializeField]
	private UILabel selectNumLabel;

	[SerializeField]
	private CharacterIconFrame frameWidgets;

	[SerializeField]
	private PrefectureNameWidget prefectureNameWidgets;

	[SerializeField]
	private SelectIcon selectIconWidgets;

	[SerializeField]
	private UISprite unknownIcon;

	private bool _isUnkonownIconAppear;

	[SerializeField]
	private UIWidget leftTop;

	/// <summary>
	/// The four corner flags start true, matching widgets that are visible by default.
	/// </summary>
	private bool _isLeftTopIconsAppear = true;

	[SerializeField]
	private UIWidget leftBottom;

	private bool _isLeftBottomIconAppear = true;

	[SerializeField]
	private UIWidget rightTop;

	private bool _isRightTopIconAppear = true;

	[SerializeField]
	private UIWidget rightBottom;

	private bool _isRightBottomIconAppear = true;

	/// <summary>
	/// Image id of the most recent icon request. UpdateIcon compares it with the model's id so that
	/// an image already requested is not loaded again.
	/// </summary>
	private int imageID;

	/// <summary>
	/// Last sprite that finished loading. UpdateIcon reuses it when no new load is needed.
	/// </summary>
	private Sprite imageSptite;

	/// <summary>
	/// Copied into selectNumLabel only on the next UpdateWidget. Assigning it alone does not
	/// redraw.
	/// </summary>
	public int selectedNumber;

	private bool _isLockedIconAppear;

	private UnitController _unitController;

	private Character _character;

	/// <summary>
	/// Called by OnTap only while isTapEnable is true. onLongPress has no such gate.
	/// </summary>
	public Action<CharacterIconSlot> onTap;

	public Action<CharacterIconSlot> onLongPress;

	private IconSlotMode _iconSlotMode;

	public bool isSelected
	{
		get
		{
			return _isSelected;
		}
		set
		{
			_isSelected = value;
			UpdateWidget();
		}
	}

	public bool isShowSelectSaleIcon
	{
		get
		{
			return _isShowSelectSaleIcon;
		}
		set
		{
			// Turning this on also shades the icon, and turning it off unshades it, whatever
			// shading was set before. The other three select flags are not cleared, so several can
			// be true while selectIconState names only the last one set.
			selectIconState = ((!value) ? SelectIconsState.None : SelectIconsState.Sale);
			_isShowSelectSaleIcon = value;
			UpdateSelectSprite();
			isShaded = value;
		}
	}

	public bool isShowSelectEvolutionBaseIcon
	{
		get
		{
			return _isShowSelectEvolutionBaseIcon;
		}
		set
		{
			selectIconState = ((!value) ? SelectIconsState.None : SelectIconsState.EvolutionBase);
			_isShowSelectEvolutionBaseIcon = value;
			UpdateSelectSprite();
			isShaded = value;
		}
	}

	public bool isShowSelectMaterialIcon
	{
		get
		{
			return _isShowSelectMaterialIcon;
		}
		set
		{
			selectIconState = ((!value) ? SelectIconsState.None : SelectIconsState.Material);
			_isShowSelectMaterialIcon = value;
			UpdateSelectSprite();
			isShaded = value;
		}
	}

	public bool isShowSelectCompositionBaseIcon
	{
		get
		{
			return _isShowSelectCompositionBaseIcon;
		}
		set
		{
			selectIconState = ((!value) ? SelectIconsState.None : SelectIconsState.CompositionBase);
			_isShowSelectCompositionBaseIcon = value;
			UpdateSelectSprite();
			isShaded = value;
		}
	}

	public bool isShaded
	{
		get
		{
			return _isShaded;
		}
		set
		{
			_isShaded = value;
			UpdateWidget();
		}
	}

	public bool isShowBlankIcon
	{
		get
		{
			return _isShowBlankIcon;
		}
		set
		{
			_isShowBlankIcon = value;
			UpdateWidget();
		}
	}

	public bool isShowPartyIcon
	{
		get
		{
			return _isShowPartyIcon;
		}
		set
		{
			_isShowPartyIcon = value;
			UpdateWidget();
		}
	}

	public bool isShowLeaderIcon
	{
		get
		{
			return _isShowLeaderIcon;
		}
		set
		{
			_isShowLeaderIcon = value;
			UpdateWidget();
		}
	}

	public bool isShowHelperIcon
	{
		get
		{
			return _isShowHelperIcon;
		}
		set
		{
			_isShowHelperIcon = value;
			UpdateWidget();
		}
	}

	public bool isShowFriendIcon
	{
		get
		{
			return _isShowFriendIcon;
		}
		set
		{
			_isShowFriendIcon = value;
			UpdateWidget();
		}
	}

	public bool isShowRarityIcon
	{
		get
		{
			return _isShowRarityIcon;
		}
		set
		{
			_isShowRarityIcon = value;
			UpdateWidget();
		}
	}

	public bool isShowPrefectureNameUI
	{
		get
		{
			return _isShowPrefectureNameUI;
		}
		set
		{
			_isShowPrefectureNameUI = value;
			UpdateWidget();
		}
	}

	public bool isShowSelectNumIcon
	{
		get
		{
			return _isShowSelectNumIcon;
		}
		set
		{
			_isShowSelectNumIcon = value;
			UpdateWidget();
		}
	}

	public bool isShowLevel
	{
		get
		{
			return _isShowLevel;
		}
		set
		{
			// The six label flags are exclusive. Each setter clears all of them first, so after
			// isShowLevel = true and then isShowHp = true, only Hp remains. Setting any of them to
			// false clears them all.
			SetLabelFalse();
			_isShowLevel = value;
			UpdateLabels();
		}
	}

	public bool isShowCost
	{
		get
		{
			return _isShowCost;
		}
		set
		{
			SetLabelFalse();
			_isShowCost = value;
			UpdateLabels();
		}
	}

	public bool isShowHp
	{
		get
		{
			return _isShowHp;
		}
		set
		{
			SetLabelFalse();
			_isShowHp = value;
			UpdateLabels();
		}
	}

	public bool isShowAttack
	{
		get
		{
			return _isShowAttack;
		}
		set
		{
			SetLabelFalse();
			_isShowAttack = value;
			UpdateLabels();
		}
	}

	public bool isShowDefence
	{
		get
		{
			return _isShowDefence;
		}
		set
		{
			SetLabelFalse();
			_isShowDefence = value;
			UpdateLabels();
		}
	}

	public bool isShowMove
	{
		get
		{
			return _isShowMove;
		}
		set
		{
			SetLabelFalse();
			_isShowMove = value;
			UpdateLabels();
		}
	}

	public bool isShowFormerFrame
	{
		get
		{
			return _isShowFormerFrame;
		}
		set
		{
			_isShowFormerFrame = value;
			UpdateTypeFrame();
		}
	}

	public bool isShowLatterFrame
	{
		get
		{
			return _isShowLatterFrame;
		}
		set
		{
			_isShowLatterFrame = value;
			UpdateTypeFrame();
		}
	}

	public bool isShowNonGetFrame
	{
		get
		{
			return _isShowNonGetFrame;
		}
		set
		{
			_isShowNonGetFrame = value;
			UpdateTypeFrame();
		}
	}

	public bool isShowLockedIcon
	{
		get
		{
			return _isShowLockedIcon;
		}
		set
		{
			_isShowLockedIcon = value;
			// Switches the lock view directly without a refresh. A later UpdateWidget replaces
			// this with character.locked, but only while isLockedIconAppear is true.
			if (lockedView != null)
			{
				lockedView.gameObject.SetActive(_isShowLockedIcon);
			}
		}
	}

	public bool isShowNewLabel
	{
		get
		{
			return _isShowNewLabel;
		}
		set
		{
			_isShowNewLabel = value;
			// A later UpdateWidget replaces this with character.isNew whenever newCharacterView is
			// assigned, so this value lasts only until the next refresh.
			if (newCharacterView != null)
			{
				newCharacterView.gameObject.SetActive(_isShowNewLabel);
			}
		}
	}

	public bool colliderOffWhenDeactive
	{
		get
		{
			return _colliderOffWhenDeactive;
		}
		set
		{
			_colliderOffWhenDeactive = value;
			UpdateCollider();
		}
	}

	public bool isTapEnable
	{
		get
		{
			return _isTapEnable;
		}
		set
		{
			// Only stored here. It is read by OnTap and written by the static helpers at the end
			// of the class.
			_isTapEnable = value;
		}
	}

	public bool isUnknownIconAppear
	{
		get
		{
			return _isUnkonownIconAppear;
		}
		set
		{
			_isUnkonownIconAppear = value;
			// unknownIcon must be assigned. There is no null check here, unlike isShowLockedIcon.
			unknownIcon.gameObject.SetActive(value);
		}
	}

	public UIScrollView scrollView
	{
		set
		{
			// Passes the list's scroll view to the drag component, so drags that start on this
			// slot scroll the list.
			dragScrollView.scrollView = value;
		}
	}

	public bool isLeftTopIconsAppear
	{
		get
		{
			return _isLeftTopIconsAppear;
		}
		set
		{
			_isLeftTopIconsAppear = value;
			// The corner setters switch their widget directly and do not refresh anything else.
			// Each widget must be assigned.
			leftTop.gameObject.SetActive(value);
		}
	}

	public bool isLeftBottomIconAppear
	{
		get
		{
			return _isLeftBottomIconAppear;
		}
		set
		{
			_isLeftBottomIconAppear = value;
			leftBottom.gameObject.SetActive(value);
		}
	}

	public bool isRightTopIconAppear
	{
		get
		{
			return _isRightTopIconAppear;
		}
		set
		{
			_isRightTopIconAppear = value;
			rightTop.gameObject.SetActive(value);
		}
	}

	public bool isRightBottomIconAppear
	{
		get
		{
			return _isRightBottomIconAppear;
		}
		set
		{
			_isRightBottomIconAppear = value;
			rightBottom.gameObject.SetActive(value);
		}
	}

	public bool isLockedIconAppear
	{
		get
		{
			return _isLockedIconAppear;
		}
		set
		{
			_isLockedIconAppear = value;
			lockedView.gameObject.SetActive(value);
		}
	}

	public UnitController unitController
	{
		get
		{
			return _unitController;
		}
		set
		{
			_unitController = value;
			// The value and its unit must be non-null, because the character is read from them
			// straight away.
			character = _unitController.unit.character;
			UpdateVisual();
			UpdateCollider();
		}
	}

	public Character character
	{
		get
		{
			return _character;
		}
		set
		{
			_character = value;
			// Null is allowed. It clears the slot: the icon, badges and label hide, and the blank
			// view shows if isShowBlankIcon is set.
			UpdateVisual();
			UpdateCollider();
		}
	}

	public virtual void OnTap()
	{
		if (onTap != null && isTapEnable)
		{
			onTap(this);
		}
	}

	public virtual void OnLongPress()
	{
		if (onLongPress != null)
		{
			onLongPress(this);
		}
	}

	public IconSlotMode iconSlotMode
	{
		get
		{
			return _iconSlotMode;
		}
		set
		{
			_iconSlotMode = value;
			UpdateTypeFrame();
		}
	}

	private void UpdateVisual()
	{
		if (blankIconView != null)
		{
			// The blank placeholder appears only when it is requested and the slot has no
			// character.
			if (isShowBlankIcon && character == null)
			{
				blankIconView.gameObject.SetActive(true);
			}
			else
			{
				blankIconView.gameObject.SetActive(false);
			}
		}
		if (shadeView != null)
		{
			shadeView.gameObject.SetActive(isShaded);
		}
		// Labels and badges are refreshed first, then the portrait, then the type frame.
		UpdateLabels();
		UpdateWidget();
		UpdateIcon();
		UpdateTypeFrame();
	}

	private void UpdateLabels()
	{
		if (!(paramLabel != null))
		{
			return;
		}
		// Hidden first, so the label stays hidden when there is no character or no label flag is
		// set. Level is checked first, then Hp, Cost, Attack, Defence and Move. Each value goes
		// through its GameParameter limit function before it is formatted.
		paramLabel.gameObject.SetActive(false);
		if (character != null)
		{
			if (isShowLevel)
			{
				paramLabel.gameObject.SetActive(true);
				paramLabel.text = "Lv" + GameParameter.LimitLevel(character.level);
			}
			else if (isShowHp)
			{
				paramLabel.gameObject.SetActive(true);
				paramLabel.text = GameParameter.LimitStatusParam(character.maxHp).ToString();
			}
			else if (isShowCost)
			{
				paramLabel.gameObject.SetActive(true);
				paramLabel.text = "コスト " + GameParameter.LimitCost(character.cost);
			}
			else if (isShowAttack)
			{
				paramLabel.gameObject.SetActive(true);
				paramLabel.text = GameParameter.LimitStatusParam(character.attack).ToString();
			}
			else if (isShowDefence)
			{
				paramLabel.gameObject.SetActive(true);
				paramLabel.text = GameParameter.LimitStatusParam(character.defense).ToString();
			}
			else if (isShowMove)
			{
				paramLabel.gameObject.SetActive(true);
				paramLabel.text = GameParameter.LimitStatusParam(character.move).ToString();
			}
		}
	}

	private void SetLabelFalse()
	{
		_isShowLevel = false;
		_isShowCost = false;
		_isShowHp = false;
		_isShowAttack = false;
		_isShowDefence = false;
		_isShowMove = false;
	}

	private void UpdateWidget()
	{
		// A TypeIcon on the same GameObject receives the character's type, or null for an empty
		// slot.
		TypeIcon typeIcon = base.gameObject.GetComponent<TypeIcon>();
		if (typeIcon != null)
		{
			if (character != null)
			{
				typeIcon.mstCharacterType = character.mstCharacterType;
			}
			else
			{
				typeIcon.mstCharacterType = null;
			}
		}
		if (rarityView != null)
		{
			// Rarity shows only when the flag is set, a character exists and a RarityGauge sits on
			// the same GameObject. If any of these is missing, the view hides even though
			// isShowRarityIcon is true.
			bool flag = false;
			if (isShowRarityIcon && character != null)
			{
				RarityGauge component = base.gameObject.GetComponent<RarityGauge>();
				if (component != null)
				{
					component.gaugeValue = character.mstCharacterRare.star;
					flag = true;
				}
			}
			rarityView.gameObject.SetActive(flag);
		}
		// This code changes the lock view only while isLockedIconAppear is true. Otherwise it
		// leaves whatever isShowLockedIcon last set.
		if (lockedView != null && isLockedIconAppear)
		{
			if (character != null)
			{
				lockedView.gameObject.SetActive(character.locked);
			}
			else
			{
				lockedView.gameObject.SetActive(false);
			}
		}
		if (prefectureNameView != null)
		{
			// With a character and a widget, visibility follows the flag, and the label text is
			// refreshed even when it is hidden.
			if (character != null && prefectureNameWidgets != null)
			{
				prefectureNameView.gameObject.SetActive(isShowPrefectureNameUI);
				prefectureNameWidgets.prefecture = character.prefecture;
				prefectureNameWidgets.UpdateLabel();
			}
			else
			{
				prefectureNameView.gameObject.SetActive(false);
			}
		}
		if (selectView != null)
		{
			selectView.gameObject.SetActive(isSelected);
		}
		// Each badge from here on follows its flag only while a character is set, so an empty slot
		// hides every one of them.
		if (partyIconView != null)
		{
			if (character != null)
			{
				partyIconView.gameObject.SetActive(isShowPartyIcon);
			}
			else
			{
				partyIconView.gameObject.SetActive(false);
			}
		}
		if (newCharacterView != null)
		{
			if (character != null)
			{
				newCharacterView.gameObject.SetActive(character.isNew);
			}
			else
			{
				newCharacterView.gameObject.SetActive(false);
			}
		}
		if (leaderCharacterView != null)
		{
			if (character != null)
			{
				leaderCharacterView.gameObject.SetActive(isShowLeaderIcon);
			}
			else
			{
				leaderCharacterView.gameObject.SetActive(false);
			}
		}
		if (helperCharacterView != null)
		{
			if (character != null)
			{
				helperCharacterView.gameObject.SetActive(isShowHelperIcon);
			}
			else
			{
				helperCharacterView.gameObject.SetActive(false);
			}
		}
		if (friendCharacterView != null)
		{
			if (character != null)
			{
				friendCharacterView.gameObject.SetActive(isShowFriendIcon);
			}
			else
			{
				friendCharacterView.gameObject.SetActive(false);
			}
		}
		if (selectNumberView != null)
		{
			if (character != null)
			{
				selectNumberView.gameObject.SetActive(isShowSelectNumIcon);
				if (selectNumLabel != null)
				{
					selectNumLabel.text = selectedNumber.ToString();
				}
			}
			else
			{
				selectNumberView.gameObject.SetActive(false);
			}
		}
		if (shadeView != null)
		{
			shadeView.gameObject.SetActive(isShaded);
		}
	}

	private void UpdateIcon()
	{
		if (character != null)
		{
			if (characterIcon != null)
			{
				// Loads only when the user character's image id differs from the last one
				// requested. The icon stays hidden until the sprite arrives.
				if (character.userCharacterModel != null && character.userCharacterModel.mstCharacter != null && character.userCharacterModel.mstCharacter.image_id != imageID)
				{
					characterIcon.gameObject.SetActive(false);
					loadRequest = true;
					// Captured per request, so a late callback from an earlier load is ignored.
					// Example: a reused slot asks for image 10 and then image 12. When 10 arrives,
					// imageID is 12 and that sprite is dropped.
					int requestedID = character.userCharacterModel.mstCharacter.image_id;
					imageID = requestedID;
					StartCoroutine(character.LoadIcon(this, delegate(Sprite spr)
					{
						if (imageID != requestedID)
						{
							return;
						}
						loadRequest = false;
						if (characterIcon != null && character != null)
						{
							characterIcon.gameObject.SetActive(true);
							characterIcon.sprite2D = spr;
							imageSptite = spr;
						}
					}));
				}
				// This else-if pairs with the enemy check, not with the user-model check. After a
				// user-model load starts, the else branch is still reached, but loadRequest is
				// true, so the old sprite stays hidden.
				if (character.enemyCharacterModel != null && character.enemyCharacterModel.image_id != imageID)
				{
					characterIcon.gameObject.SetActive(false);
					loadRequest = true;
					StartCoroutine(character.LoadIcon(this, delegate(Sprite spr)
					{
						loadRequest = false;
						if (characterIcon != null && character != null && spr != null)
						{
							characterIcon.gameObject.SetActive(true);
							characterIcon.sprite2D = spr;
							imageSptite = spr;
						}
					}));
					// For enemies, imageID is recorded after the load starts, and no
					// stale-callback check is made. A null sprite leaves the icon hidden.
					imageID = character.enemyCharacterModel.image_id;
				}
				else if (!loadRequest && imageSptite != null)
				{
					characterIcon.gameObject.SetActive(true);
					characterIcon.sprite2D = imageSptite;
				}
			}
		}
		else
		{
			// characterIcon must be assigned here, because this branch has no null check.
			characterIcon.gameObject.SetActive(false);
		}
	}

	private void UpdateCollider()
	{
		// base.collider must exist. The BoxCollider is then handed to AdjustColliderDepth.
		if (colliderOffWhenDeactive)
		{
			bool flag = character != null;
			base.collider.enabled = flag;
		}
		else
		{
			base.collider.enabled = true;
		}
		AdjustColliderDepth(base.GetComponent<BoxCollider>());
	}

	public void UpdateEmptyView()
	{
		// The order matters. The isShowBlankIcon setter only runs UpdateWidget, so the blank view
		// is switched on by the UpdateVisual that clearing the character triggers, and that pass
		// needs the flag already set.
		isShowBlankIcon = true;
		character = null;
	}

	private void UpdateTypeFrame()
	{
		if (frameWidgets != null)
		{
			// The frame is reset before it is redrawn, so a frame from an earlier state does not
			// stay visible.
			frameWidgets.ResetIconFrameActive();
			frameWidgets.UpdateVisual();
		}
	}

	private void UpdateSelectSprite()
	{
		if (selectIconWidgets != null)
		{
			selectIconWidgets.UpdateVisual();
		}
	}

	private void OnEnable()
	{
		// loadRequest is still true here if a load was pending when the object became inactive,
		// because deactivating a GameObject stops its coroutines.
		if (loadRequest && characterIcon != null)
		{
			LoadIconForDeactive(this, character);
		}
	}

	/// <summary>
	/// The caller supplies the coroutine runner, so an active object can drive the load while this
	/// slot is inactive. A null character returns without loading and without calling onComplete.
	/// </summary>
	public void LoadIconForDeactive(MonoBehaviour coroutineRunnner, Character character, Action onComplete = null)
	{
		if (character == null)
		{
			return;
		}
		characterIcon.gameObject.SetActive(false);
		loadRequest = true;
		coroutineRunnner.StartCoroutine(character.LoadIcon(coroutineRunnner, delegate(Sprite spr)
		{
			loadRequest = false;
			if (!(characterIcon == null) && character != null)
			{
				characterIcon.gameObject.SetActive(true);
				characterIcon.sprite2D = spr;
				imageSptite = spr;
				// imageID is recorded before the character assignment. That assignment runs
				// UpdateVisual, and its UpdateIcon compares imageID with the model's image id.
				imageID = character.image_id;
				this.character = character;
				// onComplete runs only when the icon still exists and the character is non-null.
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}));
	}

	public void SetSimpleIconView(bool dispFrame = true)
	{
		// Writes backing fields directly so that the setters' refreshes are skipped, then
		// refreshes once. The select flags are cleared without going through the select setters,
		// so their shading side effect does not run.
		selectIconState = SelectIconsState.None;
		_isShowSelectSaleIcon = false;
		_isShowSelectEvolutionBaseIcon = false;
		_isShowSelectMaterialIcon = false;
		_isShowSelectCompositionBaseIcon = false;
		UpdateSelectSprite();
		_isSelected = false;
		_isShaded = false;
		_isShowBlankIcon = false;
		_isShowPartyIcon = false;
		_isShowLeaderIcon = false;
		_isShowHelperIcon = false;
		_isShowFriendIcon = false;
		_isShowRarityIcon = false;
		_isShowPrefectureNameUI = false;
		_isShowSelectNumIcon = false;
		UpdateWidget();
		SetLabelFalse();
		UpdateLabels();
		if (dispFrame)
		{
			UpdateTypeFrame();
		}
		else
		{
			// With dispFrame false, the frame flags are cleared and the whole frame object is
			// hidden instead of being redrawn.
			_isShowFormerFrame = false;
			_isShowLatterFrame = false;
			_isShowNonGetFrame = false;
			if (frameWidgets != null)
			{
				frameWidgets.gameObject.SetActive(false);
			}
		}
		// These go through their setters, which switch the views directly. The new label is later
		// replaced by character.isNew on the next UpdateWidget.
		isShowNewLabel = false;
		isUnknownIconAppear = false;
		isLeftTopIconsAppear = false;
		isLeftBottomIconAppear = false;
		isRightTopIconAppear = false;
		isRightBottomIconAppear = false;
	}

	public static void ChangeInPartyWidget(CharacterIconSlot slot, bool enable)
	{
		// A party member is shaded, shows the party badge and ignores taps. Passing false reverses
		// all three.
		slot.isShaded = enable;
		slot.isShowPartyIcon = enable;
		slot.isTapEnable = !enable;
	}

	public static void ChangeSelectable(CharacterIconSlot slot, bool selectable)
	{
		// Any later isShowSelect* assignment overwrites the shading set here.
		slot.isShaded = !selectable;
		slot.isTapEnable = selectable;
	}
}
