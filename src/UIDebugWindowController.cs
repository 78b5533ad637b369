/*
 * Debug panel that shows build, user, camera and battle info and edits battle tuning values kept
 * in GameParameter and DebugManager. Start picks up the current battle if a BattleController
 * exists, and UpdateView then fills every control from the singletons, hiding the battle-only
 * widgets when there is no battle. Checkbox and button handlers write their changes at once. The
 * three timing and distance labels are parsed and stored only in DidDisappear, just before the
 * panel's GameObject is destroyed.
 */
using System;
using System.Text;
using UnityEngine;

public class UIDebugWindowController : NavigationView {

	const float MAX_CAMERA_SIZE = 20f;

	[SerializeField]
	UILabel userIdLabel;

	[SerializeField]
	UILabel characterIdLabel;

	[SerializeField]
	UIToggle showStatusCheckbox;

	[SerializeField]
	UILabel showBattleInfoButtonLabel;

	[SerializeField]
	UIToggle showSkillLineCheckbox;

	[SerializeField]
	UILabel buildNumberLabel;

	[SerializeField]
	UILabel buildIDLabel;

	[SerializeField]
	UILabel cameraSizeLabel;

	[SerializeField]
	UIToggle type1PCheckbox;

	[SerializeField]
	UIToggle type2PCheckbox;

	[SerializeField]
	UILabel mapInfoIdLabel;

	[SerializeField]
	UIToggle hitStopKnockBackCheckbox;

	[SerializeField]
	UILabel hitStopTimeLabel;

	[SerializeField]
	UILabel knockBackTimeLabel;

	[SerializeField]
	UILabel knockBackDistanceLabel;

	[SerializeField]
	UIToggle turnLogRecordCheckBox;

	[SerializeField]
	UITable scrollTable;

	[SerializeField]
	Transform[] battleOnlyWidgets;

	/// <summary>
	/// Null outside a battle; every battle-specific read and handler checks it first.
	/// </summary>
	Battle battle;

	void Start()
	{
		if(SingletonMonoBehaviour<BattleController>.Instance != null) {
			battle = SingletonMonoBehaviour<BattleController>.Instance.battle;
		}
		UpdateView();
	}

	void UpdateView() {

		if(battle == null) {
			foreach(Transform battleOnlyWidget in battleOnlyWidgets) {
				battleOnlyWidget.gameObject.SetActive(false);
			}
			// Repositions the table after hiding widgets so it lays out only the rows still
			// active.
			scrollTable.Reposition();
		}

		if(SingletonMonoBehaviour<GameController>.Instance.user != null) {
			userIdLabel.text = string.Format ("UserID : {0}", SingletonMonoBehaviour<GameController>.Instance.user.id);
		}

		buildNumberLabel.text = Buildinfo.GetString("build_number");
		buildIDLabel.text = Buildinfo.GetString("build_id");

		showStatusCheckbox.value = SingletonMonoBehaviour<DebugManager>.Instance.debugStatus;

		if(Camera.main != null) {
			// The "#0.0" format keeps one decimal, e.g. 5 becomes "5.0" and 12.345 becomes "12.3".
			cameraSizeLabel.text = Camera.main.orthographicSize.ToString("#0.0");
		}

		if(battle != null) {
			characterIdLabel.text = string.Empty;

			if (SingletonMonoBehaviour<GameController>.Instance.battleSetting.stageSetting != null)
			{
				string prefabIdDebugText = string.Empty;
				int mapCount = 0;
				foreach(MstStageStep mstStageStep in SingletonMonoBehaviour<GameController>.Instance.battleSetting.stageSetting.mstStage.mstStageSteps)
				{
					// Two entries per line: prefab ids 5, 6 and 7 give "MapPrefab0 : 5 MapPrefab1
					// : 6\nMapPrefab2 : 7 ".
					prefabIdDebugText += string.Format("MapPrefab{0} : {1}", mapCount, mstStageStep.prefab_id);
					if(mapCount % 2 == 1) {
						prefabIdDebugText += "\n";
					}
					else {
						prefabIdDebugText += " ";
					}
					mapCount++;
				}
				mapInfoIdLabel.text = prefabIdDebugText;
			}

			// Each checkbox reflects only the first user of its side, while the type-change
			// handlers set every user of that side.
			type1PCheckbox.value = battle.match.former.users[0].isLocalPlayer ? true : false;
			type2PCheckbox.value = battle.match.latter.users[0].isLocalPlayer ? true : false;

			hitStopKnockBackCheckbox.value = SingletonMonoBehaviour<GameParameter>.Instance.hitStopKnockBackVisible;
			hitStopTimeLabel.text = SingletonMonoBehaviour<GameParameter>.Instance.hitStopTiming.ToString();
			knockBackTimeLabel.text = SingletonMonoBehaviour<GameParameter>.Instance.knockBackMoveTiming.ToString();
			knockBackDistanceLabel.text = SingletonMonoBehaviour<GameParameter>.Instance.knockBackMovingDistance.ToString();

			turnLogRecordCheckBox.value = SingletonMonoBehaviour<GameParameter>.Instance.turnLogRecord;
		}
	}
	
