/*
 * Shows the battle header: turns left, each side's leader icon, player name and prefecture, and
 * for each side either a castle HP slider or a row of unit icons. Initialize must run first: it
 * picks each side's win condition from the map by which side the player is on, builds the unit
 * icons once, and wires the leader buttons. UpdateView refreshes names and turn count on demand.
 * Update polls every frame for castle HP or unit retreat state, taking the same slider-or-icons
 * branch Initialize took. Holding a leader button opens the leader skill detail window through the
 * GUI controller, and releasing it pops that window.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BattleStatusView : ViewController
{
    /// <summary>
    /// Set in Initialize; UpdateView and Update return early while it is null, so the view does
    /// nothing until initialized.
    /// </summary>
    private Battle battle;
    private BattleSceneGUIController guiController;

    [SerializeField]
    private Prefab leaderSkillDetailPrefab;
    [SerializeField]
    private GameObject characterIconslotPrefab;

    [SerializeField]
    private UILabel turnLabel;
    [SerializeField]
    private UILabel ownNameLabel;
    [SerializeField]
    private UILabel ownCountryLabel;
    [SerializeField]
    private SliderTweener ownCastleSlider;
    [SerializeField]
    private IconSlot ownIcon;
    [SerializeField]
    private Transform[] ownUnitIconPoints;
	
    [SerializeField]
    private UILabel enemyNameLabel;
    [SerializeField]
    private UILabel enemyCountryLabel;
    [SerializeField]
    private SliderTweener enemyCastleSlider;
    [SerializeField]
    private IconSlot enemyIcon;
    [SerializeField]
    private Transform[] enemyUnitIconPoints;

    [SerializeField]
    private UIPressEvent ownLeaderButton;

    [SerializeField]
    private UIPressEvent enemyLeaderButton;

    [SerializeField]
    private Prefab leaderSkillDetailViewPrefab;

    /// <summary>
    /// Built once by CreateUnitIcons, one per icon point, and matched by index to the party unit
    /// lists.
    /// </summary>
    CharacterIconSlot[] ownIcons;
    CharacterIconSlot[] enemyIcons;

    /// <summary>
    /// Resolved in Initialize from the map's former or latter condition, according to which side
    /// the player is on.
    /// </summary>
    WinCondition ownWinCondition;
    WinCondition enemyWinCondition;


    public void Initialize(BattleController battleController, BattleSceneGUIController guiController)
    {
        this.battle = battleController.battle;
        this.guiController = guiController;

        // Example: a player on the latter side gets latterWinCondition as own and
        // formerWinCondition as enemy.
        if (battle.setting.ownSide == Battle.Side.Former)
        {
            ownWinCondition = battleController.currentMapInfo.formerWinCondition;
            enemyWinCondition = battleController.currentMapInfo.latterWinCondition;
        }
        else
        {
            ownWinCondition = battleController.currentMapInfo.latterWinCondition;
            enemyWinCondition = battleController.currentMapInfo.formerWinCondition;
        }

        // The null checks keep a second Initialize from instantiating a second set of icons under
        // the same points.
        if (ownIcons == null)
        {
            ownIcons = CreateUnitIcons(ownUnitIconPoints);
        }
        if (enemyIcons == null)
        {
            enemyIcons = CreateUnitIcons(enemyUnitIconPoints);
        }

        // own (left)
        bool isOwnSliderActive = enemyWinCondition.IsActive(WinCondition.State.KillCastle);
        // The own castle slider is shown only when the enemy wins by destroying a castle;
        // otherwise the icon points are shown instead, so the two never appear together.
        ownCastleSlider.gameObject.SetActive(isOwnSliderActive);
        foreach (var unitPoint in ownUnitIconPoints) unitPoint.gameObject.SetActive(!isOwnSliderActive);
        // The left icons are filled from the own party's units.
        if (!isOwnSliderActive) SetCharacterToUnitIcons(ownIcons, battle.match.GetOwnParty().units.ToArray());

        // enemy (right)
        isOwnSliderActive = ownWinCondition.IsActive(WinCondition.State.KillCastle);
        // The same variable is reused for the right side, now tested against the own win
        // condition.
        enemyCastleSlider.gameObject.SetActive(isOwnSliderActive);
        foreach (var unitPoint in enemyUnitIconPoints) unitPoint.gameObject.SetActive(!isOwnSliderActive);
        if (!isOwnSliderActive) SetCharacterToUnitIcons(enemyIcons, battle.match.GetAntiParty().units.ToArray());

        // Press start opens the detail window and press end closes it, so the window stays open
        // only while the leader icon is held.
        ownLeaderButton.onPressStart = OnOwnCharacterClick;
        ownLeaderButton.onPressEnd = OnReleaseCharacterPress;
        enemyLeaderButton.onPressStart = OnEnemyCharacterClick;
        enemyLeaderButton.onPressEnd = OnReleaseCharacterPress;

        // Fills names and turn count at once; castle and retreat state follow from the next
        // Update.
        UpdateView();
    }

    /// <summary>
    /// Instantiates one icon per point and parents it there; the returned array keeps the points'
    /// order.
    /// </summary>
    CharacterIconSlot[] CreateUnitIcons(Transform[] createPoints)
    {
        List<CharacterIconSlot> createdIcons = new List<CharacterIconSlot>();

        foreach (var point in createPoints)
        {
            GameObject icon = Instantiate(characterIconslotPrefab) as GameObject;
            icon.transform.parent = point;
			// Assigning parent keeps the world transform, so local position and scale are reset to
			// zero and one to seat the icon on its point.
			icon.transform.localPosition = Vector3.zero;
			icon.transform.localScale = Vector3.one;
            createdIcons.Add(icon.GetComponent<CharacterIconSlot>());
        }
        return createdIcons.ToArray();
    }

    /// <summary>
    /// Pairs icons and units by index. Example: five icons and three units fill icons 0 to 2, and
    /// the points holding icons 3 and 4 are deactivated, which also makes later retreat updates
    /// skip them.
    /// </summary>
    void SetCharacterToUnitIcons(CharacterIconSlot[] icons, UnitController[] units)
    {
        for (int i = 0; i < icons.Length; i++)
        {
            if (i < units.Length && units[i] != null)
            {
                icons[i].iconSlotMode = CharacterIconSlot.IconSlotMode.Battle;
                icons[i].character = units[i].unit.character;
                icons[i].isShaded = false;
                // The frame colour follows the unit's isEnemy flag, not the row the icon is in.
                icons[i].isShowFormerFrame = !units[i].isEnemy;
                icons[i].isShowLatterFrame = units[i].isEnemy;
            }
            else
            {
                // Deactivates the parent point rather than the icon, so the whole slot disappears.
                icons[i].transform.parent.gameObject.SetActive(false);
            }

        }
    }

    /// <summary>
    /// Falls back to the first unit when a party has no leader, so each party must have at least
    /// one unit. Name and prefecture come from the party's host when there is one, else from the
    /// shown character.
    /// </summary>
    void UpdatePlayerInfomation()
    {
        Party former = battle.match.GetOwnParty();
        Party latter = battle.match.GetAntiParty();
        UnitController formerCharacter = former.leaderUnit;
        if (formerCharacter == null) formerCharacter = former.units[0];

        ownIcon.character = formerCharacter.unit.character;
        ownIcon.characterIconSlot.isLeftBottomIconAppear = false;
		// Negative x mirrors the own icon horizontally; the enemy icon keeps its scale.
		ownIcon.transform.localScale = new Vector3(-1, 1, 1);

		if (former.FindHost() != null) 
		{
			ownNameLabel.text = former.FindHost().model.name;
            // When the host has no prefecture id, prefecture 1 is shown.
            if (former.FindHost().model.mst_prefecture_id != null) {
			    ownCountryLabel.text = MstPrefecture.FindByID(former.FindHost().model.mst_prefecture_id).name;
            } else {
                ownCountryLabel.text = MstPrefecture.FindByID(1).name;
            }
		} 
		else 
		{
			ownNameLabel.text = formerCharacter.unit.name;
			ownCountryLabel.text = formerCharacter.unit.character.mstPrefecture.name;
		}

        UnitController latterCharacter = latter.leaderUnit;
        if (latterCharacter == null) latterCharacter = latter.units[0];
        enemyIcon.character = latterCharacter.unit.character;
        enemyIcon.characterIconSlot.isLeftBottomIconAppear = false;

		if (latter.FindHost() != null) 
		{
			enemyNameLabel.text = latter.FindHost().model.name;
            if (latter.FindHost().model.mst_prefecture_id != null) 
			{
			    enemyCountryLabel.text = MstPrefecture.FindByID(latter.FindHost().model.mst_prefecture_id).name;
            } else {
                enemyCountryLabel.text = MstPrefecture.FindByID(1).name;
            }
		} 
		else 
		{
			enemyNameLabel.text = latterCharacter.unit.name;
			enemyCountryLabel.text = latterCharacter.unit.character.mstPrefecture.name;
		}
    }

    private void UpdateTurn()
    {
        // Appending string.Empty turns the remaining turn number into text.
        turnLabel.text = battle.remainTurn + string.Empty;
    }

    /// <summary>
    /// Sets the castle HP rate as the slider's target. A rate above zero but under 0.03 is raised
    /// to 0.03 so a nearly destroyed castle still shows a sliver; example: 0.01 shows as 0.03, 0
    /// stays 0, 0.5 stays 0.5.
    /// </summary>
    void UpdateOwnCastleInfomation()
    {
        float progress = battle.GetOwnCastle().castle.CalcHpRate();
        if (0.03f > progress && progress > 0f)
            ownCastleSlider.target = 0.03f;
        else
            ownCastleSlider.target = progress;
	}

    /// <summary>
    /// Same 0.03 floor as the own castle.
    /// </summary>
    void UpdateEnemyCastleInfomation()
    {
        float progress = battle.GetEnemyCastle().castle.CalcHpRate();
        if (0.03f > progress && progress > 0f)
            enemyCastleSlider.target = 0.03f;
        else
            enemyCastleSlider.target = progress;
	}

    /// <summary>
    /// Shades each active icon whose unit has retreated; icons past the party's unit count or on
    /// hidden points are skipped.
    /// </summary>
    void UpdateOwnUnitInfomation()
    {
        for (int i = 0; i < ownIcons.Length; i++)
        {
            // The guard counts units in the own or anti party, and the shaded state is read
            // from the same party at the same index.
            if (battle.match.GetOwnParty().units.Count > i && ownIcons[i].gameObject.activeInHierarchy)
                ownIcons[i].isShaded = battle.match.GetOwnParty().units[i].unit.status.isRetreat;
        }
    }

    /// <summary>
    /// Enemy counterpart of the own icon update, reading the anti party.
    /// </summary>
    void UpdateEnemyUnitInfomation()
    {
        for (int i = 0; i < enemyIcons.Length; i++)
        {
            if (battle.match.GetAntiParty().units.Count > i && enemyIcons[i].gameObject.activeInHierarchy)
                enemyIcons[i].isShaded = battle.match.GetAntiParty().units[i].unit.status.isRetreat;
        }
    }

    public void UpdateView()
    {
        // Only names and turn count are refreshed here; castle and unit state are handled by
        // Update.
        if (battle == null) return;
        UpdatePlayerInfomation();
        UpdateTurn();
    }

    /// <summary>
    /// Repeats Initialize's choice every frame: a side's castle slider is tracked when the opposing
    /// win condition is KillCastle, otherwise its unit icons are.
    /// </summary>
    void Update()
    {
        if (battle == null) return;

        // own (left)
        if (enemyWinCondition.IsActive(WinCondition.State.KillCastle))
            UpdateOwnCastleInfomation();
        else
            UpdateOwnUnitInfomation();
        // enemy (right)
        if (ownWinCondition.IsActive(WinCondition.State.KillCastle))
            UpdateEnemyCastleInfomation();
        else
            UpdateEnemyUnitInfomation ();
    }

    /// <summary>
    /// Opens the leader skill detail for the player's side through the GUI controller.
    /// </summary>
    public void OnOwnCharacterClick()
    {
        guiController.ShowLeaderSkillDetailWindow(battle.setting.ownSide, true, null, null);
    }

    public void OnEnemyCharacterClick()
    {
        guiController.ShowLeaderSkillDetailWindow(battle.setting.antiSide, false, null, null);
    }

    /// <summary>
    /// Pops the top view only when its name contains the detail view prefab's name, so a release
    /// does nothing if the detail window was not pushed or another view is on top.
    /// </summary>
    public void OnReleaseCharacterPress()
    {
        string[] views = guiController.navigationController.viewNames;
        if (views.Length > 0 && views[views.Length - 1].Contains(leaderSkillDetailViewPrefab.gameObject.name))
            guiController.navigationController.PopViewController();
    }
}
