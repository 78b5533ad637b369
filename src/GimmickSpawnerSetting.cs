/*
 * Describes one gimmick to spawn on a battle map: its master record, its position, the resource id
 * that picks its prefab, and, when it holds a reward, its treasure box and zeni, along with state
 * carried over from a saved battle such as remaining HP and turns, side, hit filter and a guid
 * string. Each constructor reads a different source: a master id with a position, stage or ring
 * master rows, a per-user position model, or serialized save data. Values are set only at
 * construction, and the properties expose them read-only to other classes.
 */
using System;
using UnityEngine;

[Serializable]
public class GimmickSpawnerSetting
{
    /// <summary>
    /// Only the master gimmick and the position are marked for Unity serialization; the other
    /// private fields carry no SerializeField, so Unity's serializer does not store them.
    /// </summary>
    [SerializeField]
    private MstGimmick _mstGimmick;
    [SerializeField]
    private float _positionX;
    [SerializeField]
    private float _positionY;
    private BattleTreasureBoxModel _battleTreasureBox;
    /// <summary>
    /// Nullable values stay null when the source provides none, so callers can tell an unset zeni,
    /// HP, turn count or side apart from zero.
    /// </summary>
    private int? _zeni;
    private int _index;
    private int? _remainHP;
    private int? _remainTurn;
    private Battle.Side? _side;
    private GimmickHitFilter _hitFiltter;
    private string _guidStr;
    private int _resourcesId;

    /// <summary>
    /// Equals the master gimmick id except after restoring, where the saved resource id is used
    /// instead.
    /// </summary>
    public int gimmickPrefabId {
        get {
            return resourcesId;
        }
    }
    public MstGimmick mstGimmick {
        get {
            return _mstGimmick;
        }
        private set {
            _mstGimmick = value;
        }
    }
    public float positionX {
        get {
            return _positionX;
        }
        private set {
            _positionX = value;
        }
    }
    public float positionY {
        get {
            return _positionY;
        }
        private set {
            _positionY = value;
        }
    }
    public BattleTreasureBoxModel battleTreasureBox {
        get {
            return _battleTreasureBox;
        }
        private set {
            _battleTreasureBox = value;
        }
    }
    public int boxImageId {
        get {
            // 0 means there is no treasure box.
            return battleTreasureBox == null ? 0 : battleTreasureBox.image_id;
        }
    }
    public int? zeni {
        get {
            return _zeni;
        }
        private set {
            _zeni = value;
        }
    }
    public int index
    {
        get
        {
            return _index;
        }
        private set
        {
            _index = value;
        }
    }
    public int? remainHP {
        get {
            return _remainHP;
        }
        private set {
            _remainHP = value;
        }
    }
    public int? remainTurn {
        get {
            return _remainTurn;
        }
        private set {
            _remainTurn = value;
        }
    }
    public Battle.Side? side {
        get {
            return _side;
        }
        private set {
            _side = value;
        }
    }
    public GimmickHitFilter hitFiltter {
        get {
            return _hitFiltter;
        }
        private set {
            _hitFiltter = value;
        }
    }
    public string guidStr {
        get {
            return _guidStr;
        }
        private set {
            _guidStr = value;
        }
    }
    public int resourcesId {
        get {
            return _resourcesId;
        }
        private set {
            _resourcesId = value;
        }
    }

    public GimmickSpawnerSetting(float positionX, float positionY, int gimmickId) {
        // The lookup result is used at once, so gimmickId must name an existing master gimmick.
        this.mstGimmick = MstGimmick.FindByID (gimmickId);
        this.resourcesId = this.mstGimmick.id;
        this.positionX = positionX;
        this.positionY = positionY;
    }
    public GimmickSpawnerSetting(MstStagePositionGroup mstStageGimmickGroup) {
        this.mstGimmick = mstStageGimmickGroup.mstGimmick;
        this.resourcesId = this.mstGimmick.id;
        this.positionX = mstStageGimmickGroup.position_x;
        this.positionY = mstStageGimmickGroup.position_y;
    }
    public GimmickSpawnerSetting(MstRingGimmick mstRingGimmick) {
        this.mstGimmick = mstRingGimmick.mstGimmick;
        this.resourcesId = this.mstGimmick.id;
        this.positionX = mstRingGimmick.position_x;
        this.positionY = mstRingGimmick.position_y;
    }
    public GimmickSpawnerSetting(PositionModelForGimmick gimmickPositionModel, int gimmickIndex, int userIndex) {
        this.mstGimmick = gimmickPositionModel.mstGimmick;
        this.resourcesId = this.mstGimmick.id;
        this.positionX = gimmickPositionModel.position_x;
        this.positionY = gimmickPositionModel.position_y;
        // The reward is looked up for the given user index; without one, the box and zeni stay
        // unset.
        var rewardModel = gimmickPositionModel.GetRewardModel (userIndex);
        if (rewardModel != null) {
            this.battleTreasureBox = rewardModel.mst_treasure_box;
            this.zeni = rewardModel.zeni;
        }
        // index is set only here and when restoring, so the other constructors leave it at 0.
        this.index = gimmickIndex;
    }
    public GimmickSpawnerSetting(GimmickDataForSerialize serializeData) {
        this.mstGimmick = MstGimmick.FindByID (serializeData.mstID);
        this.resourcesId = serializeData.resourcesID;
        // Saved data restores no position, so it is zeroed here.
        this.positionX = 0;
        this.positionY = 0;
        // Box and zeni are restored only when positive, so a saved 0 leaves no box and zeni null.
        if (serializeData.mstStageTreasureBoxID > 0) {
            this.battleTreasureBox = new BattleTreasureBoxModel (serializeData.mstStageTreasureBoxID, serializeData.boxImageId);
        }
        if (serializeData.zeni > 0) {
            this.zeni = serializeData.zeni;
        }
        this.index = serializeData.positionIndex;
        this.remainTurn = serializeData.RemainTurn;
        this.remainHP = serializeData.remainHP;
        this.side = serializeData.side;
        this.hitFiltter = serializeData.hitFiltter;
        this.guidStr = serializeData.guidStr;
    }
}
