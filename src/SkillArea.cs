/*
 * Serializable description of a skill's hit area, with static helpers that attach matching 2D
 * trigger colliders. Box and circle areas get a plain collider on the target. Sector areas get a
 * SectorDrawing child, and its polygon collider is stored back on the area.
 */
using UnityEngine;

[System.Serializable]
public class SkillArea
{
	public ColliderPrimitive primitive;
	public float centerDegree; //only for sector
	/// <summary>
	/// Half of sizeX; circles and sectors ignore sizeY.
	/// </summary>
	public float radius	{			get { return sizeX / 2.0f; }		}
	public float sizeX = 1.0f;
	public float sizeY = 1.0f;
	public PolygonCollider2D polygonCollider {get; set;}

	#region static
	public static void SetUpCollider(GameObject target, SkillArea area, bool isSkillAreaSetUp)
	{
		if(area.primitive == ColliderPrimitive.Sector)
		{
			bool turnOver = false;
			// The sector is flipped only during skill-area setup, in a battle not against the CPU,
			// where the battle setting's own side is Latter.
			if(isSkillAreaSetUp && SingletonMonoBehaviour<BattleController>.Instance.IsVsCPU() == false && SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide == Battle.Side.Latter)
			{
				turnOver = true;
			}
			SetUpSectorCollider(target, area, turnOver);
		}
		else
		{
			SetUpCollider(target, area.primitive, area.sizeX, area.sizeY);

		}
	}
	/// <summary>
	/// Box uses width by height. Circle treats width as the diameter, so width 3 gives radius 1.5.
	/// Any other primitive adds no collider.
	/// </summary>
	public static void SetUpCollider(GameObject target, ColliderPrimitive primitive, float width, float height)
	{
		if(primitive == ColliderPrimitive.Box)
		{
			BoxCollider2D box2d = target.AddComponent<BoxCollider2D>();
			box2d.size = new Vector2(width, height);
			box2d.isTrigger = true;
		}
		else if(primitive == ColliderPrimitive.Circle)
		{
			CircleCollider2D circle2d = target.AddComponent<CircleCollider2D>();
			circle2d.radius = width / 2.0f;
			circle2d.isTrigger = true;
		}
	}

	public static void SetUpSectorCollider(GameObject target, SkillArea area, bool turnOver)
	{
		
		GameObject sectorObj = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.InstantiateSkillArea_Sector(target.transform);
		SectorDrawing sector = sectorObj.GetComponent<SectorDrawing>();
		// If the instantiated object has no SectorDrawing, no collider is added and
		// polygonCollider keeps its previous value.
		if(sector != null)
		{
			sector.usingSkill = true;
			sector.turnOver = turnOver;
			// usingSkill and turnOver must be set before Initialize, which draws at once when
			// usingSkill is set and applies the flip during that draw.
			sector.Initialize(area, Color.white);
			area.polygonCollider = sector.polygonCollider;
		}

	}

	#endregion
	public enum ColliderPrimitive
	{
		Box,
		Circle,
		Sector,
	};
}
