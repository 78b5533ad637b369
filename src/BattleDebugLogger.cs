/*
 * Keeps a rolling record of battle turns and writes it as a text report. OnStepStart clears the
 * record, OnTurnStart opens a TurnLog with a snapshot of every unit, OnInterrupt, OnShot and
 * OnSmash add to the newest entry, and OnTurnEnd takes a second snapshot and saves when the
 * GameParameter flag is set. Every method except OnStepStart and OnTurnStart reads the last list
 * element, so OnTurnStart must run after each OnStepStart before them. SaveData builds one report
 * from an optional stage header, every stored turn, and the current controller and unit state,
 * then hands it to LogSerializeManager for writing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>バトル中のログを取得する</summary>
public class BattleDebugLogger : SingletonMonoBehaviour<BattleDebugLogger> {

	/// <summary>
	/// Stops repeated OnTurnStart calls from adding a second entry for the same turn; only
	/// OnTurnEnd sets it back to false.
	/// </summary>
	private bool turnStarted = false;
	private List<TurnLog> turnLogList = new List<TurnLog>();
	/// <summary>
	/// Caps how many turns are kept. At int.MaxValue no entry is ever trimmed; with 3, adding a
	/// fourth entry removes the oldest, so the three latest remain.
	/// </summary>
	public int turnLogRecordCount = int.MaxValue;

	/// <summary>
	/// Deletes the log file and resets logData, so each run begins with an empty file.
	/// </summary>
	private void Start() {
		// ファイルを初期化
		LogSerializeManager.Clear();
	}

	public void OnStepStart() {
		// Only the turn list is cleared, so a saved report covers the turns since the latest step
		// began.
		turnLogList.Clear();
	}

	public void OnTurnStart() {
		if (turnStarted) return;
		turnStarted = true;
		turnLogList.Add(new TurnLog());
		// Removing from the front keeps the list in oldest-to-newest order.
		if (turnLogList.Count > turnLogRecordCount) turnLogList.RemoveAt(0); // 直近○ターン分のログを残す

		TurnLog turnLog = turnLogList[turnLogList.Count - 1];
		BattleController battleController = SingletonMonoBehaviour<BattleController>.Instance;
		turnLog.side = battleController.side;
		turnLog.remainTurn = battleController.remainTurn;
		// This records the first focused unit. OnInterrupt appends later ones, so the list follows
		// the order in which focus changed.
		turnLog.focusedUnitIDList.Add (GetForcusedUnitIndex ());

		StringBuilder stringBuilder = new StringBuilder();
		CreateUnitStateString(battleController, stringBuilder);		// Unitのステータスログを作る
		turnLog.unitDataOnTurnStart = stringBuilder.ToString();
	}

	/// <summary>
	/// Returns the focused unit's index within the team of the side whose turn it is. Former uses
	/// the former team; any other side uses the latter team.
	/// </summary>
	private int GetForcusedUnitIndex() {
		BattleController battleController = SingletonMonoBehaviour<BattleController>.Instance;
		if (battleController.side == Battle.Side.Former) {
			return battleController.battle.match.former.GetUnitIndex (battleController.battle.turnFocus.focusedUnit);
		} else {
			return battleController.battle.match.latter.GetUnitIndex (battleController.battle.turnFocus.focusedUnit);
		}
	}

	public void OnInterrupt() {
		// Requires an entry from OnTurnStart since the last OnStepStart. With an empty list the
		// index is -1 and this throws.
		TurnLog turnLog = turnLogList[turnLogList.Count - 1];
		turnLog.focusedUnitIDList.Add (GetForcusedUnitIndex ());
	}


	/// <summary>射撃したターンのログ</summary>
	public void OnShot(Vector3 shootDirection, bool useSkill) {
		TurnLog turnLog = turnLogList[turnLogList.Count - 1];
		// Each call overwrites these values, so only the last shot of a turn is kept.
		turnLog.shootDirection = shootDirection;
		turnLog.useSkill = useSkill;
	}

    public void OnSmash()
    {
        TurnLog turnLog = turnLogList[turnLogList.Count - 1];
        turnLog.useSmash = true;
    }

	public void OnTurnEnd() {
		// Cleared first so the next OnTurnStart opens a new entry.
		turnStarted = false;
		TurnLog turnLog = turnLogList[turnLogList.Count - 1];
		BattleController battleController = SingletonMonoBehaviour<BattleController>.Instance;

		StringBuilder stringBuilder = new StringBuilder();
		CreateUnitStateString(battleController, stringBuilder);		// Unitのステータスログを作る
		turnLog.unitDataOnTurnEnd = stringBuilder.ToString();

		// With the flag set, the whole report for all kept turns is rebuilt and written at every
		// turn end.
		if (SingletonMonoBehaviour<GameParameter>.Instance.turnLogRecord) {
			SaveData();
		}
	}

	public void SaveData() {
		// The report replaces logData.log rather than adding to it, so each save holds the full
		// current history.
		LogSerializeManager.logData.log = CreateStateLogString();
		LogSerializeManager.Serialize();
	}

	private string CreateStateLogString() {
		BattleController battleController = SingletonMonoBehaviour<BattleController>.Instance;
		StringBuilder stringBuilder = new StringBuilder();
		// ステージ情報
		if(battleController.battle.setting.questMode == QuestMode.Solo || 
			battleController.battle.setting.multiPlayMode == MultiPlayController.Mode.VsCpu) {
			// This stage header is written only for solo quests or VS CPU multiplayer. Other modes
			// start directly with the turn entries.
			stringBuilder.AppendLine("========= Stage ====================");
			int mstStageId = battleController.battle.setting.stageSetting.mstStageId;
			MstStage mstStage = MstStage.FindByID(mstStageId);
				
			stringBuilder.AppendLine("stage : " + mstStage.name + "    MstID : " + mstStageId);
			stringBuilder.AppendLine("step : " + battleController.currentMstStageStep.id);
			stringBuilder.AppendLine(" ");
		}
		// ターン情報
		foreach(TurnLog turnLog in turnLogList) {
			stringBuilder.AppendLine(turnLog.ToString());
		}

		// ステート情報
		stringBuilder.AppendLine("========= Current ====================");
		stringBuilder.AppendLine("--------- BattleController ---------------------");
		stringBuilder.AppendLine("state : " + battleController.state);
		stringBuilder.AppendLine(" ");

		stringBuilder.AppendLine("--------- ShooterController ----------------------");
		stringBuilder.AppendLine("state : " + battleController.shooter.shootStatus);
		stringBuilder.AppendLine(" ");

		stringBuilder.AppendLine("--------- UnitController --------------------------");
		// Current unit state is written in the same format as the per-turn snapshots, so it can be
		// compared with the last turn-end block.
		CreateUnitStateString(battleController, stringBuilder);

		return stringBuilder.ToString();
	}

	/// <summary>
	/// Lists former units, then latter units. Null slots are skipped, but numbering follows slot
	/// position, so units in slots 0 and 2 print as 1 and 3.
	/// </summary>
	private void CreateUnitStateString(BattleController battleController, StringBuilder stringBuilder) {
		Match match = battleController.battle.match;
		for (int i = 0; i < match.former.rawUnits.Count; i++) {
			if (match.former.rawUnits[i] == null) continue;
			DispUnitData(match.former.rawUnits[i], i + 1, stringBuilder);
			stringBuilder.AppendLine(" ");
		}
		for (int i = 0; i < match.latter.rawUnits.Count; i++) {
			if (match.latter.rawUnits[i] == null) continue;
			DispUnitData(match.latter.rawUnits[i], i + 1, stringBuilder);
			stringBuilder.AppendLine(" ");
		}
	}
	
	/// <summary>UnitでのHP,座標のログを取る</summary>
	private void DispUnitData(UnitController unitController, int id, StringBuilder stringBuilder) {
		// The label is the side followed by the 1-based slot number, such as Former1.
		stringBuilder.AppendLine(unitController.side + id.ToString() + " : " + unitController.unit.character.name
		                     + "    MstID : " + unitController.unit.character.mstId);
        stringBuilder.AppendLine("UnitState Unit : " + unitController.unit.status.state + " Activity : " + unitController.activity.state + " IsKinematick" + unitController.rigidbody2D.isKinematic);
		stringBuilder.AppendLine ("Hp : " + unitController.unit.hp + " MaxHp : " + unitController.unit.bufferedMaxHp);
		stringBuilder.AppendLine ("WorldPosition : " + unitController.transform.position);
		// Only the z angle is logged for the unit, its special skill and its combo skill.
		stringBuilder.AppendLine ("WorldRotations Unit : " + unitController.transform.eulerAngles.z + " SpecialSkill : " +
			unitController.specialSkill.transform.eulerAngles.z + " ComboSkill : " +
			unitController.comboSkill.transform.eulerAngles.z);
		stringBuilder.AppendLine ("LocalRotation Unit : " + unitController.transform.localEulerAngles.z + " SpecialSkill : " +
			unitController.specialSkill.transform.localEulerAngles.z + " ComboSkill : " +
			unitController.comboSkill.transform.localEulerAngles.z);
	}

	/// <summary>
	/// Holds one entry per turn. It is filled by OnTurnStart, the in-turn events and OnTurnEnd, and
	/// rendered by ToString when saved.
	/// </summary>
	private class TurnLog {
		public Battle.Side side;
		public int remainTurn;
		public List<int> focusedUnitIDList = new List<int>();
		public Vector3 shootDirection;
		public bool useSkill;
		public bool useSmash;

		public string unitDataOnTurnStart;
		public string unitDataOnTurnEnd;

		/// <summary>
		/// A snapshot that was never set prints as "null", for example the end state of a turn
		/// still in progress.
		/// </summary>
		public override string ToString() {
			StringBuilder stringBuilder = new StringBuilder();
			// ターン情報
			stringBuilder.AppendLine("========= Turn : "+this.remainTurn + " ==============");
			stringBuilder.AppendLine("Side : " + this.side);

			stringBuilder.Append("ForcusedUnit : ");
			foreach (int id in focusedUnitIDList) {
				// Every index is followed by a comma, including the last, so focus on units 3 then
				// 5 prints "3,5,".
				stringBuilder.Append (id.ToString () + ",");
			}
			stringBuilder.AppendLine (string.Empty);

			stringBuilder.AppendLine("ShootDirection : " + this.shootDirection);
			stringBuilder.AppendLine("UseSkill : " + this.useSkill);
			stringBuilder.AppendLine("--------- UnitStatusOnTurnStart --------------");
			if(this.unitDataOnTurnStart != null) {stringBuilder.AppendLine(this.unitDataOnTurnStart); }
			else {stringBuilder.AppendLine("null"); }
			stringBuilder.AppendLine("--------- UnitStatusOnTurnEnd --------------");
			if(this.unitDataOnTurnEnd != null) {stringBuilder.AppendLine(this.unitDataOnTurnEnd); }
			else {stringBuilder.AppendLine("null"); }

			return stringBuilder.ToString();
		}
	}
}
