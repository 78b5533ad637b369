/*
 * Serializable battle state: remaining turns, acting side, combo count, both castles, field
 * gimmicks and the current map step, plus the BattleSetting and BattleTreasure it was built with.
 * The current State lives in a UniRx BehaviorSubject of StructWrapper values, so subscribers to
 * stateAsObservable get the latest state on subscribe and then each later assignment. Unit and
 * player queries forward to match, which must be assigned before they are read. currentStepIndex
 * selects the entry of the stage's mapSettings that currentStepPositions reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using rallaren;

/// <summary>
/// バトルの状態
/// </summary>
[System.Serializable]
public class Battle {

  public enum Side {
    Former,
    Latter,
    Neutral
  }

  public enum State {
    Initializing,
    WaitOtherPlayer,
    Selecting,
    Aiming,
    Shooting,
    DeadUnitPenalty,
    TurnChanging,
    GameOver,
    GameClear,
    MultiBattleEnd,
    StartStep,
    Suspend
  }

  public int remainTurn;
  public Side side;
  public int combo;
  public Match match;
  public CastleController formerCastle;
  public CastleController latterCastle;
  public GimmickController[] fieldObjects;
  public TurnFocus turnFocus;
  public BattleDestroyData battleDestoryData;
  public bool openedConversation;

  /// <summary>
  /// Starts at Initializing, so a new subscriber first sees that value.
  /// </summary>
  private BehaviorSubject<StructWrapper<State>> stateSubject =
    new BehaviorSubject<StructWrapper<State>>(AOTResolver.Wrap(State.Initializing));

  // コンボ数ごとのダメージ補正
  public float[] comboDamageCorrectArray = new float[] {
    0f, 0.1f, 0.25f, 0.4f, 0.5f, 0.6f, 0.7f, 0.75f, 0.8f, 0.85f, 0.85f,
    0.85f, 0.85f, 0.85f, 0.85f, 0.85f, 0.85f, 0.85f, 0.85f, 0.9f, 0.9f
  };

  public BattleSetting setting { get; private set; }

  public BattleTreasure treasure { get; private set; }

  public int currentStepIndex { get; private set; }

  public Battle(BattleSetting setting, BattleTreasure treasure, BattleDestroyData destroy, bool opened) {
    this.setting = setting;
    this.treasure = treasure;
    battleDestoryData = destroy;
    openedConversation = opened;
    // destroy is dereferenced here, so it must not be null; it is set up from the stage's map
    // settings.
    battleDestoryData.Initilize(setting.stageSetting.mapSettings);
    // An empty array rather than null lets allGimmicks and allNonDestroyGimmicks be iterated
    // before any gimmicks are assigned.
    fieldObjects = new GimmickController[0];
  }

  public State state {
    get {
      // A null subject reads as Initializing instead of throwing.
      if (stateSubject == null) {
        return State.Initializing;
      }
      return stateSubject.Value.value;
    }
    set {
      // Every assignment publishes to subscribers, even when the value equals the current one.
      stateSubject.OnNext(AOTResolver.Wrap(value));
    }
  }

  public IObservable<StructWrapper<State>> stateAsObservable {
    get {
      return stateSubject;
    }
  }

  public void InitState() {
    // This swaps in a new subject, so subscribers of the old one get no further changes and must
    // subscribe to stateAsObservable again.
    stateSubject = new BehaviorSubject<StructWrapper<State>>(AOTResolver.Wrap(State.Initializing));
  }

  public IEnumerable<BattleUser> GetAllRealUsers() {
    return match.GetRealUsers();
  }

  public IEnumerable<BattleUser> GetRealUsers(Side side) {
    return match.GetRealUsers(side);
  }

  public bool isLatterSide {
    get {
      return side == Side.Latter;
    }
  }

  public bool isFormerSide {
    get {
      return side == Side.Former;
    }
  }

  public BattleUser currentPlayer {
    get {
      return match.currentPlayer;
    }
  }

  public UnitController[] allUnits {
    get {
      // Builds a new array copy on each read.
      return match.allUnits.ToArray();
    }
  }

  public GimmickController[] allGimmicks {
    get {
      return fieldObjects;
    }
  }

  /// <summary>
  /// 破壊されていないギミック一覧
  /// </summary>
  public GimmickController[] allNonDestroyGimmicks {
    get {
      // Filtered afresh on each read; destroyed gimmicks are skipped and a new array is returned.
      var list = new List<GimmickController>();
      foreach (var gimmick in fieldObjects) {
        if (!gimmick.isDestroyed) {
          list.Add(gimmick);
        }
      }
      return list.ToArray();
    }
  }

  public void SetCurrentStep(BattleDataReadable battleDataReadable) {
    currentStepIndex = battleDataReadable.GetCurrentStep();
  }

  public void SwitchNextStep() {
    // There is no bound here, so after stepping past the last mapSettings entry, reading
    // currentStepPositions throws.
    currentStepIndex++;
  }

  public bool IsFirstStep() {
    return currentStepIndex == 0;
  }

  public GimmickController GetGimmick(int index) {
    return allGimmicks.Find((GimmickController g) => g.gimmick.index == index);
  }

  public UnitController GetUnitController(Unit unit) {
    return UnitController.Find(allUnits, unit);
  }

  public CastleController GetOwnCastle() {
    return GetCastle(setting.ownSide);
  }

  public CastleController GetEnemyCastle() {
    return GetCastle(setting.antiSide);
  }

  public CastleController GetCastle(Side side) {
    if (side == Side.Former) {
      return formerCastle;
    }
    // Neutral falls through to here and gets latterCastle as well.
    return latterCastle;
  }

  public static Side GetAntiSide(Side side) {
    if (side == Side.Former) {
      return Side.Latter;
    }
    if (side == Side.Latter) {
      return Side.Former;
    }
    // Neutral maps to itself.
    return Side.Neutral;
  }

  /// <summary>
  /// フィールドを反転表示するか
  /// </summary>
  public bool IsFieldRotated() {
    // Example: questMode 1, not VsCpu, and own side Latter gives true; the same setting with
    // VsCpu, or with own side Former, gives false.
    return setting.questMode != 0 &&
           setting.multiPlayMode != MultiPlayController.Mode.VsCpu &&
           setting.ownSide == Side.Latter;
  }

  public StepPositionsModel currentStepPositions {
    get {
      return setting.stageSetting.mapSettings[currentStepIndex].stepPositions;
    }
  }
}
