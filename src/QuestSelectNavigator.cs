using UnityEngine;
using System.Collections.Generic;
[System.Serializable]
public class QuestSelectNavigator {

	/// <summary>
	/// The _quest select steps.
	/// </summary>
	private List<QuestSelectStep>	_questSelectSteps	= new List<QuestSelectStep>();

	/// <summary>
	/// The quest select steps.
	/// </summary>
	public List<QuestSelectStep> questSelectSteps {
		get { return this._questSelectSteps; }
		private set { this._questSelectSteps = value; }
	}

	/// <summary>
	/// Add the specified QuestSelectStep.
	/// </summary>
	/// <param name="newStep">New step.</param>
	public void Add(QuestSelectStep newStep) {
		// A null step is ignored.
		if(newStep == null) return;

		// 同一ステップが存在したら削除して追加
		QuestSelectStep find_step = this._questSelectSteps.Find(step => step.selectStep == newStep.selectStep);
		if (find_step != null) {
			this._questSelectSteps.Remove(find_step);
		}
		this._questSelectSteps.Add(newStep);
		
		// スペシャルイベントと通常をまたいだ場合はそれ以前を切る
		if (newStep.selectStep == QuestSelectStep.SelectStep.EventQuestSelectView) {
			// Area and event selection exclude each other, so adding one drops the other.
			var step = this.Extract(QuestSelectStep.SelectStep.AreaSelectView);
			if (step != null) {
				this._questSelectSteps.Remove(step);
			}
		} else if (newStep.selectStep == QuestSelectStep.SelectStep.AreaSelectView) {
			var step = this.Extract(QuestSelectStep.SelectStep.EventQuestSelectView);
			if (step != null) {
				this._questSelectSteps.Remove(step);
			}
		}
		// クエストモード選択からの参加の時は、ストーリー以下の項目を削除しておく
		// 全てのことはフレンドへ行くとこで、クエストモード選択からジョインルームしてきて参加で戻ろうとすると
		// 参加の下にストーリーが来ているとストーリーを選ぶから
		else if(newStep.selectStep == QuestSelectStep.SelectStep.QuestModeSelectView && newStep.roomMode == RoomMode.Join) {
			// Joining from mode selection drops the area, event and stage entries, so going back
			// cannot land on a story stage.
			this._questSelectSteps.RemoveAll(step => step.selectStep == QuestSelectStep.SelectStep.AreaSelectView || step.selectStep == QuestSelectStep.SelectStep.EventQuestSelectView || step.selectStep == QuestSelectStep.SelectStep.StageSelectView);
		}
	}

	/// <summary>
	/// クエスト履歴から　呼び出し
	/// </summary>
	/// <returns>The extract.</returns>
	/// <param name="selectStep">Select step.</param>
	public QuestSelectStep Extract(QuestSelectStep.SelectStep selectStep) {
		if (this._questSelectSteps == null || this._questSelectSteps.Count <= 0) {
			return null;
		}
		// Returns the first entry of that kind, or null.
		var _targetStep = _questSelectSteps.Find(t => t.selectStep == selectStep);
		return _targetStep;
	}

	/// <summary>
	/// クエスト履歴から　と消す
	/// </summary>
	/// <param name="deleteStep">Delete step.</param>
	public void Remove(QuestSelectStep deleteStep) {
		if (deleteStep == null || this._questSelectSteps == null || this._questSelectSteps.Count <= 0) {
			return;
		}
		this._questSelectSteps.Remove(deleteStep);
	}

	/// <summary>
	/// クエスト履歴から　と消す
	/// </summary>
	/// <param name="deleteSelectStep">Delete select step.</param>
	public void Remove(QuestSelectStep.SelectStep deleteSelectStep) {
		if (this._questSelectSteps == null || this._questSelectSteps.Count <= 0) {
			return;
		}
		var _targetStep = _questSelectSteps.Find(t => t.selectStep == deleteSelectStep);
		if(_targetStep != null) {
			this._questSelectSteps.Remove(_targetStep);
		}
	}

	/// <summary>
	/// Clear this instance.
	/// </summary>
	public void Clear() {
		this._questSelectSteps.Clear();
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="QuestSelectNavigator"/> has history.
	/// </summary>
	/// <value><c>true</c> if has history; otherwise, <c>false</c>.</value>
	public bool hasHistory {
		// True when at least one entry exists.
		get
		{
			// 履歴は1つ以上あったらとする
			return this._questSelectSteps != null && this._questSelectSteps.Count > 0;
		}
	}
}
