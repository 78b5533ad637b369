/*
 * Finds, by geometry rather than physics, the units inside the owner's special skill area.
 * GetUnitsOnSkillArea reads the range, branch count, branch interval, base angle, area and trigger
 * type from the owner's special skill. For each branch it then collects units with the laser,
 * circle or box test. The laser test builds a box and reuses the box test, which calls the
 * boundary test.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillUtility
{
	// 指定した範囲に含まれるユニットを返す(射程距離を考える、角度を考える、光線を考える、四角形の内外どちらかを考える)
	public static UnitController[] GetUnitsOnSkillArea(UnitController owner, Vector2 emitPosition, Vector2 direction, UnitController[] units)
	{
		var skillSetting = owner.specialSkill;
		var length = skillSetting.GetSKillRange();
		direction.Normalize();
		// Scaling to the range puts each branch's check centre that many units away from
		// emitPosition.
		direction *= length;
		
		var treeNum = skillSetting.GetSkillTreeNum();
		var amount = skillSetting.GetSkillDegreeInterval();
		var angle = skillSetting.GetSkillAngleDegree();
		if (treeNum > 1) {
			// Moves the first direction back so the fan is centred on the base angle. For example,
			// treeNum 3, interval 10 and angle 0 give -10, then 0, then 10.
			angle -= (amount * (treeNum - 1) / 2f);
		}
		var rot = Quaternion.Euler(0, 0, angle);
		direction = rot * direction;
		
		var onUnits = new List<UnitController>();
		
		var area = skillSetting.GetSpecialSkillArea();
		
		// 幅を考慮する
		var treeQuaternion = Quaternion.Euler(0, 0, amount);
		// Each pass rotates direction by the interval, so the branches fan out from the first
		// angle.
		var treeMatrix = Matrix4x4.TRS(Vector3.zero, treeQuaternion, Vector3.one);
		// All branches share one result list, so a unit inside two branches is listed twice.
		for(int i = 0; i < treeNum; i++) {
			Vector3 checkCenter = emitPosition + direction;
			
			// 円形とボックス形のあたり判定をからめて判定する
			if(skillSetting.triggerType == SkillBehaviour.TriggerType.Laser) {
				// The laser starts at the owner's position rather than emitPosition, and
				// GetUnitsOnLaser gives it a fixed length of 10.
				GetUnitsOnLaser(ref onUnits, units, owner.transform.position, direction, area.sizeX);
			} else if(area.primitive == SkillArea.ColliderPrimitive.Circle) {
				float radius = area.sizeX / 2f;
				GetUnitsOnCircle(ref onUnits, units, checkCenter, radius);
			} else if(area.primitive == SkillArea.ColliderPrimitive.Box) {
				GetUnitsOnBox(ref onUnits, units, checkCenter, direction, area);
			}
			
			direction = treeMatrix * direction;
		}
		
		return onUnits.ToArray();
	}
	
	// レーザーに含まれるか
	static void GetUnitsOnLaser(ref List<UnitController> onUnits, UnitController[] units, Vector2 start, Vector2 direction, float width) {
		var area = new SkillArea();
		area.sizeX = width;
		area.sizeY = 10f;
		area.primitive = SkillArea.ColliderPrimitive.Box;
		Vector2 center = direction.normalized * area.sizeY / 2f;
		center += start;
		
		
		GetUnitsOnBox(ref onUnits, units, center, direction, area);
	}
	
	// 円に含まれるか
	static void GetUnitsOnCircle(ref List<UnitController> onUnits, UnitController[] units, Vector2 center, float radius) {
		foreach(var unit in units) {
			if(unit != null) {
				Vector2 direction = unit.transform.position;
				direction -= center;
				float dist = direction.magnitude;
				// Adding the unit's collider radius means the whole unit circle must fit. With
				// radius 3 and collider 0.5, a centre 2.4 away gives 2.9 and counts, while one 2.6
				// away gives 3.1 and does not.
				dist += ((CircleCollider2D)unit.collider2D).radius;
				if(dist <= radius) {
					onUnits.Add(unit);
				}
			}
		}
	}
	
	// 四角に含まれるか
	// direction，　area情報を用いて，centerを中心とする矩形内に units の当たりが入るか判定し， 入っている場合これを返す
	static void GetUnitsOnBox(ref List<UnitController> onUnits, UnitController[] units, Vector2 center, Vector2 direction, SkillArea area) {		
		direction.Normalize();
		Vector2 normalLeft = new Vector2(direction.y, -direction.x);
		Vector2 p1 = center + area.sizeX/2f * normalLeft + area.sizeY/2f * direction;
		Vector2 p2 = center + -area.sizeX/2f * normalLeft + area.sizeY/2f * direction;
		Vector2 p3 = center + -area.sizeX/2f * normalLeft + -area.sizeY/2f * direction;
		Vector2 p4 = center + area.sizeX/2f * normalLeft + -area.sizeY/2f * direction;
		
		Vector2[] vertex = new Vector2[4];
		vertex[0] = p1;
		vertex[1] = p2;
		vertex[2] = p3;
		vertex[3] = p4;
		
		foreach(var unit in units) {
			if(unit != null) {
				Vector2 target = unit.transform.position;
				float radius = ((CircleCollider2D)unit.collider2D).radius;
				
				bool isHit = true;
				for(int i = 0; i < 4; i++) {
					// The previous edge is perpendicular to edge i to i+1 and points outward from
					// it, so a positive dot puts the centre outside that edge. Only the first such
					// edge decides the result, and a centre inside all four edges is a hit.
					Vector2 normal = vertex[i] - vertex[(i+3) % 4];//normalの方向は時計回りの方向
					Vector2 remain = (target - vertex[i]);	//矩形の頂点から円の中心への線
					float dot = Vector2.Dot(normal.normalized, remain);
					if(dot > 0) {
						isHit = IsHitCircleToBoundary(vertex[i], vertex[(i+1) % 4], normal, unit.transform.position, radius);
						break;
					}
				}
				
				if(isHit) {
					onUnits.Add(unit);
				}
			}
		}
	}
	
	// @param start : 境界の始点 end:終点 normalは外側に向かっている必要あり circleCenter 中心点 radius 半径
	static bool IsHitCircleToBoundary(Vector2 start, Vector2 end, Vector2 normal, Vector2 circleCenter, float radius) {
		
		Vector2 startEdge = circleCenter - start;
		if(startEdge.magnitude <= radius) { // 始点が円の中に入った場合
			return true;
		}
		
		Vector2 endEdge = circleCenter - end;
		if(endEdge.magnitude <= radius) { // 終点が円の中に入った場合
			return true;
		}
		
		Vector2 boundary = end - start;
		float dot = Vector2.Dot(normal.normalized, startEdge);
		float dot2 = Vector2.Dot(boundary.normalized, startEdge);
		// Otherwise the centre must lie within radius of the edge line and project between its
		// ends. Edge (0,0)-(4,0) with centre (2,0.5) and radius 1 gives dot 0.5 and dot2 2, which
		// is a hit.
		if(Mathf.Abs(dot) <= radius && dot2 >= 0 && dot2 <= boundary.magnitude) { // 内積値が円の中にあり、終点より内部にあるのならあたり
			return true;
		}
		return false;
	}
}
