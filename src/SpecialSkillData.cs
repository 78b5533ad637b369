/*
 * Holds the inspector-edited settings for one skill part at one level and copies them onto a
 * SkillBehaviour. SpecialSkillSetting calls SkillDataSetting once per part during initialization.
 * Filter and result values are written straight into the part's hitFillter and hitResult, and the
 * gimmick and missile-wait fields are set directly on the part. The effect prefabs and the
 * remaining shape values go through the part's two Initialize methods.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>特殊スキルの内部パーツに関するデータ</summary>
[System.Serializable]
public class SpecialSkillData
{
    
    /// <summary>
    /// Not set directly on the part; it reaches the part only through InitializeSkillOtherDatas,
    /// together with the shape fields further down.
    /// </summary>
    [SerializeField] private SkillBehaviour.TriggerType triggerType;                //発動タイプ
    [SerializeField] private float gimmickPutDistance;                              //ギミックを配置する間隔
    
    /* Filter */
    [SerializeField] private UnitFilter unitFilter;                                 //ユニットフィルター
    [SerializeField] private SkillHitFilter.PluralType pluralType;                  //当たり判定複数体指定方法
    [SerializeField] private SkillHitFilter.PickUpCategory pickUpCategory;          //数体指定時のユニット選択分類
    [SerializeField] private int pickUpCount;                                       //当たり判定最大体数

    /* Result */
    [SerializeField] private SkillHitResult.DamageType damageType;                  //ダメージタイプ
    [SerializeField] private SkillHitResult.SelfDamageType selfDamageType;          //自傷ダメージタイプ
    [SerializeField] private SkillHitResult.HpCureType hpCureType;                  //回復タイプ
    [SerializeField] private SkillHitResult.ValueBase valueBase;                    //ポイントベース
    [SerializeField] private Gimmick.GimmickType gimmickType;                       //ギミックタイプ
    /// <summary>
    /// Arrays are reference types, so after SkillDataSetting the part's hitResult and this data
    /// share one array.
    /// </summary>
    [SerializeField] private float[] skillValueArray;                               //スキルレベル別ポイント
    [SerializeField] private float value;                                           //効果ポイント
    [SerializeField] private float valueSecond;                                     //追加効果ポイント
    [SerializeField] private UnitHealth unitHealth;                                 //ユニット状態
    [SerializeField] private int gimmickMstID;                                      //ギミックマスターID
    [SerializeField] private SkillBehaviour.GimmickSide gimmickSide;                //ギミックサイド
    [SerializeField] private GimmickHitFilter gimmickHitFilter;                     //ギミック対象
    /// <summary>
    /// Shared with the part by reference after SkillDataSetting, like skillValueArray.
    /// </summary>
    [SerializeField] private List<GimmickHitResult> gimmickHitResult;               //ギミックの効果リスト

    /* Effect */
    [SerializeField] private PrefabLink hitPrefab;                                  //ヒットエフェクト
    [SerializeField] private PrefabLink missilePrefab;                              //ミサイルエフェクト
    [SerializeField] private PrefabLink laserPrefab;                                //レーザービーム
    [SerializeField] private PrefabLink fieldEffectPrefab;                          //フィールドエフェクト
    [SerializeField] private PrefabLink skillCenterEffect;                          //スキル中心点エフェクト
    [SerializeField] private PrefabLink cameraEffectPrefab;                         //カメラエフェクト
    [SerializeField] private Prefab gimmickPrefab;                                  //ギミックプレハブ
    [SerializeField] private float missileWaitSecond;                               //ミサイルエフェクトの待ち時間
    [SerializeField] private float degreeInterval;                                  //ミサイルの間隔度
    [SerializeField] private int treeNum;                                           //ミサイルの本数
    [SerializeField] private SkillBehaviour.AngleMode angleMode;                    //スキルの回転モード
    [SerializeField] private float angleDegree;                                     //スキルの範囲角度
    [SerializeField] private float range;                                           //スキルの射程
    [SerializeField] private float hitEffectWaitTime;                               //ミサイルエフェクトの待ち時間
    
    /* Area */
    [SerializeField] private SkillArea skillArea;                                   //スキル範囲

    public SpecialSkillData() { }

    /*---Method---*/

    public void SkillDataSetting(SkillBehaviour skill)
    {
        // Only these four filter values are overwritten; other members of the part's hitFillter
        // keep what the part already had.
        skill.hitFillter.unitFilter = this.unitFilter;
        skill.hitFillter.pluralType = this.pluralType;
        skill.hitFillter.pickUpCategory = this.pickUpCategory;
        skill.hitFillter.pickUpCount = this.pickUpCount;

        // Nine result values, including the per-level value array and both points, are written
        // into hitResult; nothing else in it changes.
        skill.hitResult.damageType = this.damageType;
        skill.hitResult.selfDamageType = this.selfDamageType;
        skill.hitResult.hpCureType = this.hpCureType;
        skill.hitResult.valueBase = this.valueBase;
        skill.hitResult.gimmickType = this.gimmickType;
        skill.hitResult.skillValueArray = this.skillValueArray;
        skill.hitResult.val = this.value;
        skill.hitResult.valSecond = this.valueSecond;
        skill.hitResult.health = this.unitHealth;

        skill.gimmickMstID = this.gimmickMstID;
        skill.gimmickSide = this.gimmickSide;
        skill.gimmickHitFilter = this.gimmickHitFilter;
        skill.gimmickHitResult = this.gimmickHitResult;

        // Set directly, unlike degreeInterval and treeNum, which reach the part through
        // InitializeSkillOtherDatas.
        skill.missileWaitSecond = this.missileWaitSecond;

        // Arguments are positional, so their order must match InitializeSkillPrefabs:
        // gimmickPrefab sits between the laser and field effect here, unlike the field order
        // above.
        skill.InitializeSkillPrefabs(
            this.hitPrefab,
            this.missilePrefab,
            this.laserPrefab,
            this.gimmickPrefab,
            this.fieldEffectPrefab,
            this.skillCenterEffect,
            this.cameraEffectPrefab
        );
        // SpecialSkillSetting later reads triggerType back from the first part, so for that part
        // this call decides the whole skill's trigger type.
        skill.InitializeSkillOtherDatas(
            this.triggerType,
            this.gimmickPutDistance,
            this.degreeInterval,
            this.treeNum,
            this.angleMode,
            this.angleDegree,
            this.range,
            this.hitEffectWaitTime,
            this.skillArea
        );
    }
}
