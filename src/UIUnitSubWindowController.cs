/*
 * Battle sub-window that shows one unit's stats, skills, active buffs and ailments, and an
 * interrupt button. The unit and unitController properties must be set before Start, which calls
 * UpdateView once. UpdateView fills the labels, loads the special-skill range texture
 * asynchronously and adds one status item for each health entry it shows.
 * ShowSkillEmitGuideIconsTurnWait picks guide-icon sprites from the controller's special skill.
 * Setting activeInterrupt decides whether the interrupt button is hidden, enabled or greyed, and
 * pressing it removes the window and then raises OnInterrupt.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIUnitSubWindowController : NavigationView
{
	const string SKILL_EMIT_GUIDE_ICON_NAME = "SkillEmitGuideIcon_";

	private bool _activeInterrupt = false;

	public Unit unit { get; set; }

	public UnitController unitController { get; set; }

	/// <summary>
	/// True shows the player background and false the enemy one; only UpdateView reads it, so set
	/// it before Start.
	/// </summary>
	public bool isBackgroundChangeFlag = false;

	public Action<UIUnitSubWindowController> OnInterrupt;

	[SerializeField]
	private CharacterIconSlot characterIconSlot;

	[SerializeField]
	private UILabel characterNameLabel;

	[SerializeField]
	private UILabel hpLabel;

	[SerializeField]
	private UILabel powerLabel;

	[SerializeField]
	private UILabel castlePowerLabel;

	[SerializeField]
	private UILabel defenseLabel;

	[SerializeField]
	private UILabel moveLabel;

	[SerializeField]
	private UILabel comboSkillNameLabel;

	[SerializeField]
	private UILabel comboSkillDescriptionLabel;

	[SerializeField]
	private UILabel specialSkillLabel;

	[SerializeField]
	private UILabel specialSkillDescriptionLabel;

	[SerializeField]
	private UILabel levelLabel;

	[SerializeField]
	private UIWidget TurnWaitWidget;

	[SerializeField]
	private UILabel TurnWaitLabel;

	[SerializeField]
	private UISprite[] skillEmitGuideIcons;

	[SerializeField]
	private UIButton interruptButton;

	[SerializeField]
	private UISprite interruptButtonSprite;

	[SerializeField]
	private UILabel maxHpLabel;

	[SerializeField]
	private Prefab unitStatusItemPrefab;

	[SerializeField]
	private UIGrid statusGridView;

	[SerializeField]
	private UIGrid changingStateGridView;

	[SerializeField]
	private UITexture skillArea;

	[SerializeField]
	private UISprite backgroundPlayer;

	[SerializeField]
	private UISprite backgroundEnemy;

	public bool activeInterrupt
	{
		get { 
			return _activeInterrupt;	
		}
		set {
			_activeInterrupt = value;
			// Every assignment redraws the button through UpdateInterruptButtonView, which needs a
			// BattleController instance with a battle.
			UpdateInterruptButtonView ();
		}
	}
	
	void Start()
	{
		UpdateView();
	}
	
	public void UpdateView()
	{
		characterIconSlot.character = unit.character;
		
		characterNameLabel.text = unit.name;
		hpLabel.text = unit.hp.ToString();
		powerLabel.text = unit.baseAttack.ToString();
		castlePowerLabel.text = unit.baseCastleAttack.ToString();
		defenseLabel.text = unit.baseDefense.ToString();
		moveLabel.text = unit.character.move.ToString();
		maxHpLabel.text = unit.baseMaxHp.ToString();

		MstCharacterComboSkill mstCharacterComboSkill = unit.character.mstComboSkill;
		if (mstCharacterComboSkill != null)
		{
			comboSkillNameLabel.text = mstCharacterComboSkill.name;
			comboSkillDescriptionLabel.text = mstCharacterComboSkill.description;
		}

		MstCharacterSpecialSkill mstCharacterSpecialSkill = unit.character.mstSpecialSkill;
		if (mstCharacterSpecialSkill != null)
		{
			specialSkillLabel.text = mstCharacterSpecialSkill.name;
			specialSkillDescriptionLabel.text = MstCharacterSpecialSkill.GetSpecialSkillDescription (unit.turnSkillID , unit.turnSkillLevel);
			// The range image loads in a coroutine on this component, and skillArea keeps its
			// previous texture until the callback assigns the loaded one.
			StartCoroutine(unit.character.LoadSpecialSkillRangeMenu(mstCharacterSpecialSkill.effect_range_image_id, 
				new Action<Texture>((specialSkillIcon) => {
					skillArea.mainTexture = specialSkillIcon;
				}))
			);
		}

		levelLabel.text = unit.turnSkillLevel.ToString();
		ShowSkillEmitGuideIconsTurnWait();

		// Items are appended to the grids without removing earlier ones, so each UpdateView call
		// adds a new set.
		if(unit.hasSomeHealth) {
			for(int i = 0; i < unit.status.healths.Length; i++) {
				UnitHealth health = unit.status.healths[i];
				
				// A health with a non-default bufferKind is skipped when RemovingBufferCheck
				// returns true; entries with the default kind are never skipped here.
				if(health.bufferKind != default(UnitHealth.BufferKind) && UnitHealth.RemovingBufferCheck(health)) continue;
				
				GameObject newItem = null;
				// Buffers go to statusGridView and ailments go to changingStateGridView; any other
				// mode creates no item.
				if(health.healthMode == UnitHealth.HelthMode.Buffer) {
					newItem = NGUITools.AddChild(statusGridView.gameObject, unitStatusItemPrefab.gameObject);
				}
				else if(health.healthMode == UnitHealth.HelthMode.Ailment) {
					newItem = NGUITools.AddChild(changingStateGridView.gameObject, unitStatusItemPrefab.gameObject);
				}
				
				if(newItem != null) {
					UnitStatusItem unitStatusItem = newItem.GetComponentInChildren<UnitStatusItem>();
					if(unitStatusItem != null) {
						unitStatusItem.healthStatus = health;
					}
				}
			}
			
			statusGridView.Reposition();
			changingStateGridView.Reposition();
		}

		if (isBackgroundChangeFlag == true) {
			backgroundPlayer.gameObject.SetActive (true);
			backgroundEnemy.gameObject.SetActive (false);
		} else {
			backgroundPlayer.gameObject.SetActive (false);
			backgroundEnemy.gameObject.SetActive (true);
		}
	}

	private void ShowSkillEmitGuideIconsTurnWait()
	{
		SpecialSkillSetting specialSkillSetting = unitController.specialSkill;
		string skillName = string.Empty;

		// Without a special skill, every guide icon and the turn-wait widget are hidden and the
		// charge-turn label keeps its text.
		if (specialSkillSetting == null)
		{
			foreach (UISprite icon in skillEmitGuideIcons)
			{
				icon.gameObject.SetActive (false);
			}

			TurnWaitWidget.gameObject.SetActive (false);
			return;
		}

		// Shot types use two icons, so skillEmitGuideIcons needs at least two entries. Icon [0]
		// picks AreaAngleFluctuate or AreaAngleFixed through IsOwnerAngleSkill, and icon [1] picks
		// NotMoveAfterSkillEmit or MoveAfterSkillEmit through isOnShotType.
		if (specialSkillSetting.isOnShotType == true || specialSkillSetting.isOnMoveAfterShotType == true)
		{
			foreach (UISprite icon in skillEmitGuideIcons)
			{
				icon.gameObject.SetActive (true);
			}

			if (specialSkillSetting.IsOwnerAngleSkill() == true) {
				skillName = "SkillEmitGuideIcon_AreaAngleFluctuate";
			} else {
				skillName = "SkillEmitGuideIcon_AreaAngleFixed";
			}
			skillEmitGuideIcons[0].spriteName = skillName;

			if (specialSkillSetting.isOnShotType == true)
			{
				skillName = "SkillEmitGuideIcon_NotMoveAfterSkillEmit";
			}
			else
			{
				skillName = "SkillEmitGuideIcon_MoveAfterSkillEmit";
			}
			skillEmitGuideIcons[1].spriteName = skillName;
		}
		else
		{
			// Other types show only icon [0], and the checks run in order, so a skill that is both
			// gimmick-put and tap type gets the move-after sprite. If no check matches, skillName
			// stays string.Empty.
			skillEmitGuideIcons[0].gameObject.SetActive (true);
			skillEmitGuideIcons[1].gameObject.SetActive (false);

			if (specialSkillSetting.isOnMoveGimmickPutType == true)
			{
				skillName = "SkillEmitGuideIcon_MoveAfterSkillEmit";
			}
			else if (specialSkillSetting.isOnTapType == true)
			{
				skillName = "SkillEmitGuideIcon_SkillEmitByTap";
			}
			else if (specialSkillSetting.isOnTouchType == true)
			{
				// Within the touch type the first true check wins: IsFirstHit_Touch, then
				// CanHitOwnUnitSkill, then CanHitAntiUnitSkill.
				if (specialSkillSetting.IsFirstHit_Touch () == true)
				{
					skillName = "SkillEmitGuideIcon_StopAfterFirstTouch";
				}
				else if (specialSkillSetting.CanHitOwnUnitSkill () == true)
				{
					skillName = "SkillEmitGuideIcon_EmitToOwnUnits";
				}
				else if (specialSkillSetting.CanHitAntiUnitSkill () == true)
				{
					skillName = "SkillEmitGuideIcon_EmitToAntiUnits";
				}
			}
			skillEmitGuideIcons[0].spriteName = skillName;
		}

		TurnWaitLabel.text = specialSkillSetting.chargeTurn.ToString();
	}

	public void OnInterruptButtonClicked()
	{
		// Remove runs before OnInterrupt, so the callback sees a window that has already been told
		// to remove itself.
		Remove();
		if(this.OnInterrupt != null) this.OnInterrupt(this);
	} 

	public void OnCloseButtonClick()
	{
		Remove();
	}

	private void UpdateInterruptButtonView () 
	{
		// The button is hidden in a multi-play quest that is either against the CPU or has more
		// than two real users, and also whenever the battle waits for another player. The && binds
		// tighter than the outer ||.
		if (SingletonMonoBehaviour<BattleController>.Instance.battle.setting.questMode == QuestMode.Multi &&
			( SingletonMonoBehaviour<BattleController>.Instance.battle.setting.multiPlayMode == MultiPlayController.Mode.VsCpu ||
			new List<BattleUser> ( SingletonMonoBehaviour<BattleController>.Instance.battle.match.GetRealUsers ()).Count > 2) ||
			SingletonMonoBehaviour<BattleController>.Instance.state == Battle.State.WaitOtherPlayer)
		{
			// This method never makes the button active again.
			interruptButton.gameObject.SetActive (false);
		}
		else
		{
			// Otherwise the button's enabled state follows activeInterrupt, and the sprite is grey
			// when inactive and white when active.
			interruptButton.enabled = activeInterrupt;
		
			if (activeInterrupt == false)
			{
				interruptButtonSprite.color = Color.gray;
			}
			else
			{
				interruptButtonSprite.color = Color.white;
			}
		}
	}
}