	public override void DidDisappear()
	{
		// Labels are parsed back into GameParameter before the object is destroyed; Convert throws
		// FormatException if a label holds non-numeric text.
		UpdateHitStopKnockBackConfig();
		GameObject.Destroy(gameObject);
		base.DidDisappear ();
	}

	public void OnRelaodSceneButtonClicked() {
		// The cast selects the string overload of Play.
		BgmManager.instance.Play((string)null);
		SceneLoader.LoadLevel("Title");
	}

	public void OnShowStausCheckboxValueChanged() {
		SingletonMonoBehaviour<DebugManager>.Instance.debugStatus = showStatusCheckbox.value;
	}

	public void OnShowBattleInfoButtonClicked() {
	}

	public void OnShowSkillLineCheckboxValueChanged() {
	}

	public void On1PTypeChanged() {
		if(battle != null) {
			// Checked means Player and unchecked means Cpu, applied to every user of the former
			// side.
			BattleUser.UserType setType = type1PCheckbox.value ? BattleUser.UserType.Player : BattleUser.UserType.Cpu;
			foreach(BattleUser user in battle.match.former.users) {
				user.userType = setType;
			}
		}
	}

	public void On2PTypeChanged() {
		if(battle != null) {
			BattleUser.UserType setType = type2PCheckbox.value ? BattleUser.UserType.Player : BattleUser.UserType.Cpu;
			foreach(BattleUser user in battle.match.latter.users) {
				user.userType = setType;
			}
		}
	}

	public void OnHitStopKnockBackChanged() {
		// Flips the stored flag instead of reading the checkbox value.
		SingletonMonoBehaviour<GameParameter>.Instance.hitStopKnockBackVisible = !SingletonMonoBehaviour<GameParameter>.Instance.hitStopKnockBackVisible;
	}

	private void UpdateHitStopKnockBackConfig() {
		// An empty label leaves the current value untouched; a label of "12" sets hitStopTiming to
		// 12.
		if(!string.IsNullOrEmpty(hitStopTimeLabel.text)) {
			SingletonMonoBehaviour<GameParameter>.Instance.hitStopTiming = Convert.ToInt32(hitStopTimeLabel.text);
		}
		if(!string.IsNullOrEmpty(knockBackTimeLabel.text)) {
			SingletonMonoBehaviour<GameParameter>.Instance.knockBackMoveTiming = Convert.ToInt32(knockBackTimeLabel.text);
		}
		if(!string.IsNullOrEmpty(knockBackDistanceLabel.text)) {
			SingletonMonoBehaviour<GameParameter>.Instance.knockBackMovingDistance = Convert.ToSingle(knockBackDistanceLabel.text);
		}
	}

	/// <summary>
	/// ターンのログ出力の切り替え
	/// </summary>
	public void OnTurnLogRecordValueChanged() {
		SingletonMonoBehaviour<GameParameter>.Instance.turnLogRecord = turnLogRecordCheckBox.value;
		if (SingletonMonoBehaviour<GameParameter>.Instance.turnLogRecord)
		{
			// Only switching recording on calls OnTurnStart; switching it off just stores the
			// flag.
			SingletonMonoBehaviour<BattleDebugLogger>.Instance.OnTurnStart();
		}
	}

	/// <summary>
	/// ログの出力
	/// </summary>
	public void OnClickSaveLogButton()
	{
		SingletonMonoBehaviour<BattleDebugLogger>.Instance.SaveData();
	}
}
