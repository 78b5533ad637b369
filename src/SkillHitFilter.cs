/*
 * Decides whether a skill may hit a unit, castle or gimmick. OnCollisionSome sorts the touched
 * object by its layer into one of the three kinds and finds its controller. It then checks the
 * matching canHit flag and the side through FilterBySide, and on a hit passes the controller to
 * that kind's callback. CanHitUnit, CanHitCastle and CanHitGimmick apply the same flag and side
 * checks to a controller already in hand, and the unit and gimmick ones add the UnitFilter or
 * GimmickFilter lists. GetHittableUnits runs CanHitUnit over an array.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class SkillHitFilter {

	/// <summary>
	/// With the defaults a filter hits units on the opposite and neutral sides, and never the
	/// owner's side, castles or gimmicks.
	/// </summary>
	public bool canHitUnit = true;
	public bool canHitCastle;
	public bool canHitGimmick;
	public bool canHitAntiSide = true;
	public bool canHitOwnSide;			//自身の陣営のものにもあたり判定を行うかどうか。
	public bool canHitNeutralSide = true;		//完全に中立陣営のユニットを攻撃できるかどうか。

	// 攻撃範囲にあたったUnitの攻撃対象フィルタ
	public UnitFilter	unitFilter;		//各フィルタが空（ない場合、配列の要素数が0）なら制限はない。
	// 同上のギミック用
	public GimmickFilter	gimmickFilter;

	public PluralType pluralType = PluralType.SingleFirst;
	public PickUpCategory pickUpCategory;
	public int pickUpCount;
	
	// 攻撃対象がいるかどうかを判定する対象の種類
	public enum PluralType {
		SingleFirst,			// 重なったものうち、最初に当たった1体のみ
		All,					// 最初に当たったもの全て
		UnitPickUp,				// 最初に当たったユニットのみ（敵城と敵建造物にはダメージを与えない）
		SingleFirstNotStop,		// 重なったものうち、最初に当たった1体のみ(他のものにあたらないまで判定を続行)
		TouchUnit,
	}
	
	public enum PickUpCategory {
		None,
		RandomUnit,
		HighestAttack,				// 最大攻撃力
		LowestDefence,				// 最小防御値
		LowestNowHp,				// 最小現在HP
		HighestMaxHp,				// 最大最大HP
		HighestCastleAttack,		// 最大城攻撃力
		HighestMove,				// 最大移動速度
		Leader,
	}

	public int contactCount { get; private set; }
	
	bool OnCollisionSome(Collider2D otherCollider, ContactPoint2D[] contacts, bool byPenetrated, UnitController owner, Action<UnitController> onUnitHit = null, Action<CastleController> onCastleHit = null, Action<GimmickController> onFieldObjectHit = null) {
		bool ret = OnCollisionSome(otherCollider, contacts, byPenetrated, this, owner, onUnitHit, onCastleHit, onFieldObjectHit);
		return ret;
	}
	
	/// <summary>
	/// This is the overload for collision callbacks: only the collider's game object is passed on
	/// to the GameObject overload.
	/// </summary>
	public static bool OnCollisionSome(Collider2D otherCollider, ContactPoint2D[] contacts, bool byPenetrated, SkillHitFilter hitFilter, UnitController owner, Action<UnitController> onUnitHit = null, Action<CastleController> onCastleHit = null, Action<GimmickController> onFieldObjectHit = null) {
		bool ret = OnCollisionSome(otherCollider.gameObject, hitFilter, owner, onUnitHit, onCastleHit, onFieldObjectHit);
		return ret;
	}
	
	/// <summary>
	/// Returns true only when the layer maps to a kind, its controller is found and it passes that
	/// kind's flag and side; any other layer returns false. Unlike CanHitUnit and CanHitGimmick,
	/// this path does not check the UnitFilter or GimmickFilter lists.
	/// </summary>
	public static bool OnCollisionSome(GameObject other, SkillHitFilter hitFilter, UnitController owner, Action<UnitController> onUnitHit = null, Action<CastleController> onCastleHit = null, Action<GimmickController> onFieldObjectHit = null) {
		bool isHitAny = false;
		// other.gameObject is other itself, so this switches on the touched object's own layer.
		switch (other.gameObject.layer) {
			case (int)(Parameter.SkillHitLayer.Unit):
			case (int)(Parameter.SkillHitLayer.Ability):
			case (int)(Parameter.SkillHitLayer.BattlePoint):
			case (int)(Parameter.SkillHitLayer.ThrownUnit):
			case (int)(Parameter.SkillHitLayer.PenetrateUnit):
				var isHitUnitController = OnUnitCollision(other, hitFilter, owner);
				if(isHitUnitController != null) {
					isHitAny = true;
					if(onUnitHit != null)
						onUnitHit(isHitUnitController);
				}
				break;
			case (int)Parameter.SkillHitLayer.Castle:
			case (int)Parameter.SkillHitLayer.EnemyCastle:
				var isHitCastleController = OnCastleCollision(other, hitFilter, owner);
				if(isHitCastleController != null) {
					isHitAny = true;
					if (onCastleHit != null) onCastleHit(isHitCastleController);
				}
				break;
			case (int)Parameter.SkillHitLayer.Special:
			case (int)Parameter.SkillHitLayer.Fortify:
			case (int)Parameter.SkillHitLayer.Cyan:
			case (int)Parameter.SkillHitLayer.StructureField:
			case (int)Parameter.SkillHitLayer.Fountain:
			case (int)Parameter.SkillHitLayer.HealingField:
				var isHitFieldObj = OnGimmickCollision(other, hitFilter, owner);
				if(isHitFieldObj != null) {
					isHitAny = true;
					if (onFieldObjectHit != null) onFieldObjectHit(isHitFieldObj);
				}
				break;
		}
		return isHitAny;
	}
	
	static GimmickController OnGimmickCollision(GameObject other, SkillHitFilter hitFilter, UnitController owner) {
		// 当たるはずがない設定になっていた場合
		if(!hitFilter.canHitGimmick) 									return null;
		
		// The controller is looked up through the parents, so a collider on a child of the gimmick
		// still resolves; a missing controller is logged as an error and counts as no hit.
		var unit = other.GetComponentInParent<GimmickController>();
		// ギミック属性のレイヤなのにコンポーネントが取れなかった場合はエラー
		if(unit == null) {
			Debug.LogError("GimmickレイヤなのにGimmickControllerのない物に当たりました。name : " + other.name);
			return null;
		}

		// The gimmick's side comes from its gimmick data, not from the controller.
		var hit = FilterBySide(unit.gimmick.side, hitFilter, owner.side);
		if (hit) {
			return unit;
		}
			
		return null;
	}
	
	static CastleController OnCastleCollision(GameObject other, SkillHitFilter hitFilter, UnitController owner) {
		// 当たるはずがない設定になっていた場合
		if(!hitFilter.canHitCastle) 									return null;
		
		// Uses the same parent lookup; here the side is read from the castle controller itself.
		var unit = other.GetComponentInParent<CastleController>();
		
		// CastleControllerのない物に当たった場合はエラー
		if(unit == null) {
			Debug.LogError("CASTLEレイヤなのにCastleControllerのない物に当たりました。name : " + other.name);
			return null;
		}

		var hit = FilterBySide(unit.side, hitFilter, owner.side);
		if (hit) {
			return unit;
		}
			
		return null;
	}
	
	static UnitController OnUnitCollision(GameObject other, SkillHitFilter hitFilter, UnitController owner) {
		// 当たるはずがない設定になっていた場合
		if(!hitFilter.canHitUnit) 									return null;

		UnitController unit = null;
		// Unit and Ability colliders may sit below the UnitController, so the parents are
		// searched. BattlePoint and ThrownUnit colliders must be on the controller's own object. A
		// PenetrateUnit contact is logged as an error and never hits.
		switch(other.layer) {
			// 通常レイヤー
		case (int)Parameter.SkillHitLayer.Unit:
		case (int)Parameter.SkillHitLayer.Ability:
			unit = other.GetComponentInParent<UnitController>();
			break;
		case (int)Parameter.SkillHitLayer.BattlePoint:
		case (int)Parameter.SkillHitLayer.ThrownUnit:
			unit = other.GetComponent<UnitController>();
			break;
		case (int)Parameter.SkillHitLayer.PenetrateUnit:
			Debug.LogError(" 当たるはずの無いPENETRATE_UNITにあたりました");
			return null;
		case (int)Parameter.SkillHitLayer.DownUnit:
			return null;
		}
		
		if(unit == null) {
			Debug.LogError("UnitレイヤなのにUnitControllerのない物に当たりました。name : " + other.name + " layer : " + other.layer + " owner : " + owner.name + " owner side  : " + owner.side);
			return null;
		}

		var hit = FilterBySide(unit.side, hitFilter, owner.side);
		if (hit) {
			return unit;
		}
			
		return null;
	}


	/// <summary>
	/// Any one enabled rule that matches is enough. With the defaults a Neutral target passes the
	/// first test. A target on the owner's side is rejected unless Battle.GetAntiSide(ownSide)
	/// returns that same side.
	/// </summary>
	public static bool FilterBySide(Battle.Side otherSide, SkillHitFilter hitFilter, Battle.Side ownSide)
	{
		if (hitFilter.canHitNeutralSide && otherSide == Battle.Side.Neutral)
			return true;
		if (hitFilter.canHitOwnSide && ownSide == otherSide)
			return true;
		if (hitFilter.canHitAntiSide && Battle.GetAntiSide(ownSide) == otherSide)
			return true;
		return false;
	}

	/// <summary>
	/// Returns true on the first listed type equal to the unit's, else false. CanHitUnit needs this
	/// check and the three similar list checks all to pass, so entries within one list combine as
	/// OR and the lists combine as AND.
	/// </summary>
	public static bool FilterByCharacterType(UnitFilter uf, UnitController uc)
	{
		// 攻撃形態制限がなければ、全ての攻撃形態が対象
		if (uf == null ||uf.hittableCharacterTypes == null || uf.hittableCharacterTypes.Length == 0) return true;
		
		foreach(var type in uf.hittableCharacterTypes) {
			if(type == uc.unit.character.characterType) 	return true;
		}

		return false;
	}
	
	public static bool FilterByCharacterSubType(UnitFilter uf, UnitController uc)
	{
		// 攻撃形態制限がなければ、全ての攻撃形態が対象
		if (uf == null ||uf.hittableCharacterSubtypes == null || uf.hittableCharacterSubtypes.Length == 0) return true;
		
		foreach (var type in uf.hittableCharacterSubtypes) {
			if (type == uc.unit.character.characterSubtype) 	return true;
		}
		
		return false;
	}
	
	public static bool FilterByPrefectureRegion(UnitFilter uf, UnitController uc)
	{
		// 地方制限がなければ、全ての地方が対象
		if (uf == null || uf.hittableRegions == null || uf.hittableRegions.Length == 0) return true;
		
		foreach (var type in uf.hittableRegions) {
			if (type == uc.unit.character.prefectureRegion) return true;
		}
		
		return false;
	}
	
	public static bool FilterByPrefecture(UnitFilter uf, UnitController uc)
	{
		// 県制限がなければ、全ての県が対象
		if (uf == null || uf.hittablePrefectures == null || uf.hittablePrefectures.Length == 0) return true;
		
		foreach (var type in uf.hittablePrefectures) {
			if(type == uc.unit.character.prefecture) return true;
		}
		
		return false;
	}

	public static bool FilterByGimmickType(GimmickFilter gf, GimmickController gc)
	{
		// ギミック種別制限がなければ、全てのギミックが対象
		if (gf == null || gf.hittableGimmickTypes == null || gf.hittableGimmickTypes.Length == 0) return true;
		
		foreach (var type in gf.hittableGimmickTypes) {
			// An All entry matches every gimmick, whatever the gimmick's own type.
			if (type == gc.gimmick.gimmickType || type == Gimmick.GimmickType.All) return true;
		}
		
		return false;
	}

	/// <summary>
	/// The checks run in order and stop at the first false: flag, side, then the four UnitFilter
	/// lists; a null unitFilter passes all four.
	/// </summary>
	public static bool CanHitUnit(UnitController target, SkillHitFilter filter, Battle.Side ownSide)
	{
		if (!filter.canHitUnit) return false;
		if (!FilterBySide(target.side, filter, ownSide)) return false;
		if (!FilterByCharacterType(filter.unitFilter, target)) return false;
		if (!FilterByCharacterSubType(filter.unitFilter, target)) return false;
		if (!FilterByPrefectureRegion(filter.unitFilter, target)) return false;
		if (!FilterByPrefecture(filter.unitFilter, target)) return false;
		return true;
	}
	
	/// <summary>
	/// A null castle is rejected before the filter is read, and castles have no list filter.
	/// </summary>
	public static bool CanHitCastle(CastleController target, SkillHitFilter filter, Battle.Side ownSide)
	{
		if (target == null) return false;
		if (!filter.canHitCastle) return false;
		if (!FilterBySide(target.side, filter, ownSide)) return false;
		return true;
	}

	/// <summary>
	/// Adds the GimmickFilter type list to the flag and side checks; the side comes from the
	/// gimmick data.
	/// </summary>
	public static bool CanHitGimmick(GimmickController target, SkillHitFilter filter, Battle.Side ownSide) 
	{
		if (target == null) return false;
		if (!filter.canHitGimmick) return false;
		if (!FilterBySide(target.gimmick.side, filter, ownSide)) return false;
		if (!FilterByGimmickType(filter.gimmickFilter, target)) return false;
		return true;
	}


	/// <summary>
	/// Keeps the input order, and an empty array yields an empty array.
	/// </summary>
	public static UnitController[] GetHittableUnits(UnitController[] targetUnits, SkillHitFilter filter, Battle.Side ownSide)
	{
		var hittable = new List<UnitController>();
		foreach (var target in targetUnits) {
			if (CanHitUnit(target, filter, ownSide)) {
				hittable.Add(target);
			}
		}
		return hittable.ToArray();
	}
}

/// <summary>
/// 攻撃対象選出制限
/// </summary>
[Serializable]
public class UnitFilter {
	public CharacterType[] hittableCharacterTypes;		// 攻撃できるキャラクター属性（物理、魔法、毒）が1つでも一致したら攻撃可能

	public CharacterSubtype[] hittableCharacterSubtypes;// キャラクター属性（飛行、敵対地方、自地方）のいずれかと一致したら攻撃可能

	public PrefectureRegion[] hittableRegions;			// 攻撃できる地方

	public Prefecture[] hittablePrefectures;			// 攻撃できる県（県権能や県サポートで利用）
}

/// <summary>
/// 攻撃対象選出制限
/// </summary>
[Serializable]
public class GimmickFilter {
	/// <summary>
	/// Read by FilterByGimmickType; a null or empty array sets no limit.
	/// </summary>
	public Gimmick.GimmickType[] hittableGimmickTypes;
}
