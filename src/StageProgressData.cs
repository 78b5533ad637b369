/*
 * Serializable snapshot of a stage in progress, split into SharedData and UnsharedData. SharedData
 * holds step, turn, unit orders and status, castle HP, gimmicks, leader skills, battle points and
 * difficulty. UnsharedData holds treasure counts, zeniCount, treasure boxes and the stage log. The
 * Sync methods copy saved guidStr values back onto live gimmick and leader-skill objects, matched
 * by instance ID or index. The static helpers convert party characters and treasure boxes to and
 * from their serializable forms, passing null straight through.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class StageProgressData
{
    [System.Serializable]
    public class SharedData {
        public int currentStep = 0;
        public int currentTurn = 0;
        public bool openedConversation = false;

        public UnitOrderDataForSerialize[] currentUnitOrder = null;
        public UnitOrderDataForSerialize[] currentFormerUnitOrder = null;

        /// <summary>
        /// Four slots per side by default, each starting null.
        /// </summary>
        public UnitDataForSerialize[] formerUnitStatus = new UnitDataForSerialize[4];
        public UnitDataForSerialize[] latterUnitStatus = new UnitDataForSerialize[4];
        public int formerCastleHP = -1;
        public int latterCastleHP = -1;

        public GimmickDataForSerialize[] gimmickDatas;

        public BattleDestroyData destroyData;

        public LeaderSKillForSerialize[] leaderSkillDatas;

        public int stepBattlePoint;
        public List<int> battlePointList;

        public bool noDead = true;

        public int stageTotalBattlePoint = 0;
        public bool isScoreAttackEvent = false;

        public int difficulty = 0;

        public bool isAlreadyApply = false;

        public List<int[]> combinationLevel;

        public SharedData() {
        }

        /// <summary>
        /// Shallow copy: arrays, lists and other reference fields are shared with the source, so
        /// changing an element through one copy changes it in the other.
        /// </summary>
        public SharedData( SharedData data ){
            currentStep = data.currentStep;
            currentTurn = data.currentTurn;
            openedConversation = data.openedConversation;

            currentUnitOrder = data.currentUnitOrder;
            currentFormerUnitOrder = data.currentFormerUnitOrder;

            formerUnitStatus = data.formerUnitStatus;
            latterUnitStatus = data.latterUnitStatus;
            formerCastleHP = data.formerCastleHP;
            latterCastleHP = data.latterCastleHP;

            gimmickDatas = data.gimmickDatas;

            destroyData = data.destroyData;

            stepBattlePoint = data.stepBattlePoint;
            battlePointList = data.battlePointList;

            noDead = data.noDead;

            stageTotalBattlePoint = data.stageTotalBattlePoint;
            isScoreAttackEvent = data.isScoreAttackEvent;

            difficulty = data.difficulty;

            isAlreadyApply = data.isAlreadyApply;

            combinationLevel = data.combinationLevel;

            leaderSkillDatas = data.leaderSkillDatas;
        }

        /// <summary>
        /// Copies each saved guidStr onto the live gimmick with the same instanceID; controllers
        /// without a match keep their own value. Nothing happens if either array is null.
        /// </summary>
        public GimmickSpawnerSetting[] SyncGimmickSettings( GimmickController[] gimmickControllers ){
            List<GimmickSpawnerSetting> result = new List<GimmickSpawnerSetting>();

            if( gimmickControllers != null && gimmickDatas != null ){
                for (int c = 0; c < gimmickControllers.Length; c++)
                {
                    var d = FindGimmickDataByInstanceID(gimmickDatas, gimmickControllers[c].instanceID);

                    if (d != null)
                    {
                        gimmickControllers[c].guidStr = d.guidStr;
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Linear scan that skips null entries and returns the first match, or null when datas is
        /// null or nothing matches; with duplicate IDs the earlier entry wins.
        /// </summary>
        public static GimmickDataForSerialize FindGimmickDataByInstanceID(GimmickDataForSerialize[] datas, int id) {

            if (datas == null)
                return null;

            foreach (var v in datas) {
                if (v != null && v.instanceID == id) {
                    return v;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches by index through Array.Find, so the first saved entry with an equal index is
        /// used. Skills without a saved match keep their guidStr, and nothing happens if either
        /// array is null.
        /// </summary>
        public void SyncLeaderSkill(LeaderSkillBehaviour[] leaderSkills)
        {
            if (leaderSkills == null || leaderSkillDatas == null)
                return;

            foreach (var v in leaderSkills)
            {
                var data = Array.Find(leaderSkillDatas, (_data) => _data.index == v.index);


                if (data != null && data.guidStr != v.guidStr)
                    v.guidStr = data.guidStr;
            }
        }
    }
    [System.Serializable]
    public class UnsharedData {
        public int treasureCount_Gold = 0;
        public int treasureCount_Middle = 0;
        public int treasureCount_Normal = 0;
        public int zeniCount = 0;
        public TreasureBoxDataForSerialize[] treasureBoxData;

        public BattleStageLogForSerialize stageLog;
	}

    public SharedData shared = new SharedData();
    public UnsharedData unshared = new UnsharedData();

    public StageProgressData(){
        shared = new SharedData();
        unshared = new UnsharedData();
    }

    /// <summary>
    /// Each element goes through UserCharacterModel.CreateCopyForSerialize, so the result has the
    /// same length and order as the input, and an empty array gives an empty array.
    /// </summary>
    public static UserCharacterModel[] CopyPartyDatasForSerialize( UserCharacterModel[] characters ){
        if( characters == null ) {
            return null;
        }

        UserCharacterModel[] result = new UserCharacterModel[characters.Length];
        for( int i = 0; i < characters.Length; i++ ){
            result[i] = UserCharacterModel.CreateCopyForSerialize( characters[i] );
        }
        return result;
    }

    /// <summary>
    /// One TreasureBoxDataForSerialize per box, in order; null input gives null and empty input
    /// gives an empty array.
    /// </summary>
    public static TreasureBoxDataForSerialize[] CreateTreasureSerializeArray( TreasureBox[] treasures ){
        if( treasures == null ) {
            return null;
        }

        List<TreasureBoxDataForSerialize> dataList = new List<TreasureBoxDataForSerialize>();
        for( int i = 0; i < treasures.Length; i++ ){
            dataList.Add( new TreasureBoxDataForSerialize( treasures[i] ) );
        }

        return dataList.ToArray();
    }

    /// <summary>
    /// Inverse of CreateTreasureSerializeArray: each box is rebuilt from only its treasureBoxId and
    /// boxImageId.
    /// </summary>
    public static TreasureBox[] CreateTreasureArray( TreasureBoxDataForSerialize[] treasureData ){
        if( treasureData == null ){
            return null;
        }
        TreasureBox[] result = new TreasureBox[treasureData.Length];
        for( int i = 0; i < result.Length; i++ ){
            result[i] = new TreasureBox( treasureData[i].treasureBoxId, treasureData[i].boxImageId );
        }
        return result;
    }
}
