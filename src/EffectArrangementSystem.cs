/*
 * Lays out and plays a group of effect prefabs at local positions, each with its own delay. In the
 * editor, inspector toggles handled by OnValidate do one of two things: they spawn a preview
 * layout (a grid or the saved entries, plus an optional center effect), or they read child
 * EffectDelaySetting components back into the saved entry list. At run time, an optional
 * Initialize call keeps only the entries inside a skill area. Start then sets the clock to the
 * earliest delay, and a coroutine spawns each entry once its delay has passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(DestroyAtTime))]
public class EffectArrangementSystem : MonoBehaviour {
	[SerializeField]
	private Prefab[] effectPrefabs;
	
	[SerializeField]
	private Prefab centerEffectPrefab;
	
	[SerializeField]
	private Vector2 displaySpace = new Vector2(10.0f,10.0f);
	
	[SerializeField]
	private Vector2 effectSpace = new Vector2(1.0f,1.0f);
	
	/// <summary>
	/// Entries still waiting to be spawned; ActiveEffects removes each one as it is instantiated.
	/// </summary>
	private List<EffectData> targetList = new List<EffectData>();
	
	/// <summary>
	/// Playback clock in seconds; Start sets it to the smallest pending delay so the earliest entry
	/// spawns on the first frame.
	/// </summary>
	private float elapsedTime = 0f;
	
	//--------------Testing----------------
	[SerializeField]
	private bool resetPrefab = false;
	
	/// <summary>
	/// These toggles act as one-shot actions: OnValidate reads each one and resets it.
	/// </summary>
	[SerializeField]
	private bool setEffectData = false;
	
	[SerializeField]
	private bool applyEffectData = false;
	
	/// <summary>
	/// Position and delay of the center effect; its delay is not counted when Start picks the
	/// starting time.
	/// </summary>
	[SerializeField]
	private EffectData centerEffectData;
	
	[SerializeField]
	private List<EffectData> effectDataList;
	//-------------------------------------
	
	[ReadOnlyField]
	public SkillArea area;
	/// <summary>
	/// Set by Initialize; without it Start plays every saved entry.
	/// </summary>
	bool isInit;
	
	
	
	[Serializable]
	public class EffectData 
	{
		public int prefabIndex;
		public float delayTime;
		public Vector2 effectPosision;
		public bool rotation;
	}
	
	void OnValidate()
	{
		// setEffectData wins when both it and resetPrefab are ticked, and applyEffectData only
		// takes effect together with resetPrefab.
		if (setEffectData)
		{
			setEffectData = false;
			SettingEffectData();
		}
		else if(resetPrefab)
		{
			resetPrefab = false;
			// Zero spacing would divide by zero in the grid layout, so nothing is spawned, not
			// even the center effect.
			if(effectPrefabs == null ||effectPrefabs.Length == 0|| effectSpace.x == 0 || effectSpace.y == 0 )
				return;
			ApplyCenterEffect();
			if (applyEffectData)
			{
				applyEffectData = false;
				ApplyDataInstantiate();
			}
			else
			{
				ResetInstantiate();
			}
		}
	}
	
	void ResetInstantiate()
	{
		// row counts cells along x and col along y. Example: a 10x10 display with 3x3 spacing
		// gives 3 by 3 cells. The leftover 1 unit per axis becomes an offset of 0.5, so xMin is
		// -5+1.5+0.5 = -3 and y starts at 3, placing cells at -3, 0 and 3 on both axes.
		int row = Mathf.FloorToInt( displaySpace.x / effectSpace.x);
		int col = Mathf.FloorToInt( displaySpace.y / effectSpace.y);
		
		float offsetX = (displaySpace.x % effectSpace.x) /2;
		float offsetY = (displaySpace.y % effectSpace.y) /2;
		
		float xMin = -(displaySpace.x / 2) + effectSpace.x / 2 + offsetX;
		
		float x = xMin;
		float y = (displaySpace.y / 2) - effectSpace.y / 2 - offsetY;
		int xcount = 0;
		
		
		// Fills left to right, then steps down one line after row cells; every cell uses the first
		// prefab and gets a default EffectDelaySetting for later editing.
		for (int i = 0; i < row * col; i ++)
		{
			
			GameObject effect = Util.InstantiateTo(transform, effectPrefabs[0]);
			effect.AddComponent<EffectDelaySetting>();
			
			Transform eff_transform = effect.transform;
			
			eff_transform.localPosition = new Vector3(x,y,0);
			
			xcount ++ ;
			if( xcount >= row )
			{
				xcount = 0 ;
				x = xMin;
				y -= effectSpace.y;
			}
			else
			{
				x += effectSpace.x;
			}
		}
	}
	
	
	void ApplyDataInstantiate()
	{
		foreach (var item in effectDataList)
		{
			
			int prefabIndex = item.prefabIndex;
			// An out-of-range index spawns the first prefab, but the original index is stored in
			// the setting, so capturing the data again preserves it.
			if(prefabIndex >= effectPrefabs.Length || prefabIndex < 0)
			{
				prefabIndex = 0;
			}
			GameObject effect = Util.InstantiateTo(transform, effectPrefabs[prefabIndex]);
			var setting = effect.AddComponent<EffectDelaySetting>();
			
			setting.prefabIndex = item.prefabIndex;
			setting.delayTime = item.delayTime;
			setting.rotation = item.rotation;
			Transform eff_transform = effect.transform;
			
			eff_transform.localPosition = item.effectPosision;
		}
	}
	
	void ApplyCenterEffect()
	{
		if(centerEffectPrefab == null || centerEffectPrefab.gameObject == null)
			return ;
		
		GameObject effect = Util.InstantiateTo(transform, centerEffectPrefab);
		effect.transform.localPosition = centerEffectData.effectPosision;
		var setting = effect.AddComponent<EffectDelaySetting>();
		// Marked so SettingEffectData skips it when capturing entries.
		setting.centerObject = true;
		
	}
	
	void SettingEffectData()
	{
		effectDataList.Clear();
		
		// Passing true includes inactive children, and the list is rebuilt from scratch each time.
		EffectDelaySetting[] effects = GetComponentsInChildren<EffectDelaySetting>(true);
		
		foreach (var effect in effects)
		{
			if(effect.centerObject)
				continue;
			var data = new EffectData();
			data.delayTime = effect.delayTime;
			data.effectPosision = effect.transform.localPosition;
			data.prefabIndex = effect.prefabIndex;
			data.rotation = effect.rotation;
			
			effectDataList.Add(data);
		}
	}
	
	void OnDrawGizmos()
	{
		// Drawn in local space, so the red rectangle follows the object's position, rotation and
		// scale.
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(Vector3.zero, displaySpace);
	}
	
	//This system call to Skill area system
	public void Initialize(SkillArea area, Vector3 angle)
	{
		// The rotation is applied before filtering because the Sector test converts positions to
		// world space. This call must happen before Start so that Start sees isInit.
		isInit = true;
		this.area = area;
		transform.eulerAngles = angle;
		
		targetList.Clear();

		foreach (var effectData in effectDataList)
		{
			if(IsContain(effectData))
			{
				targetList.Add(effectData);
			}
		}
	}
	
	/// <summary>
	/// Circle and Box compare the local position directly. For example, (3,4) has magnitude 5 and
	/// lies inside radius 5, and a 4 by 2 box accepts x from -2 up to, but not including, 2. Sector
	/// needs the area's polygon collider and tests the world position; any other primitive rejects
	/// the entry.
	/// </summary>
	bool IsContain(EffectData data)
	{
		if(area.primitive == SkillArea.ColliderPrimitive.Circle)
		{
			if(data.effectPosision.magnitude <= area.radius)
			{
				return true;
			}
		}
		else if(area.primitive == SkillArea.ColliderPrimitive.Box)
		{
			Rect rect = new Rect(-area.sizeX / 2,-area.sizeY / 2, area.sizeX, area.sizeY);
			if(rect.Contains(data.effectPosision))
			{
				return true;
			}
			
		}
		else if(area.primitive == SkillArea.ColliderPrimitive.Sector)
		{
			if(area.polygonCollider != null)
			{
				if(area.polygonCollider.OverlapPoint(transform.TransformPoint(data.effectPosision)))
				{
					return true;
				}
			}
		}
		return false;
	}
	
	void Start()
	{
		if(!isInit)
		{
			// Copies the list so that removing spawned entries leaves the saved data intact.
			targetList = new List<EffectData>(effectDataList);
		}
		
		if (targetList.Count > 0 )
		{
			// Example: delays of 0.5, 0.2 and 0.8 start the clock at 0.2, so the 0.2 entry spawns
			// at once and the others 0.3 and 0.6 seconds later. With no entries the clock starts
			// at 0.
			elapsedTime = targetList[0].delayTime;
		}
		
		for(int i = 1; i <targetList.Count; i ++ )
		{
			var data = targetList[i];
			if(elapsedTime > data.delayTime)
			{
				elapsedTime = data.delayTime;
			}
		}
		
		StartCoroutine( ActiveRotine() );
	}
	
	System.Collections.IEnumerator ActiveRotine()
	{
		while( ActiveEffects() ) 
		{
			// Runs until ActiveEffects reports nothing left to spawn; time advances after each
			// check.
			elapsedTime = elapsedTime + Time.deltaTime;
			yield return null;
		}
	}
	
	bool ActiveEffects()
	{
		bool isAlive = false;
		
		// Iterates over a copy because spawned entries are removed from targetList inside the
		// loop.
		var tempList = new List<EffectData>(targetList);
		foreach (var data in tempList)
		{
			if( data.delayTime <= elapsedTime )
			{
				int prefabIndex = data.prefabIndex;
				if(prefabIndex >= effectPrefabs.Length || prefabIndex < 0)
				{
					prefabIndex = 0;
				}
				var obj = Util.InstantiateTo(transform, effectPrefabs[prefabIndex]);
				obj.transform.localPosition = data.effectPosision;
				if (!data.rotation)
				{
					// With rotation off, the system's own local rotation is subtracted so the
					// effect does not turn with it.
					obj.transform.localEulerAngles -= transform.localEulerAngles;
				}
				
				targetList.Remove(data);
			} 
			else if (!isAlive)
			{
				isAlive = true;
			}
		}
		
		if(centerEffectPrefab != null && centerEffectPrefab.gameObject != null)
		{
			if(centerEffectData.delayTime <= elapsedTime)
			{
				var obj = Util.InstantiateTo(transform, centerEffectPrefab);
				obj.transform.localPosition = centerEffectData.effectPosision;
				if (!centerEffectData.rotation)
				{
					obj.transform.localEulerAngles -= transform.localEulerAngles;
				}
				// Cleared so the center effect spawns only once, which also removes it from the
				// alive check.
				centerEffectPrefab = null;
			}
			else if (!isAlive)
			{
				isAlive = true;
			}
		}
		// True while any entry or the center effect is still waiting.
		return isAlive;
	}
}
