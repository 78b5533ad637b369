/*
 * Fills the post-battle screen for the two multiplayer modes. Initialize takes the win from the
 * room's result type id and builds the own and enemy halves in the same way: each half starts its
 * own castle HP drain coroutine, picks a prefecture from the room ranking, and spawns a leader
 * icon plus one item per unit. Both drain coroutines share playingHpGaugeCounter, so one looping
 * gauge sound plays while either runs. A tap hands the result, the chosen leader character and the
 * player's prefecture id to MatchRankResultView, or goes straight to the helper friend request
 * when there is no ring result, then removes this view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MatchBattleResultView : NavigationView
{
    /// <summary>
    /// Seconds a drain is meant to take; UpdateCastleHpBar divides the lost fraction by it to size
    /// each step.
    /// </summary>
    readonly float HP_BAR_ANIMATION_TIME = 2f;

    [SerializeField] private Prefab characterIconSlotPrefab;

    [SerializeField] private Prefab matchBattleResultPlayerItemPrefab;

    [SerializeField] private Prefab matchBattleResultEnemyItemPrefab;

    [SerializeField] private GameObject playerWinText;

    [SerializeField] private GameObject playerLoseText;

    [SerializeField] private GameObject playerLeaderIconContainer;

    [SerializeField] private UILabel playerPrefectureNameLabel;

    [SerializeField] private UISprite playerPrefectureIconSprite;

    [SerializeField] private UISprite playerCastleHPSprite;

    [SerializeField] private UILabel playerEmptyHPCastleLabel;

    [SerializeField] private GameObject[] playerSlots;

    [SerializeField] private GameObject enemyWinText;

    [SerializeField] private GameObject enemyLoseText;

    [SerializeField] private GameObject enemyLeaderIconContainer;

    [SerializeField] private UILabel enemyPrefectureNameLabel;

    [SerializeField] private UISprite enemyPrefectureIconSprite;

    [SerializeField] private UISprite enemyCastleHPSprite;

    [SerializeField] private UILabel enemyEmptyHPCastleLabel;

    [SerializeField] private GameObject[] enemySlots;

    ResultSceneGUIController guiController;
    BattleResult battleResult;
    MultiPlayController.Mode battleMode;
    /// <summary>
    /// Keeps 1 until UpdatePlayerSideView stores the own-side prefecture, which OnTapView then
    /// passes to MatchRankResultView.
    /// </summary>
    int playerSidePrefectureId = 1;
    UserCharacterModel playerLeaderCharacter;
    bool battleWin;
    int _playingHpGaugeCounter;

    /// <summary>
    /// With both castle bars draining, the counter goes 0, 1, 2 and back down; only the step from 0
    /// to 1 starts the sound and only the step back to 0 stops it, so a single loop covers the
    /// whole overlap.
    /// </summary>
    int playingHpGaugeCounter
    {
        set
        {
            if (_playingHpGaugeCounter != value)
            {
                // 再生中判定の切り替わり時で、SEを鳴らし止める
                if (_playingHpGaugeCounter <= 0 && 0 < value)
                {
                    SeManager.instance.PlaySoundLoop(SeManager.SeType.se_ui_gauge_down);
                }
                else if (0 < _playingHpGaugeCounter && value <= 0)
                {
                    SeManager.instance.StopSound();
                }
                _playingHpGaugeCounter = value;
            }
        }
        get
        {
            return _playingHpGaugeCounter;
        }
    }

    public void Initialize(MultiPlayController.Mode _battleMode, BattleResult _battleResult, ResultSceneGUIController _guiController)
    {
        // Without a result or GUI controller nothing is stored or built, and the view keeps its
        // prefab state.
        if (_battleResult == null || _guiController == null)
        {
            return;
        }

        battleMode = _battleMode;
        battleResult = _battleResult;
        guiController = _guiController;

        // Stays null for any mode other than VsPlayers and VsFriend, which makes battleWin false.
        int? resultTypeId = null;
        if (battleMode == MultiPlayController.Mode.VsPlayers)
        {
            resultTypeId = battleResult.battle.setting.roomRingBattle.result_type_id;
        }
        else if (battleMode == MultiPlayController.Mode.VsFriend)
        {
            resultTypeId = battleResult.battle.setting.roomFriendBattle.result_type_id;
        }
        // Only a result type id of exactly 1 counts as a win, and the enemy half is then built
        // with the opposite flag.
        battleWin = (resultTypeId.HasValue && resultTypeId.Value == 1);

        // Resets the counter before the two drain coroutines start, so their increments and
        // decrements are counted from zero.
        playingHpGaugeCounter = 0;

        // Defaults to the own party leader; OnTapView may replace it for a non-host VsPlayers
        // player.
        playerLeaderCharacter = battleResult.ownSideParty.leaderUnit.unit.character.userCharacterModel;
        UpdatePlayerSideView(battleWin,
            battleResult.ownSideCastle,
            battleResult.ownSideParty);

        UpdateEnemySideView(!battleWin,
            battleResult.enemySideCastle,
            battleResult.enemySideParty);
    }

    public void OnTapView()
    {
        // Dropping the counter to 0 stops the gauge sound at once if a bar is still draining when
        // the player taps.
        playingHpGaugeCounter = 0;

        // In VsPlayers without a ring result the rank screen has nothing to show, so the flow
        // jumps to the helper friend request.
        if (battleMode == MultiPlayController.Mode.VsPlayers && battleResult.roomRingResult == null)
        {
            guiController.ShowHelperFriendRequest();
        }
        else
        {
            Action<ViewController> onTransitionStarted = vc =>
            {
                // リザルトシーンに遷移してきたユーザー情報を設定
                if (battleMode == MultiPlayController.Mode.VsPlayers && 
                    battleResult.battle.setting.IsHost() == false)
                {
                    // A non-host sees its own character instead of the party leader: the own
                    // party's units are searched for the one whose character belongs to the
                    // current user id, and the leader is kept if none matches.
                    UnitController[] unitControllers = battleResult.ownSideParty.unitParty.rawUnits.ToArray();
                    UnitController ownUserUnitController = Array.Find<UnitController>(unitControllers,
                        (UnitController own) => own.unit.character.userCharacterModel != null &&
                        own.unit.character.userCharacterModel.user_id ==
                        SingletonMonoBehaviour<GameController>.Instance.user.id);
                    if (ownUserUnitController != null && ownUserUnitController.unit.character.userCharacterModel != null)
                    {
                        playerLeaderCharacter = ownUserUnitController.unit.character.userCharacterModel;
                    }
                }

                MatchRankResultView matchRankResultView = vc as MatchRankResultView;
                matchRankResultView.Initialize(battleMode, guiController, battleResult,
                    playerLeaderCharacter,
                    playerSidePrefectureId, battleWin);
            };
            guiController.ShowMatchRankResultView(onTransitionStarted);
        }

        Remove();
    }

    private void UpdatePlayerSideView(bool playerWin,
        CastleController castle,
        Party battleParty)
    {
        playerWinText.SetActive(playerWin);
        playerLoseText.SetActive(!playerWin);

        StartCoroutine(UpdateCastleHpBar(castle.castle.maxHp, castle.castle.hp, playerCastleHPSprite, playerEmptyHPCastleLabel));

        int prefectureId = 1;
        BattleSetting setting = battleResult.battle.setting;
        if (setting.multiPlayMode == MultiPlayController.Mode.VsPlayers)
        {
            RoomRingBattleModel roomRingBattle = setting.roomRingBattle;
            // The ranking holds one entry per room, so whether CheckRoomSide maps Room1 to the own
            // side decides if room1 or room2 holds this player's prefecture.
            if (roomRingBattle.CheckRoomSide(MultiBattleRoom.Room1) == setting.ownSide)
            {
                prefectureId = roomRingBattle.ranking.room1.mst_prefecture_id;
            }
            else
            {
                prefectureId = roomRingBattle.ranking.room2.mst_prefecture_id;
            }
        }
        else if (setting.multiPlayMode == MultiPlayController.Mode.VsFriend)
        {
            RoomFriendBattleModel roomFriendBattle = setting.roomFriendBattle;
            if (roomFriendBattle.CheckRoomSide(MultiBattleRoom.Room1) == setting.ownSide)
            {
                prefectureId = roomFriendBattle.ranking.room1.mst_prefecture_id;
            }
            else
            {
                prefectureId = roomFriendBattle.ranking.room2.mst_prefecture_id;
            }
        }
        MstPrefecture mstPrefecture = MstPrefecture.FindByID(prefectureId);
        playerSidePrefectureId = prefectureId;

        UpdateHostUserView(battleParty.leaderUnit, mstPrefecture,
            playerLeaderIconContainer, playerPrefectureNameLabel, playerPrefectureIconSprite);
        UpdateTeamView(battleParty.rawUnits, playerSlots, matchBattleResultPlayerItemPrefab);
    }

    /// <summary>
    /// Mirrors UpdatePlayerSideView but matches the room against antiSide and does not store the
    /// prefecture id.
    /// </summary>
    private void UpdateEnemySideView(bool enemyWin,
        CastleController castle,
        Party battleParty)
    {
        enemyWinText.SetActive(enemyWin);
        enemyLoseText.SetActive(!enemyWin);

        StartCoroutine(UpdateCastleHpBar(castle.castle.maxHp, castle.castle.hp, enemyCastleHPSprite, enemyEmptyHPCastleLabel));

        int prefectureId = 1;
        BattleSetting setting = battleResult.battle.setting;
        if (setting.multiPlayMode == MultiPlayController.Mode.VsPlayers)
        {
            RoomRingBattleModel roomRingBattle = setting.roomRingBattle;
            if (roomRingBattle.CheckRoomSide(MultiBattleRoom.Room1) == setting.antiSide)
            {
                prefectureId = roomRingBattle.ranking.room1.mst_prefecture_id;
            }
            else
            {
                prefectureId = roomRingBattle.ranking.room2.mst_prefecture_id;
            }
        }
        else if (setting.multiPlayMode == MultiPlayController.Mode.VsFriend)
        {
            RoomFriendBattleModel roomFriendBattle = setting.roomFriendBattle;
            if (roomFriendBattle.CheckRoomSide(MultiBattleRoom.Room1) == setting.antiSide)
            {
                prefectureId = roomFriendBattle.ranking.room1.mst_prefecture_id;
            }
            else
            {
                prefectureId = roomFriendBattle.ranking.room2.mst_prefecture_id;
            }
        }
        MstPrefecture mstPrefecture = MstPrefecture.FindByID(prefectureId);

        UpdateHostUserView(battleParty.leaderUnit, mstPrefecture,
            enemyLeaderIconContainer, enemyPrefectureNameLabel, enemyPrefectureIconSprite);
        UpdateTeamView(battleParty.rawUnits, enemySlots, matchBattleResultEnemyItemPrefab);
    }

    /// <summary>
    /// Always spawns the leader icon; the name, sprite and region tint are set only when a
    /// prefecture is given, and a prefecture with no sprite or region entry keeps the current
    /// sprite or color.
    /// </summary>
    private void UpdateHostUserView(UnitController hostUnitController,
        MstPrefecture mstPrefecture,
        GameObject leaderIconContainer,
        UILabel prefectureNameLabel, UISprite prefectureIconSprite)
    {
        CharacterIconSlot characterIconSlot = (CharacterIconSlot)InstantiateView(leaderIconContainer, characterIconSlotPrefab.gameObject);
        characterIconSlot.character = hostUnitController.unit.character;

        if (mstPrefecture != null)
        {
            prefectureNameLabel.text = mstPrefecture.name;

            Dictionary<int, string> identifiers = MstPrefecture.prefectureIdentifiers;
            if (identifiers.ContainsKey(mstPrefecture.id))
            {
                // Free aspect lets MakePixelPerfect apply the sprite's native size; switching to
                // BasedOnHeight before fixing the height at 100 scales the width by the native
                // ratio, e.g. 60x120 becomes 50x100.
                prefectureIconSprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
                prefectureIconSprite.spriteName = identifiers[mstPrefecture.id];
                prefectureIconSprite.MakePixelPerfect();
                prefectureIconSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
                prefectureIconSprite.height = 100;
            }

            Dictionary<int, Color32> regionIdentifiers = MstPrefectureRegion.regionIdentifiers;
            if (regionIdentifiers.ContainsKey(mstPrefecture.mst_prefecture_region_id))
            {
                prefectureIconSprite.color = (Color)regionIdentifiers[mstPrefecture.mst_prefecture_region_id];
            }
        }
    }

    /// <summary>
    /// Nothing is spawned for a null or empty unit list or slot array; otherwise unit i goes into
    /// slot i, so the slot array needs at least as many entries as there are units.
    /// </summary>
    private void UpdateTeamView(List<UnitController> battleUnits, GameObject[] unitSlots, Prefab matchBattleResultUserItemPrefab)
    {
        if (battleUnits == null || battleUnits.Count <= 0)
        {
            return;
        }
        if (unitSlots == null || unitSlots.Length <= 0)
        {
            return;
        }

        for (int i = 0; i < battleUnits.Count; i++)
        {
            MatchBattleResultUserItem matchBattleResultUserItem = (MatchBattleResultUserItem)InstantiateView(unitSlots[i], matchBattleResultUserItemPrefab.gameObject);
            UnitController unitController = battleUnits[i];
            matchBattleResultUserItem.Initialize(unitController.unit.character.name, unitController.unit.character, unitController.unit.hp, unitController.unit.bufferedMaxHp);
        }
    }

    /// <summary>
    /// Resets the bar to full, then lowers fillAmount in equal steps toward currentHp / maxHp and
    /// clamps the last step onto that fraction. The empty-castle label is shown only after the
    /// drain, and only when currentHp is 0 or less; if currentHp is at least maxHp the loop does
    /// not run.
    /// </summary>
    IEnumerator UpdateCastleHpBar(int maxHp, int currentHp, UISprite hpSprite, UILabel emptyHpCastleLabel)
    {
        hpSprite.fillAmount = 1;
        float finalAmount = ((float)currentHp) / ((float)maxHp);
        float lostAmount = ((float)(maxHp - currentHp)) / ((float)maxHp);
        // The step uses the frame time at the start; e.g. maxHp 1000, currentHp 250 and deltaTime
        // 0.016 give finalAmount 0.25 and a step of 0.016 × 0.75 / 2 = 0.006, so about 125 steps.
        float decreasingStep = Time.deltaTime * lostAmount / HP_BAR_ANIMATION_TIME;

        playingHpGaugeCounter++;
        while (hpSprite.fillAmount > finalAmount)
        {
            hpSprite.fillAmount -= decreasingStep;
            if (hpSprite.fillAmount < finalAmount)
            {
                hpSprite.fillAmount = finalAmount;
            }
            // A wait shorter than a frame resumes on the next frame, so the bar moves roughly one
            // step per frame.
            yield return new WaitForSeconds(Time.deltaTime / 2);
        }
        playingHpGaugeCounter--;

        emptyHpCastleLabel.gameObject.SetActive((currentHp <= 0));
    }
}
