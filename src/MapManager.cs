/*
 * Map helpers: one finds gimmick controllers under a map that the caller does not yet track, the
 * others instantiate a prefab, given directly or through a GUID link, and parent it under the map
 * when one is given.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapManager {
	/// <summary>
	/// 差分から検索して取得
	/// </summary>
	public static GimmickController[] FindNewFieldObjects(MapInfo mapInfo, GimmickController[] managedFieldObjects) {
		if (mapInfo == null) {
			return null;
		}
		
		// Works on a copy so the caller's array is untouched; adding each found controller also
		// skips any duplicates within allList.
		var managedList = new List<GimmickController>(managedFieldObjects);
		
		var allList = mapInfo.gameObject.GetComponentsInChildren<GimmickController>();
		var newList = new List<GimmickController>();
		foreach(var fieldObj in allList) {
			if (managedList.Contains(fieldObj)) {
				continue;
			}
			managedList.Add(fieldObj);
			newList.Add(fieldObj);
		}
		
		return newList.ToArray();
	}
	
	public static GameObject InstantiateToMap (MapInfo mapInfo, GameObject prefab, Vector3 tPosition, Quaternion tRotation) {
		var go = Object.Instantiate(prefab, tPosition, tRotation) as GameObject;
		// With no map, the new object stays at the scene root.
		if (mapInfo != null) {
			go.transform.parent = mapInfo.transform;
		}
        return go;
	}

    public static GameObject InstantiateToMap(MapInfo mapInfo, PrefabLink prefabLink, Vector3 position, Quaternion rotation)
    {
        // The prefab must already be loaded in the shared battle prefab store; otherwise the link
        // is logged and null is returned.
        var prefab = SingletonMonoBehaviour<SharedPrefabBattle>.Instance.GetLoadedPrefabFromGUID(prefabLink.guid);
        if (prefab == null)
        {
            Debug.LogError("instance Error!:" + prefabLink.path + " : " + prefabLink.guid);
            return null;
        }
        var go = Object.Instantiate(prefab, position, Quaternion.identity) as GameObject;
        if (mapInfo != null)
        {
            go.transform.parent = mapInfo.transform;
        }

        return go;
    }
}
