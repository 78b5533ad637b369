/*
 * Builds a battle and then prepares each of its steps, working on a shared BattleController that
 * both helper classes reach through forwarding properties and write back into. Battle setup
 * creates the Battle from the game controller's setting and clears any MapInfo objects already in
 * the scene. It then loads one map for each step from the resume step onward, so that
 * self.mapInfos ends up indexed by step. Step setup runs as a chain of coroutines on the
 * controller in a fixed order: turns, units, party allocation, turn focus, leader skills,
 * gimmicks, castles, GUI, shooter, camera, and finally the restored progress. Two observable
 * extensions hold values back until shooting starts, or filter sync data down to the current step
 * and turn.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using gputil;
using rallaren;

public static class BattleControllerObservableExtension {
/// <summary>
/// SelectMany subscribes a fresh Take(1) of the Shooting filter for every source value, so each
/// value is emitted once, on the first Shooting state seen after it arrived. Several values that
/// queue up before that state all pass on the same emission.
/// </summary>
public static IObservable<T> DispatchWhileShooting<T>(this IObservable<T> source, Battle battle)
{
var shooting = battle.stateAsObservable.Where(s => s.value == Battle.State.Shooting);
return source.SelectMany(t => { return shooting.Take(1).Select(_ => {return t;});});
}

public static IObservable<T> WhereSameStepTurnContinue<T>(this IObservable<T> source, BattleController bc) where T : BattleSync.Data
{
// The controller's current step/turn marker is read again for every item, so data stays valid only
// while the controller is still on the step and turn it was tagged with.
return source.Where(t => t.stepTurnContinue.IsSame(bc.GetStepTurnContinue()));
}
}

public class BattleControllerInitialization
{
#region Variables
private BattleController self;
#endregion

#region Accessors
private Battle battle { get { return self.battle; } }
#endregion

#region Constructor
public BattleControllerInitialization(BattleController self)
{
this.self = self;
}
#endregion

#region PublicMethod
/// <summary>
/// A new Battle is built only when GameController has a battleSetting; otherwise the battle already
/// held by self is used. Destroy data falls back to an empty BattleDestroyData when none was saved.
/// </summary>
public IEnumerator Execute(BattleDataReadable battleDataReadable, BattleDataWritable battleDataWritable)
{
if(SingletonMonoBehaviour<GameController>.Instance.battleSetting != null)
{
BattleTreasure treasure = battleDataReadable.GetTresures();
BattleDestroyData destroy = null;
if(battleDataReadable.ContainsDestroyData())
{
destroy = battleDataReadable.GetDestroyData();
}
else
{
destroy = new BattleDestroyData();
}
bool opened = battleDataReadable.IsOpenedConversation();
var b = new Battle(SingletonMonoBehaviour<GameController>.Instance.battleSetting, treasure, destroy, opened);
self.SetBattleForInitialization(b);
// The event gateway is initialised for single play, and for a multiplay battle only when it is
// being restarted.
if(!battle.setting.IsMultiPlay() || battle.setting.restart)
{
SingletonMonoBehaviour<BattleEventGatewayController>.Instance.Init(false);
}
new BattleUsersSetupper().Setup(battle);
}
// This check sits outside the setting block, so the VsCpu castle HP override also applies to a
// battle that self already held.
if(battle.setting.IsMultiPlay() && battle.setting.multiPlayMode == MultiPlayController.Mode.VsCpu)
{
battle.match.former.users[0].model.castle_hp_max= battle.setting.roomStageBattle.castleHP;
}

battleDataWritable.Initialize();
// Maps left from an earlier run are destroyed before new ones load; Unity removes them at the end
// of the frame, not immediately.
var existingMaps = GameObject.FindObjectsOfType<MapInfo>();
foreach(var existingMap in existingMaps)
{
GameObject.Destroy(existingMap.gameObject);
}
self.mapInfos = null;
var startStepIndex = battleDataReadable.GetCurrentStep();
var mapSettings = new List<MapSetting>(battle.setting.stageSetting.mapSettings);
// Only maps from the resume step onward are loaded. For example, with 5 map settings and a resume
// at step 2, count is 3 and indices 2 to 4 are used. GetRange throws when the start is negative or
// greater than Count.
var count = mapSettings.Count - startStepIndex;
var useMapSettings = mapSettings.GetRange(startStepIndex, count);
// SetCurrentStep runs only after every map has been instantiated and self.mapInfos has been
// assigned.
yield return SetupMapInfos(startStepIndex, useMapSettings).StartAsCoroutine();

battle.SetCurrentStep(battleDataReadable);
}

#endregion

#region PrivateMethod
/// <summary>
/// Nulls pad the skipped steps so that array positions match step indices. WhenAll returns its
/// results in input order, so a start of 2 with three maps gives [null, null, m2, m3, m4].
/// </summary>
private IObservable<UniRx.Unit> SetupMapInfos(int startStepIndex, List<MapSetting> useMapSettings)
{
var infos = new List<MapInfo>();
for(int i = 0; i < startStepIndex; ++i)
{
infos.Add(null);
}
var instantiations = useMapSettings.Map(eachMapSetting => InstantiateMapInfo(eachMapSetting)).ToList();

return Observable.WhenAll(instantiations.ToArray())
.Do(mapInfos => {
infos.AddRange(mapInfos);
self.mapInfos = infos.ToArray();
})
.Select(_ => UniRx.Unit.Default);
}

private IObservable<MapInfo> InstantiateMapInfo(MapSetting mapSetting)
{
// Each map is loaded, instantiated, and then given its win conditions, in that order.
return LoadMap(mapSetting).Select(mapAsset => InstantiateMap(mapAsset))
.Do(info => SetupWinCondition(info, mapSetting));
}

private IObservable<GameObject> LoadMap(MapSetting mapSetting)
{
return Observable.Create<GameObject>(observer => {
// The id is zero-padded to six digits: id 42 gives "Maps/Map000042", or "Maps/Map000042r" on a
// rotated field.
string path = string.Format("Maps/Map{0:000000}", mapSetting.mapPrefabId);
if(battle.IsFieldRotated())
{
path += "r";
}
SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<GameObject>(path, (go)=>{
// A missing asset is only logged. The null is still passed on, so the instantiation step receives
// null.
if(go == null)
{
Debug.LogError("BattleController : assetNotfound : " + path);
}
observer.OnNext(go);
observer.OnCompleted();
});
// The load cannot be cancelled; disposing the subscription has no effect on it.
return Disposable.Empty;
});
}

private void SetupWinCondition(MapInfo info, MapSetting eachMapSetting)
{
// The step type maps to a single clear condition, and each side's win condition is derived from
// it, with true for the former side and false for the latter.
var clearCondition = WinCondition.StepTypeToClearCondition(eachMapSetting.mstStageStep.stepType);
info.formerWinCondition = WinCondition.ClearConditionToWinCondition(clearCondition, true);
info.latterWinCondition = WinCondition.ClearConditionToWinCondition(clearCondition, false);
}

private MapInfo InstantiateMap(GameObject mapAsset)
{
var obj = (GameObject)GameObject.Instantiate(mapAsset);
// GetComponent returns null when the prefab has no MapInfo, and that null goes straight into
// mapInfos.
var info = obj.GetComponent<MapInfo>();
return info;
}
#endregion
}

/// <summary>
/// Prepares a single step, resuming at currentTurn. It keeps the controller's data reader and
/// writer from construction time.
/// </summary>
public class BattleControllerStepInitialization {
#region Variables
private BattleController self;
private MapSetting mapSetting;
private int currentTurn;
private BattleDataReadable battleDataReadable;
private BattleDataWritable battleDataWritable;
#endregion

#region Constructor
public BattleControllerStepInitialization(BattleController self, MapSetting mapSetting, int currentTurn)
{
battleDataWritable = self.GetBattleDataWritable();
battleDataReadable = self.GetBattleDataReadable();
this.currentTurn = currentTurn;
this.mapSetting = mapSetting;
this.self = self;
}
#endregion

#region Accessors
private Battle battle { get { return self.battle; } }
private MapInfo currentMapInfo { get { return self.currentMapInfo; } }
private int maxTurn { get { return self.maxTurn; } set { self.maxTurn = value; } }
private int remainTurn { get { return self.remainTurn; } set { self.remainTurn = value; } }
private GameObject dropBoxEffect { get { return self.dropBoxEffect; } }
private GameObject dropCoinEffect { get { return self.dropCoinEffect; } }
private LeaderSkillManager leaderSkillManager { get { return self.leaderSkillManager; } }
private ShooterController shooter { get { return self.shooter; } }
private BattleCamera battleCamera { get { return self.GetBattleCamera(); } }
#endregion

#region PublicMethod
public IEnumerator Execute(BattleSceneGUIController guiController)
{
GimmickFactory.ResetInstanceID();
// Drop effects left over from the previous step are destroyed before the new step starts.
if(dropBoxEffect != null || dropCoinEffect != null){ DestroyBoxCoinEffect(); }

// ターン数の設定
maxTurn    = mapSetting.maxTurn;
// A step with maxTurn 10 that resumes at turn 3 gets remainTurn 7.
remainTurn = maxTurn - currentTurn;

// マップデータから初期化処理の設定
yield return self.StartCoroutine(SingletonMonoBehaviour<SharedPrefabBattle>.Instance.InitalizeForMap(currentMapInfo));

// ユニットの初期設定生成
bool isFormerEnemy = battle.setting.ownSide != Battle.Side.Former;
// isFormerEnemy is true whenever the player's own side is not Former.
yield return self.StartCoroutine(UnitCreateRoutine(isFormerEnemy, currentMapInfo.formerSpawnPoint, currentMapInfo.latterSpawnPoint, mapSetting.formerCharacters, mapSetting.latterCharacters, battleDataReadable, battleDataWritable, guiController));

yield return self.StartCoroutine(SingletonMonoBehaviour<SharedPrefabBattle>.Instance.LoadEffectRoutine(battle.match.allUnits.ToArray()));

// ユニットのポジションを現状のステップのMapSettingからとる
InitializeUnitPosition(battle.currentStepIndex);

// 初期位置を設定してから、バトルで使うパーティーに振り分けないと、
// そのパーティーで初期位置を設定したキャラを正しく呼び出せないので、
// パーティーへのユニット振り分けはここでやる。
if(!battle.match.former.initialUnitAllocated) {
// The former party is allocated once per battle, guarded by its flag. The latter party is
// reallocated on every step.
battle.match.former.AllocateUnitsBasedOnOwner();
if (battle.setting.multiPlayMode == MultiPlayController.Mode.VsCpu && battle.setting.restart) {
self.TransitToSoloMode();
}
}
if (battle.setting.multiPlayMode == MultiPlayController.Mode.VsCpu)
{
// In VsCpu mode the latter users are replaced with one Computer user built from the first latter
// user's model, before the latter party is allocated.
ResetLatterPartyAsComputer();
}
battle.match.latter.AllocateUnitsBasedOnOwner();

// 再開時を考慮して最初に行動するユニットを設定
SetupTurnFocus();

// ユニット再生成後はbattle内の変数を調整する
UnitController focusedUnit = battle.turnFocus.focusedUnit;
// battle.side follows the unit that acts first, so a resumed step continues on that unit's side.
battle.side = focusedUnit.side;

// リーダースキル取得
yield return self.StartCoroutine(leaderSkillManager.Initialize(battle));
leaderSkillManager.SetReadableData(battleDataReadable);

// ギミックの生成
if(battleDataReadable.IsExistGimmickSpawnerSettings())
{
// Saved gimmick settings take precedence over the map's defaults when they exist.
yield return self.StartCoroutine(GimmickCreateRoutine(battleDataReadable.CreateGimmickSpawnerSettings(mapSetting)));
}
else
{
yield return self.StartCoroutine(GimmickCreateRoutine(mapSetting.gimmickSettings));
}

yield return self.StartCoroutine(SingletonMonoBehaviour<SharedPrefabBattle>.Instance.LoadEffectRoutine_Gimmick(self.GetAllGimmicks()));

MstStageStep mstStep = mapSetting.mstStageStep;

// 拠点初期化
InitializeFormerCastle(mstStep, battleDataReadable, battleDataWritable);
InitializeLatterCastle(mstStep, battleDataReadable, battleDataWritable);

// 設定された値をキャッシュしておく
SetupCastleWallMoveDistanceRate(mstStep);
SetupWallMoveDistanceRate(mstStep);
SetupGateMoveDistanceRate(mstStep);

// guiController
SetupGuiController(guiController);

// ShooterController
SetupShooter(focusedUnit);

// 全滅フラグの初期化
ResetUnitWipeOutState();

// BattleField初期化
battleCamera.Initialize(currentMapInfo.CalculateOutFieldRect(), CalculateBattleViewport(guiController));
yield return self.StartCoroutine(battleCamera.FocusRoutine(Vector3.zero, 1f, false, true));

// 必殺設定初期化
SetupSkill();
self.UpdateDropItemInfomation();
SetUnitStateOnStepStart();
SetGimmickStateOnStepStart();


// Saved progress is applied after all the step-start resets above have run.
battleDataReadable.AdjustObjectsParamToProgress(battle);

//交流イベントのステップ開始時のバトルポイントが存在する場合はUI表示用の集計値（合計値）を復元する
if(self.isScoreAttackEvent) {
if(battleDataReadable.GetSharedData().battlePointList != null) {
self.battlePointList = battleDataReadable.GetSharedData().battlePointList;
}

self.stageTotalBattlePoint = battleDataReadable.GetSharedData().stageTotalBattlePoint;
self.noDead = battleDataReadable.GetSharedData().noDead;
self.battlePointController.totalStapBattlePoint = battleDataReadable.GetSharedData().stepBattlePoint;

guiController.UpdateBattlePointCount(self.stageTotalBattlePoint);
}

//交流イベントのステップ開始時のコンビネーションボーナスが存在する場合は復元する
if(self.isCombinationEvent) {
self.alreadyApplyCombinationBuff = battleDataReadable.GetSharedData().isAlreadyApply;
if(battleDataReadable.GetSharedData().combinationLevel != null) {
self.combinationLevelList = battleDataReadable.GetSharedData().combinationLevel;
}
}

guiController.UpdateViewAfterAttack();

// On a rotated field the whole map turns 180° about z. Each gimmick's world rotation is then set
// back to zero so it stays upright, and render order is recalculated.
if(battle.IsFieldRotated())
{
currentMapInfo.transform.eulerAngles = new Vector3(0, 0, 180);
RerotateGimmick();
ResetupRenderOrder();
}
}

private void ResetupRenderOrder()
{
// Every field object refreshes its order in layer, but among the SortingAttachers only the gimmick
// type is refreshed.
var sortingOrderInFields = currentMapInfo.gameObject.GetComponentsInChildren<FieldObjectOrderInLayer>();
foreach(var obj in sortingOrderInFields)
{
obj.UpdateOrderInLayer();
}
var sortingAttachers = currentMapInfo.gameObject.GetComponentsInChildren<SortingAttacher>();
foreach(var sortingAttacher in sortingAttachers)
{
if(sortingAttacher.type != SortingAttacher.Type.Gimmick)
{
continue;
}
sortingAttacher.UpdateSortingOrderByType();
}
}

private void RerotateGimmick()
{
foreach(var gimmick in battle.fieldObjects)
{
gimmick.transform.eulerAngles = Vector3.zero;
}
}

private void ResetLatterPartyAsComputer()
{
// The new Computer user reuses the model of latter user 0, so latter.users must not be empty.
battle.match.latter.ResetUsers(
new List<BattleUser>() {
new BattleUser(battle, battle.match.latter.users[0].model, BattleUser.UserType.Computer, Battle.Side.Latter)
}
);
}

private void InitializeUnitPosition(int stepIndex)
{
// Spawner positions are taken from the map setting at stepIndex, not from the setting that was
// passed to this object.
SetSpawnersPositionFromSpawnerSettings(currentMapInfo.formerDefenseArea.transform, currentMapInfo.formerSpawnPoint, battle.setting.stageSetting.mapSettings[stepIndex].formerSettings, true);
SetSpawnersPositionFromSpawnerSettings(currentMapInfo.latterDefenseArea.transform, currentMapInfo.latterSpawnPoint, battle.setting.stageSetting.mapSettings[stepIndex].latterSettings, false);
}

private void SetSpawnersPositionFromSpawnerSettings(Transform defenseAreaTrans, Transform[] spawnPoints, UnitSpawnerSetting[] settings, bool isFormer)
{
float centerX = defenseAreaTrans.localPosition.x;
float centerY = defenseAreaTrans.localPosition.y;
// Exactly four slots are handled, so both settings and spawnPoints need at least four entries.
// Null slots and absolute coordinates leave their spawn points unchanged.
for(var i = 0; i < 4; ++i)
{
var spawnerSetting = settings[i];
if(spawnerSetting == null) { continue; }
if(spawnerSetting.coordinate == UnitSpawnerSetting.Coordinate.absolute)
{
continue;
}
var x = defenseAreaTrans.localScale.x;
var y = defenseAreaTrans.localScale.y;
// The area is shrunk by the diameter of the first unit with that character, so the unit's body
// stays inside it. Scale 10×6 with radius 0.5 gives 9×5.
var unit = Array.Find(battle.allUnits, t => t.unit.character == spawnerSetting.character);
if(unit != null)
{
y -= unit.wallCollider.radius * 2;
x -= unit.wallCollider.radius * 2;
}
var posVec = new Vector2(spawnerSetting.positionX, spawnerSetting.positionY);
var realityVec = UnitPositionEditUtil.ConvertToRealPosition(posVec, x, y);
// The converted position is offset by the defense area's local position, because it is relative to
// the area's centre.
spawnPoints[i].localPosition = new Vector2(realityVec.x + centerX, realityVec.y + centerY);
}
}

private void SetupTurnFocus()
{
// A saved unit order takes priority over a saved former-unit order. With neither saved, a default
// TurnFocus is built.
if(!battleDataReadable.IsExistCurrentUnitOrder() && !battleDataReadable.IsExistCurrentFormerUnitOrder())
{
battle.turnFocus = new TurnFocus(battle);
} else if(battleDataReadable.IsExistCurrentUnitOrder()) {
battle.turnFocus = new TurnFocus(battle, battleDataReadable.GetCurrentUnitOrder(), true);
} else if (battleDataReadable.IsExistCurrentFormerUnitOrder()) {
battle.turnFocus = new TurnFocus(battle, battleDataReadable.GetCurrentFormerUnitOrder(), false);
}
}

private void SetupCastleWallMoveDistanceRate(MstStageStep mstStep)
{
// A null coefficient leaves the controller's existing rate unchanged.
if(mstStep.castle_wall_move_coefficient != null)
{
self.castleWallMoveDistanceRate = (float)mstStep.castle_wall_move_coefficient;
}
}

private void SetupWallMoveDistanceRate(MstStageStep mstStep)
{
if(mstStep.left_and_right_wall_move_coefficient != null)
{
self.wallMoveDistanceRate = (float)mstStep.left_and_right_wall_move_coefficient;
}
}

private void SetupGateMoveDistanceRate(MstStageStep mstStep)
{
if(mstStep.user_gate_move_coefficient != null)
{
self.gateMoveDistanceRate = (float)mstStep.user_gate_move_coefficient;
}
}

private void SetupSkill()
{
// 必殺設定初期化
// ・バトル最初のターンの開始時に再ロードしたら初期値に戻るように
if(battle.currentStepIndex == 0 && currentTurn == 0)
{
leaderSkillManager.OnStartStage();
foreach(UnitController unit in battle.allUnits)
{
unit.unit.ResetSkillTurn();
}
}

if(currentTurn == 0)
{
leaderSkillManager.OnStartStep();
}
}

private void ResetUnitWipeOutState()
{
self.isOwnSideUnitWipeOut = false;
self.isAntiSideUnitWipeOut = false;
}

private void SetupGuiController(BattleSceneGUIController guiController)
{
guiController.Initialize(self, currentMapInfo);

// ガイド初期化
guiController.SetInterruptDelegate(self.OnInterrupt);

guiController.SetShowSubWindowDelegate(self.OnShowSubWindow);
}

private void SetupShooter(UnitController focusedUnit)
{
// ShooterController
shooter.SwitchControllable(false);
shooter.OnCancel = () => self.OnShooterCancel(battleDataReadable, battleDataWritable);
shooter.OnShot = self.OnShooterShot;
shooter.OnDragStart = self.OnShooterDragStart;
shooter.OnReEnterCancelArea = self.OnShooterDrag_EnterCancelArea;
shooter.OnLeaveCancelArea = self.OnShooterDrag_LeaveCancelArea;
shooter.Initialize();
shooter.focusUnit = focusedUnit;
}

private Rect CalculateBattleViewport(BattleSceneGUIController guiController)
{
const float GUI_BOTTOM_HEIGHT = 79;

float height = guiController.gameObject.GetComponent<UIRoot>().manualHeight;
// The viewport height excludes the bottom GUI strip: with manualHeight 640, the height is 1 -
// 77/640 ≈ 0.88.
return new Rect(0, 0, 1, 1-((GUI_BOTTOM_HEIGHT-2)/height));
}
private void SetUnitStateOnStepStart()
{
foreach(UnitController unit in battle.allUnits)
{
// Null entries are skipped rather than treated as errors.
if(unit == null){ continue; }
unit.SetStateOnStepStart();
}
}

private void SetGimmickStateOnStepStart()
{
foreach(GimmickController gimmick in self.GetAllGimmicks())
{
if(gimmick == null) { continue; }
gimmick.CheckBreakingOnStepStart();
}
}

private void DestroyBoxCoinEffect()
{
if(dropCoinEffect != null){ Destroy(dropCoinEffect); }
if(dropBoxEffect != null){ Destroy(dropBoxEffect); }
}

private IEnumerator UnitCreateRoutine(
bool isFormerEnemy,
Transform[] formerSpawnes,
Transform[] latterSpawnes,
Character[] formerCharacters,
Character[] latterCharacters,
BattleDataReadable battleDataReadable,
BattleDataWritable battleDataWritable,
BattleSceneGUIController guiController
)
{
// Unit creation is handed to BattleControllerUnitCreation, and this method returns that routine
// without running it.
return new BattleControllerUnitCreation(self, guiController, formerCharacters, latterCharacters).UnitCreateRoutine(isFormerEnemy, formerSpawnes, latterSpawnes, battleDataReadable, battleDataWritable);
}

/// <summary>
/// Old gimmicks are cleared first even when settings are null. In that case nothing is bound or
/// initialised.
/// </summary>
public IEnumerator GimmickCreateRoutine(GimmickSpawnerSetting[] gimmickSpawnerSettings)
{
// 現在存在しているギミックを削除
ResetFieldObjects();

// 設定がない場合は何もしない
if(gimmickSpawnerSettings == null) yield break;

int loadReserveCount = gimmickSpawnerSettings.Length;
int createdGimickCount = 0;

foreach(var spawner in gimmickSpawnerSettings)
{
// Every callback increments the count, including failed creations with a null controller, so the
// wait loop below can finish.
GimmickFactory.CreateGimmick(spawner, (usedSpawner, controller) => {
if(controller == null)
{
createdGimickCount++;
return;
}

// Each gimmick gets a new parent placed at the spawner's world position and sits at that parent's
// origin.
Transform gimmickParent = currentMapInfo.AddGimmickPosition().transform;
gimmickParent.position = new Vector3(usedSpawner.positionX, usedSpawner.positionY, 0);

controller.transform.parent = gimmickParent;
controller.transform.localPosition = Vector3.zero;

createdGimickCount++;
Debug.Log("load Done : " + controller.gameObject.name);
});
}

// The routine checks once per frame and leaves only after every spawner has reported back.
while(createdGimickCount < loadReserveCount)
{
yield return 0;
}

// Binding runs only after all loads have finished; gimmick initialisation follows it.
self.BindGimmicks();

// ギミックの初期化
InitializeGimmicks();

yield return 0;
}

private void InitializeFormerCastle(MstStageStep mstStageStep, BattleDataReadable battleDataReadable, BattleDataWritable battleDataWritable)
{
var castle = CreateFormerCastle(battleDataReadable);
currentMapInfo.formerCastle.Initialize(castle);

currentMapInfo.formerCastle.onDamaged       = self.OnBaseDamaged;
currentMapInfo.formerCastle.onHeal          = self.OnBaseHeal;
battle.formerCastle = currentMapInfo.formerCastle;

if(currentMapInfo.formerDefenseArea.gameObject.activeSelf)
{
currentMapInfo.formerDefenseArea.Initialize(Battle.Side.Former);
}
}

private Castle CreateFormerCastle(BattleDataReadable battleDataReadable)
{
if(battle.setting.IsMultiPlay())
{
if (battle.setting.multiPlayMode == MultiPlayController.Mode.VsFriend || battle.setting.multiPlayMode == MultiPlayController.Mode.VsPlayers)
{
// VsFriend and VsPlayers battles give both castles the same HP, derived from both hosts. Every
// other case uses the former host's castle_hp_max.
return new Castle(CalcCastleMaxHpForVsPlayers(battle.match.former.FindHost().model, battle.match.latter.FindHost().model));
}
}
return new Castle(battle.match.former.FindHost().model.castle_hp_max);
}

private void InitializeLatterCastle(MstStageStep mstStageStep, BattleDataReadable battleDataReadable, BattleDataWritable battleDataWritable)
{
var castle = CreateLatterCastle(battleDataReadable, mstStageStep);
currentMapInfo.latterCastle.Initialize(castle);

currentMapInfo.latterCastle.onDamaged       = self.OnBaseDamaged;
currentMapInfo.latterCastle.onHeal          = self.OnBaseHeal;
battle.latterCastle = currentMapInfo.latterCastle;

if(currentMapInfo.latterDefenseArea.gameObject.activeSelf)
{
currentMapInfo.latterDefenseArea.Initialize(Battle.Side.Latter);
}
}

private Castle CreateLatterCastle(BattleDataReadable battleDataReadable, MstStageStep mstStageStep)
{
if(battle.setting.IsMultiPlay())
{
if (battle.setting.multiPlayMode == MultiPlayController.Mode.VsFriend || battle.setting.multiPlayMode == MultiPlayController.Mode.VsPlayers)
{
return new Castle(CalcCastleMaxHpForVsPlayers(battle.match.former.FindHost().model, battle.match.latter.FindHost().model));
}
}
// The latter castle uses the step's enemy_castle_hp, and falls back to 1 when that value is null.
if(mstStageStep.enemy_castle_hp != null)
{
return new Castle((int)mstStageStep.enemy_castle_hp);
}
return new Castle(1);
}
// おそらくPVP固有の式。
int CalcCastleMaxHpForVsPlayers(UserModel formerHost, UserModel latterHost)
{
MstConstant constant = MstConstant.FindByID(1);
return (int)((formerHost.castle_hp_max + latterHost.castle_hp_max) * constant.ring_castle_hp1_coefficient* (1 + (constant.ring_castle_hp2_coefficient * 0.01f)))
+ constant.ring_castle_hp_constant;
}

private void ResetFieldObjects()
{
// Status views are removed before the array is replaced, because dropping the array alone would
// not remove those views.
foreach(GimmickController gimmick in battle.fieldObjects)
{
if(gimmick.statusView != null)
{
gimmick.statusView.Remove();
}
}
battle.fieldObjects = new GimmickController[0];
}

private void InitializeGimmicks()
{
for(int i = 0; i < battle.fieldObjects.Length; ++i)
{
var gimmick = battle.fieldObjects[i];

// The skill manager is read from the BattleController singleton, and value changes are applied to
// each gimmick in turn. Count listeners are notified once after the loop.
LeaderSkillManager skillManager = SingletonMonoBehaviour<BattleController>.Instance.leaderSkillManager;
gimmick.Initialize(skillManager.GetGimmickValueChanges(gimmick));

}
leaderSkillManager.OnChangeGimmickCount();
}

void Destroy(GameObject obj)
{
// This wraps GameObject.Destroy because the class is not a Unity Object and has no inherited
// Destroy.
GameObject.Destroy(obj);
}

#endregion
}
