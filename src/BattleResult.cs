/*
 * Collects what the result screen needs from a finished battle: per-step point totals, the
 * no-death bonus, and the server stage or room-ring result. It also exposes read-through accessors
 * into the Battle for castles, parties, helper, treasure and stage id. The public constructors
 * route stage results through Initialize, which keeps the stage result only in solo play or
 * versus-CPU multiplay. The room-ring constructor sets battle and room result directly. The stage
 * flags read false when no stage result was kept.
 */
using UnityEngine;

public class BattleResult
{
    public int[] stepTotalPoints;

    /// <summary>
    /// 味方が全滅しなかった際のノーデッドボーナスポイント
    /// </summary>
    public int noDeadBonusPoint;

    public Battle battle { get; private set; }
    public UserStageResultModel userStageResult { get; private set; }
    public RoomRingResultModel roomRingResult { get; private set; }

    public HelperModel ownSideHelper { get { return this.battle.setting.ownSideHelper; } }

    public int usedMstStageId { get { return this.battle.setting.stageSetting.mstStage.id; } }

    public UserCharacterModel[] usedCharacter
    {
        get
        {
            // During the main tutorial the party comes from the user's first saved party rather
            // than the battle setting; with no parties the result is null.
            if (TutorialManager.Instance.inMainTutorial)
            {
                if (GameController.Instance.user.parties != null && GameController.Instance.user.parties.Length > 0)
                    return GameController.Instance.user.parties[0].partyMembers;
                else
                    return null;
            }
            else
            {
                return this.battle.setting.ownSideCharacters;
            }
        }
    }

    public BattleTreasure treasure { get { return this.battle.treasure; } }

    /// <summary>
    /// プレイヤー側の城を返す
    /// </summary>
    public CastleController ownSideCastle { get { return this.battle.GetCastle(this.battle.setting.ownSide); } }
    public Party ownSideParty { get { return this.battle.match.GetPartyAtSide(this.battle.setting.ownSide); } }

    /// <summary>
    /// 敵側の城を返す
    /// </summary>
    public CastleController enemySideCastle { get { return this.battle.GetCastle(Battle.GetAntiSide(this.battle.setting.ownSide)); } }
    public Party enemySideParty { get { return this.battle.match.GetPartyAtOppositeSideOf(this.battle.setting.ownSide); } }

    /// <summary>
    /// Each flag reads false when userStageResult is null, for example after BattleResult(Battle)
    /// or the room-ring constructor.
    /// </summary>
    public bool isStageFirstClear { get { return this.userStageResult != null ? this.userStageResult.stage_first_clear : false; } }
    public bool isAreaComplete { get { return this.userStageResult != null ? this.userStageResult.area_complete : false; } }
    public bool isCharacterEvent { get { return this.userStageResult != null ? this.userStageResult.character_event : false; } }
    public bool isCharacterEventComplete { get { return this.userStageResult != null ? this.userStageResult.character_event_complete : false; } }
    
    private BattleResult()
    {
    }

    /// <summary>
    /// Builds a result with only userStageResult set; battle stays null, so the battle-derived
    /// properties would throw here and only the stage flags are usable.
    /// </summary>
    public static BattleResult CreateDataForTutorial(UserStageBattlesModel stageModel)
    {
        var uStageResult = UserStageResultModel.CreateDataForTutorial(stageModel);

        return new BattleResult { userStageResult = uStageResult };
    }

    public BattleResult(Battle battle)
    {
        this.Initialize(battle, null);
    }

    public BattleResult(Battle battle, UserStageResultModel resultModel, int[] stagePoints = null, int noDeadBonus = 0)
    {
        Initialize(battle, resultModel, stagePoints, noDeadBonus);
    }

    public BattleResult(Battle battle, RoomRingResultModel roomRingResult)
    {
        this.battle = battle;
        this.roomRingResult = roomRingResult;
    }

    private void Initialize(Battle battle, UserStageResultModel resultModel, int[] stepPoints = null, int noDeadBonus = 0)
    {
        this.battle = battle;
        // Points and bonus are kept only in solo mode and only with a non-empty array; otherwise
        // stepTotalPoints stays null and noDeadBonusPoint stays 0, even if a bonus was passed.
        if (this.battle.setting.questMode == QuestMode.Solo)
        {
            this.userStageResult = resultModel;
            if (stepPoints != null && stepPoints.Length > 0)
            {
                this.stepTotalPoints = stepPoints;
                this.noDeadBonusPoint = noDeadBonus;
            }
        }
        else
        {
            var multiPlayMode = this.battle.setting.multiPlayMode;
            // Other multiplay modes drop resultModel, leaving userStageResult null.
            if (multiPlayMode == MultiPlayController.Mode.VsCpu)
                this.userStageResult = resultModel;
        }
    }
}
