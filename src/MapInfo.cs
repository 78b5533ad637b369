/*
 * Sits on a battle map root and creates the spawn-point children in Awake. It grows the gimmick
 * spawn-point array on demand and computes the playfield rectangles from the two castles and the
 * two side walls. Those rectangles need a BoxCollider2D on each castle and wall or on one of their
 * children. MapInstance, in the same file, shows a map by destroying its own children other than
 * nested MapInstances and instantiating a prefab looked up by GUID in the shared battle prefab
 * holder.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapInfo : MonoBehaviour
{
    const float EXPLOSION_EFFECT_ADJUST = 1.5f;
    
	/// <summary>
	/// Assigned in Awake, so reads before Awake give null.
	/// </summary>
	public Transform[] formerSpawnPoint { get; private set; }
	public Transform[] latterSpawnPoint { get; private set; }
	public Transform formerRespawnPoint;
	public Transform latterRespawnPoint;
	public Transform[] gimmickSpawnPoint { get; private set; }

	public CastleController formerCastle;
	public CastleController latterCastle;
	public Transform leftSideWall;
	public Transform rightSideWall;
	public DefenseArea formerDefenseArea;
	public DefenseArea latterDefenseArea;
	
	/// <summary>
	/// Hidden in the Inspector; GetWinCondition hands these out by side.
	/// </summary>
	[HideInInspector]
	public WinCondition formerWinCondition;
	[HideInInspector]
	public WinCondition latterWinCondition;
	
	bool _isOnceCompletelyDestroyed = false;
	/// <summary>
	/// Reading this has a side effect: the first read returns false and sets the flag, and every
	/// later read returns true, so two checks give different answers.
	/// </summary>
	public bool isOnceCompletelyDestroyed
	{
		get
		{
			if (!_isOnceCompletelyDestroyed)
			{
				_isOnceCompletelyDestroyed = true;
				return false;
			}
			return true;
		}
	}
	
	public WinCondition GetWinCondition(Battle.Side side)
	{
		switch(side)
		{
		case Battle.Side.Former: return formerWinCondition;
		case Battle.Side.Latter: return latterWinCondition;
		}
		// Any side other than Former or Latter returns null.
		return null;
	}

	void Awake()
	{
		// Each side gets four empty children, for example PlayerSpawn0 to PlayerSpawn3, created at
		// the world origin.
		formerSpawnPoint = CreateSpawn("Player");
		latterSpawnPoint = CreateSpawn("Enemy");
	}

	Transform[] CreateSpawn(string prefix)
	{
		const int SPAWN_UNITCOUNT_MAX = 4;
		var pointList = new List<Transform>();
		
		for(int i=0; i<SPAWN_UNITCOUNT_MAX; i++)
		{
			var spawnObj = new GameObject();
			spawnObj.name = prefix + "Spawn" + i;
			spawnObj.transform.parent = transform;
			
			pointList.Add(spawnObj.transform);
		}

		return pointList.ToArray();
	}
	
	public void ShowCastleExplosion()
	{
		// The explosion is always shown on the latter castle. It is parented to the castle and
		// lowered in local y by EXPLOSION_EFFECT_ADJUST, so a local y of 0 becomes -1.5.
		var effect = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.EmitEffect("castleExplosion", latterCastle.gameObject.transform);
		effect.transform.parent = latterCastle.gameObject.transform;
        effect.transform.localPosition = new Vector3(effect.transform.localPosition.x,effect.transform.localPosition.y - EXPLOSION_EFFECT_ADJUST,effect.transform.localPosition.z);
	}
	
	/// <summary>
	/// Each call copies the current array into a list, appends one new child named after its index,
	/// and stores a new array. The first call creates GimmickSpawn0, the second GimmickSpawn1, and
	/// so on.
	/// </summary>
	public GameObject AddGimmickPosition()
	{
		List<Transform> list = null;
		if (gimmickSpawnPoint == null)
		{
			list = new List<Transform>();
		}
		else
		{
			list = new List<Transform>(gimmickSpawnPoint);
		}
		
		GameObject addObj = new GameObject();
		addObj.name = "GimmickSpawn" + list.Count;
		addObj.transform.parent = transform;
		list.Add(addObj.transform);
		
		gimmickSpawnPoint = list.ToArray();

		return addObj;
	}

	/// <summary>
	/// Orders the castles by y and the walls by x, so the rect keeps a positive size even if they
	/// are placed swapped. Each edge is then pulled inward by half its collider size: a bottom
	/// castle at y -5 with a collider height of 2 gives yMin -4.
	/// </summary>
	public Rect CalculateInFieldRect()
	{
		Transform top;
		Transform bottom;
		
		if (formerCastle.transform.position.y < latterCastle.transform.position.y)
		{
			top = latterCastle.transform;
			bottom = formerCastle.transform;
		}
		else 
		{	
			top = formerCastle.transform;
			bottom = latterCastle.transform;	
		}
		
		Transform left;
		Transform right;
		
		if (leftSideWall.position.x < rightSideWall.position.x)
		{
			left = leftSideWall;
			right = rightSideWall;
		}
		else 
		{	
			left = rightSideWall;
			right = leftSideWall;
		}
				
	    var rect = new Rect
		{
			yMin = bottom.position.y + bottom.GetComponentInChildren<BoxCollider2D>().size.y / 2,
			yMax = top.position.y - top.GetComponentInChildren<BoxCollider2D>().size.y / 2,
			xMin = left.position.x + left.GetComponentInChildren<BoxCollider2D>().size.x / 2,
			xMax = right.position.x - right.GetComponentInChildren<BoxCollider2D>().size.x / 2
		};
		return rect;
	}
	
	/// <summary>
	/// Unlike the inner rect, this takes the latter castle as top and the left wall as left without
	/// checking their order. Each edge is pushed outward by half the collider size.
	/// </summary>
	public Rect CalculateOutFieldRect()
	{
		Transform top;
		Transform bottom;
		
        top = latterCastle.transform;
        bottom = formerCastle.transform;
		
		Transform left;
		Transform right;
		
        left = leftSideWall;
        right = rightSideWall;
		
	    var rect = new Rect
        {
            yMin = bottom.position.y - bottom.GetComponentInChildren<BoxCollider2D>().size.y / 2,
            yMax = top.position.y + top.GetComponentInChildren<BoxCollider2D>().size.y / 2,
            xMin = left.position.x - left.GetComponentInChildren<BoxCollider2D>().size.x / 2,
            xMax = right.position.x + right.GetComponentInChildren<BoxCollider2D>().size.x / 2
        };
		return rect;
	}

	/// <summary>
	/// GetComponentsInChildren without arguments skips inactive objects, so only active gimmicks
	/// not already in managedFieldObjects are returned. Adding each new one to allGimmicks also
	/// stops duplicates.
	/// </summary>
	public GimmickController[] FindUnmanagedGimmicks(GimmickController[] managedFieldObjects)
	{
		var newGimmicks = new List<GimmickController>();
		var allGimmicks = new List<GimmickController>(managedFieldObjects);
		
		var gimmickControllers = this.gameObject.GetComponentsInChildren<GimmickController>();
		foreach (var gimmick in gimmickControllers)
		{
			if (allGimmicks.Contains(gimmick))
				continue;
			
			newGimmicks.Add(gimmick);
			allGimmicks.Add(gimmick);
		}
		
		return newGimmicks.ToArray();
	}
	
	public GameObject InstantiateToMap(GameObject prefab, Vector3 pos, Quaternion rot)
	{
		// Created at world pos and rot; setting parent afterwards keeps that world placement.
		var go = GameObject.Instantiate(prefab, pos, rot) as GameObject;
		go.transform.parent = transform;
		return go;
	}
}

public class MapInstance : MonoBehaviour
{
	public string prefabGUID;

	public virtual void Show()
	{
		// Clears first, so repeated calls do not stack map copies.
		Hide();
		CreateInstanceFromGUID(transform, prefabGUID);
	}
	
	public void Hide()
	{
		DestroyChildren(transform);
	}

	static GameObject CreateInstanceFromGUID(Transform t, string guid)
	{
		var prefab = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.GetLoadedPrefabFromGUID(guid);

        // A missing prefab only logs an error and returns null; Show ignores the return value.
        if (prefab == null)
        {
            Debug.LogError("Create Map instance Error!:" + t.gameObject.name);
            return null;
        }
        return Util.InstantiateTo(t, prefab);
	}

	static void DestroyChildren(Transform t)
	{
		// Walks backward by index. Children carrying MapInstance are kept, so nested instances
		// survive. Each child is deactivated before Destroy because Destroy only takes effect at
		// the end of the frame.
		for(int i=t.childCount-1; i>=0; i--)
		{
			var child = t.GetChild(i);
			if (child.GetComponent<MapInstance>())
				continue;
				
			child.gameObject.SetActive(false);
			Destroy(child.gameObject);
		}
	}
}
