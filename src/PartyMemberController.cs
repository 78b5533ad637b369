/*
 * Shows one PartyMember in a CharacterIconSlot and turns the leader, helper and empty overlays on
 * or off to match it. Setting partyMember, through either Initialize, copies the member's
 * character into the slot when there is one and refreshes the overlays. Only the four-argument
 * Initialize connects taps: it stores the callbacks and points the slot's onTap and onLongPress at
 * handlers that pass this controller on. Those handlers pass it on only when the slot holds a
 * character, while OnTapEmptyIcon passes it on in any case.
 */
using System;
using UnityEngine;

public class PartyMemberController : MonoBehaviour
{
	#region Properties

	public CharacterIconSlot characterIconSlot
	{
		get;
		private set;
	}

	public PartyMember partyMember
	{
		get {
			return _partyMember;
		}
		
		// Every assignment refreshes the overlays; the slot's character is updated only when a
		// slot has been attached.
		private set {
			_partyMember = value;
			
			if (characterIconSlot != null) {
				this.characterIconSlot.character = partyMember.character;
			}
			
			UpdateView();
		}
	}

	#endregion

	#region Serialize

	[SerializeField]
	private UISprite		leaderIcon						= null;
	[SerializeField]
	private UISprite		leaderBackgroundIcon			= null;
	[SerializeField]
	private UISprite		helperIcon						= null;
	[SerializeField]
	private UISprite		helperBackgroundIcon			= null;
	[SerializeField]
	private UISprite		emptyIcon						= null;
	[SerializeField]
	private GameObject		iconSlotParentWidget			= null;

	#endregion

	#region Private Properties

	private Action<PartyMemberController>	onIconLongPress		= null;
	private Action<PartyMemberController>	onIconTap			= null;
	private PartyMember						_partyMember		= null;

	#endregion

	#region Function
	
	/// <summary>
	/// 空いてるIconを無効化するやつ
	/// </summary>
	public void SetupDisableEmpty(){ 
		// Only greys the empty icon's sprite; it stays visible and tappable.
		if (emptyIcon != null) {
			var uiSprite = emptyIcon.GetComponent<UISprite>();
			if (uiSprite != null) {
				uiSprite.spriteName = "Button_Regular_WhiteDark";
				uiSprite.color = Color.gray;
			}
		}
	}
	
	#endregion
	
	#region Public Method
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize(PartyMember partyMember)
	{
		this.partyMember = partyMember;
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize(CharacterIconSlot iconSlot, PartyMember partyMember, Action<PartyMemberController> onIconTap, Action<PartyMemberController> onIconLongPress)
	{
		// The slot and callbacks are stored first because UpdateIconEvent reads them and the
		// partyMember setter writes into the slot.
		this.characterIconSlot = iconSlot;
		this.onIconTap = onIconTap;
		this.onIconLongPress = onIconLongPress;
		UpdateIconEvent();
		Initialize(partyMember);
	}
	#endregion

	#region MonoBehaviour

	/// <summary>
	/// 有効化する時に呼ばれます
	/// </summary>
	private void OnEnable()
	{
		// When the object becomes active again, the icon is reloaded, except when there is no
		// member or no character.
		if (partyMember == null) {
			return;
		}

		if (partyMember.character == null) {
			return;
		}

		characterIconSlot.LoadIconForDeactive(this, partyMember.character);
	}

	/// <summary>
	/// 表示を更新
	/// </summary>
	private void UpdateView()
	{
		if (iconSlotParentWidget != null && characterIconSlot != null) {
			ViewController.SetAnchorsToWidget(characterIconSlot.GetComponent<UIWidget>(), iconSlotParentWidget);
		}

		if (leaderIcon != null) {
			leaderIcon.gameObject.SetActive(partyMember.isLeader);
		}

		if (leaderBackgroundIcon != null) {
			leaderBackgroundIcon.gameObject.SetActive(partyMember.isLeader);
		}

		if (helperIcon != null) {
			helperIcon.gameObject.SetActive(partyMember.isHelper);
		}

		if (helperBackgroundIcon != null) {
			helperBackgroundIcon.gameObject.SetActive(partyMember.isHelper);
		}

		if (emptyIcon != null) {
			if (partyMember.character == null) {
				emptyIcon.gameObject.SetActive(true);
			}
			else {
				emptyIcon.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// アイコンのイベントを上書きする
	/// </summary>
	private void UpdateIconEvent()
	{
		// A null tap callback leaves the slot's existing onTap unchanged; a null long-press
		// callback only logs a warning.
		if (onIconTap != null) {
			characterIconSlot.onTap = OnIconTap;
		}

		if (onIconLongPress != null) {
			characterIconSlot.onLongPress = OnIconLongPress;
		}
		else {
			Debug.LogWarning("onIconLongPress is Null:" + characterIconSlot.gameObject.name);
		}
	}

	/// <summary>
	/// キャラクターアイコンをタップした
	/// </summary>
	/// <param name="characterIconSlot">Character icon slot.</param>
	private void OnIconTap(CharacterIconSlot characterIconSlot)
	{
		Debug.LogWarning("IconTap");

		if (onIconTap != null && characterIconSlot.character != null) {
			onIconTap(this);
		}
	}
	
	/// <summary>
	/// キャラクターアイコンを長押しした
	/// </summary>
	private void OnIconLongPress(CharacterIconSlot characterIconSlot)
	{
		Debug.LogWarning("IconLongPress");
		
		if (onIconLongPress != null && characterIconSlot.character != null) {
			onIconLongPress(this);
		}
	}

	/// <summary>
	/// empty icon タップ
	/// </summary>
	public void OnTapEmptyIcon()
	{
		if (onIconTap != null ) {
			onIconTap(this);
		}
	}
	#endregion
}
