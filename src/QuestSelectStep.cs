using UnityEngine;

[System.Serializable]
public class QuestSelectStep {
	public enum SelectStep {
		QuestModeSelectView = 0,
		AreaSelectView,
		EventQuestSelectView,
		StageSelectView
	}

	public enum QuestType {
		Story = 0,
		SpecialEvent,
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="QuestSelectStep"/> class.
	/// </summary>
	/// <param name="_questMode">Mode.</param>
	/// <param name="_questType">Type.</param>
	/// <param name="_roomMode">Room mode.</param>
	public QuestSelectStep(QuestMode _questMode, QuestType _questType, RoomMode _roomMode) {
		// Each constructor fixes selectStep. Fields it does not take keep their default values.
		this.selectStep = SelectStep.QuestModeSelectView;
		this.questMode = _questMode;
		this.questType = _questType;
		this.roomMode = _roomMode;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="QuestSelectStep"/> class.
	/// </summary>
	/// <param name="_eventId">Event identifier.</param>
	/// <param name="_viewMapCycle">View map cycle.</param>
	public QuestSelectStep(int _eventId, int _viewMapCycle) {
		this.selectStep = SelectStep.EventQuestSelectView;
		this.eventId = _eventId;
		this.viewMapCycle = _viewMapCycle;
	}

	public QuestSelectStep(int _viewMapCycle, MstStageArea _mstStageArea) {
		this.selectStep = SelectStep.AreaSelectView;
		this.viewMapCycle = _viewMapCycle;
		this.mstStageArea = _mstStageArea;
	}

	public QuestSelectStep(MstStage _mstStage) {
		this.selectStep = SelectStep.StageSelectView;
		this.mstStage = _mstStage;
	}

	public SelectStep selectStep {
		get; private set;
	}

	public QuestType questType {
		get; private set;
	}

	public QuestMode questMode {
		get; private set;
	}

	public RoomMode roomMode {
		get; private set;
	}

	public int viewMapCycle {
		get; private set;
	}

	public MstStageArea mstStageArea {
		get; private set;
	}

	public int eventId {
		get; private set;
	}

	public MstStage mstStage {
		get; private set;
	}
}
