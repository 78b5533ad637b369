/*
 * Holds the table of PrefabLink entries (path, GUID and the prefab once loaded) and answers
 * lookups by GUID or by path. RegistEffects replaces the whole table. The loaded prefabs are
 * filled in by the code that loads them, so GetLoadedPrefab returns null for a link that exists
 * but has not been loaded yet.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SharedAssetBundle : MonoBehaviour {
	
	[SerializeField]	PrefabLink[] prefabLinks;

	public void RegistEffects( PrefabLink[] links ) {
		prefabLinks = links;
	}

	/// <summary>
	/// Concatenates one entry per link with no separator; with an empty table the result stays
	/// null.
	/// </summary>
	public override string ToString() {
		string result = null;
		foreach( var i in prefabLinks ) {
			result += string.Format( "prefabLinks : {0} : {1}", i.path, i.guid );
		}
		return result;
	}

	public PrefabLink[] GetPrefabLinksAll() {
		return prefabLinks;
	}

	public PrefabLink[] GetPrefabLinks_AllEffects() {
		var a = new List<PrefabLink>();

		foreach( var i in prefabLinks ) {
			if ( i.path.Contains( "SharedPrefabs/Effects/" ) ) {
				a.Add( i );
			}
		}

		return a.ToArray();
	}
	
	/// <summary>
	/// Returns links in the order of the requested GUIDs, repeating a link for each duplicate GUID,
	/// and throws UnityException on the first GUID not in the table.
	/// </summary>
	public PrefabLink[] GetPrefabLinks( string[] guids ) {
		List<PrefabLink> a = new List<PrefabLink>();

		foreach( var i in guids ) {
			string guid = i;
			
			PrefabLink link = System.Array.Find( prefabLinks, ( PrefabLink p ) => {
				return string.Compare( p.guid, guid ) == 0;
			});

			if ( null == link ) {
				throw new UnityException( "GUID --" + guid + " is not exist in PrefabLinks" );
			}
			a.Add( link );
		}
		return a.ToArray();
	}

	public GameObject GetLoadedPrefab( string guid ) {
		PrefabLink pair = FindPrefabLinkFromGUID( guid, prefabLinks );
        if ( null == pair )
        {
            Debug.LogError("SharedAssetBundle : guid not found in GetLoadedPrefab()" + guid );
            return null;
        }
		return pair.loadedPrefab;
	}


	//名前からGUIDを見つける
	public static string FindGuidFromName( string name, PrefabLink[] links ) {
		// The name is compared with each link's full path and must be present, since the found
		// link's guid is read directly.
		PrefabLink pair = FindPrefabLinkFromName( name, links );
		return pair.guid;
	}

	//GUIDからパスを見つける
	public static string FindPathFromGUID( string guid, PrefabLink[] links ) {
		PrefabLink pair = FindPrefabLinkFromGUID( guid, links );
		return pair.path;
	}

	public static PrefabLink FindPrefabLinkFromName( string name, PrefabLink[] links ) {
		return System.Array.Find( links, ( PrefabLink p ) => { return p.path == name; } );
	}

	public static PrefabLink FindPrefabLinkFromGUID( string guid, PrefabLink[] links ) {
		return System.Array.Find( links, ( PrefabLink p ) => { return p.guid == guid; } );
	}
}
