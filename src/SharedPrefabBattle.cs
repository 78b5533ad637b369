/*
 * Serves battle prefabs and effects: inspector-assigned effects, auras, particles, abnormal-state
 * effects and area/smash prefabs, plus prefabs loaded on demand from the shared asset bundle.
 * Loading goes through InitalizeForMap or the LoadEffectRoutine variants, which gather GUIDs and
 * pass them to LoadSharedAssetBundles. That coroutine starts one AssetBundleManager load per
 * unloaded link and waits until every callback has fired. The SharedAssetBundle instance is
 * created by InitalizeForMap, so the GUID-based loaders and getters depend on it having run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SharedPrefabBattle : SingletonMonoBehaviour<SharedPrefabBattle> {
	/// <summary>
	/// Static, so the warm-up in InitializeForUnAssetbundleEffects happens once per run even if
	/// this component is recreated.
	/// </summary>
	private static bool isEffectCached = false;

	/// <summary>
	/// Number of rarity slots in each half of the auras and perticles arrays.
	/// </summary>
	const int RARITY_NUM = 6;

	[SerializeField]	Effect[] effects;
	[SerializeField]	Prefab[] auras;
	[SerializeField]	Prefab[] perticles;
	[SerializeField]	Prefab[] abnormalStates;
	[SerializeField]	Prefab defenseAreaPrefab;
	[SerializeField]	Prefab skillAreaSquarePrefab;
	[SerializeField]	Prefab skillAreaCirclePrefab;
	[SerializeField]	Prefab skillAreaSectorPrefab;
	[SerializeField]	Prefab smashPrefab;
	
	
	private SharedAssetBundle sharedAssetBundle;

	/// <summary>
	/// Instantiates every inspector effect once at x = 1000 and strips SePlayer and any child
	/// EffectSeSystem. It then parents each copy here and gives it a DestroyAtTime with a
	/// destroyTime of 0.1.
	/// </summary>
	public void InitializeForUnAssetbundleEffects() {

		if( !isEffectCached ) {
			foreach( var n in this.effects ) {
				var g = Instantiate( n.prefab.gameObject, Vector3.right * 1000.0f, Quaternion.identity ) as GameObject;
				var se = g.GetComponent<SePlayer>();
				if ( null != se ) {
					Destroy( se );
				}
				var ess = g.GetComponentInChildren<EffectSeSystem>();
				if ( null != ess ) {
					Destroy( ess );
				}
				g.transform.parent = this.transform;
				var dat = g.AddComponent<DestroyAtTime>();
				dat.destroyTime = 0.1f;
			}
			isEffectCached = true;
		}

	}//end of fun InitializeForUnAssetbundleEffects

	public IEnumerator InitalizeForMap( MapInfo mapInfo ) {
		if ( null == this.sharedAssetBundle ) {
			Debug.Log( "try SharedAssetBundleLoad" );

			// The callback throws if the bundle is missing; the loop below polls every frame until
			// the callback has set sharedAssetBundle.
			SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<GameObject>( "SharedAssetBundle", ( GameObject go ) => {
				if ( null == go ) {
					throw new UnityException( "SharedAssetBundle load failed." );
				}
				var i = Util.InstantiateTo( this.transform, go );
				this.sharedAssetBundle = i.GetComponent<SharedAssetBundle>();
			});

			while ( null == this.sharedAssetBundle )yield return 0;
		}

		// Duplicates are removed so each prefab GUID is requested once, even when many MapInstance
		// objects share it.
		var instances = mapInfo.gameObject.GetComponentsInChildren<MapInstance>();

		var prefabGuids = new List<string>();
		foreach( var i in instances ) {
			if ( !prefabGuids.Contains( i.prefabGUID ) ) {
				prefabGuids.Add( i.prefabGUID );
			}
		}

		yield return StartCoroutine( LoadSharedAssetBundles( prefabGuids.ToArray() ) );

		// Show runs only after the load coroutine has finished for all GUIDs.
		foreach( var i in instances ) {
			i.Show();
		}

		InitializeForUnAssetbundleEffects();
	}

	public IEnumerator LoadEffectRoutine( UnitController[] unitControllers ) {
		var effectList = new List<string>();

		foreach( var unitController in unitControllers ) {
			// Duplicate GUIDs are not removed here; already-loaded links are skipped later, and
			// each load that does start counts toward completion separately.
			var skillBehaviours = unitController.GetComponentsInChildren<SkillBehaviour>();
			foreach( var skill in skillBehaviours ) {
				effectList.AddRange( skill.GetEffectGuids() );
			}
		}
		yield return StartCoroutine( LoadSharedAssetBundles( effectList.ToArray() ) );

	}

	public IEnumerator LoadEffectRoutine_Gimmick( GimmickController[] gimmickControllers ) {
		var effectList = new List<string>();

		foreach( var gimmickController in gimmickControllers ) {
			if( gimmickController.GetEffectGuid() != null ) {
				effectList.Add( gimmickController.GetEffectGuid() );
			}
		}
		yield return StartCoroutine( LoadSharedAssetBundles( effectList.ToArray() ) );

	}

	//アセットバンドルにインベントリの全てロード
	IEnumerator LoadSharedAssetBundleAll() {
		var pairs = sharedAssetBundle.GetPrefabLinksAll();
		
		var guids = new List<string>();
		foreach( var p in pairs ) {
			guids.Add( p.guid );
		}
		yield return StartCoroutine( LoadSharedAssetBundles( guids.ToArray() ) );
	}

	/// <summary>
	/// GetPrefabLinks throws for an unknown GUID before any load starts. Links already holding a
	/// prefab are skipped; for the rest, required counts started loads and each callback increments
	/// loaded. Example: 5 links with 2 already loaded give required = 3, and the wait ends after
	/// three callbacks or 60 seconds.
	/// </summary>
	IEnumerator LoadSharedAssetBundles( string[] guids ) {
		PrefabLink[] pairs = sharedAssetBundle.GetPrefabLinks( guids );
		
		int required = 0;
		int loaded = 0;
		foreach( var p in pairs ) {
			if ( null != p.loadedPrefab ) {
				continue;
			}
			required++;
			LoadSharedAssetBundle( p, () => {
				loaded++;
				return;
			} );
		}

		yield return new TimeoutWait( this, ()=> required == loaded, 60.0f ).coroutine;
	}//end of IEnumerator

	/// <summary>
	/// The callback assigns loadedPrefab and calls onLoad even when the asset is missing, after
	/// logging an error. The caller's counter therefore still reaches its target, and the link is
	/// left with a null prefab.
	/// </summary>
	void LoadSharedAssetBundle( PrefabLink pair, System.Action onLoad  ) {
		SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<GameObject>( pair.path, ( GameObject go ) => {
			if ( null == go ) {
				Debug.LogError( "Asset not found guid: " + pair.guid + " path : " + pair.path + "\n[Rebuild Shared Prefab]してください" );
			}
			pair.loadedPrefab = go;
            NowLoadingGUIController.Instance.Progress( pair.path );
			onLoad();
		});
	}

	public GameObject GetLoadedPrefabFromGUID( string guid ) {
		return sharedAssetBundle.GetLoadedPrefab( guid );
	}

	public GameObject InstantiateLoadedPrefabFromGUID( Transform t, string guid ) {
		GameObject prefab = GetLoadedPrefabFromGUID( guid );
		return Util.InstantiateTo( t, prefab );
	}

	// エフェクトの再生
	public GameObject EmitEffect( string effectName, Transform transform ) {
		return EmitEffect( effectName, transform.position, transform.rotation );
	}

	/// <summary>
	/// Takes the first inspector effect whose name matches exactly; an unknown name returns null
	/// without instantiating anything.
	/// </summary>
	public GameObject EmitEffect( string effectName,Vector3 position, Quaternion rotation ) {

		// effect の取得
		var result = Array.Find( this.effects, u => ( u.name == effectName ) );
		if ( result != null ) {
			// effect の発生
			var go = Instantiate( result.prefab.gameObject, position, rotation ) as GameObject;
			return go;
		}

		// 見つからず
		return null;
	}






	public GameObject InstantiateDefenseArea( Transform parent ) {
		return Util.InstantiateTo( parent, defenseAreaPrefab );
	}

	public GameObject InstantiateSkillArea_Square( Transform transform ) {
		GameObject res = null;
		res = Instantiate( skillAreaSquarePrefab.gameObject, transform.position, transform.rotation ) as GameObject;
		return res;
	}

	public GameObject InstantiateSkillArea_Circle( Transform transform ) {
		GameObject res = null;
		res = Instantiate( skillAreaCirclePrefab.gameObject, transform.position, transform.rotation ) as GameObject;
		return res;
	}

	public GameObject InstantiateSkillArea_Sector( Transform parent ) {
		return Util.InstantiateTo( parent, skillAreaSectorPrefab );
	}

	public GameObject InstantiateSmash( Transform parent ) {
		return Util.InstantiateTo( parent, smashPrefab );
	}

	//	キャラクターにオーラを演出するために
	public GameObject InstantiateCharacterAura( Transform parent, int rarity, bool isLatter ) {
		// Rarity is 1-based. The first RARITY_NUM entries serve the normal case and the next
		// RARITY_NUM serve the isLatter case. Example: rarity 3 uses index 2, or 2 + 6 = 8 when
		// isLatter is true; InstantiateCharacterLocus indexes perticles the same way.
		Prefab targeted = null;
		if ( isLatter ) {
			targeted = auras[rarity - 1 + RARITY_NUM];
		} else {
			targeted = auras[rarity - 1];
		}
		return Util.InstantiateTo( parent, targeted );
	}

	//	キャラクターにパーティクルエフェクトを演出するために
	public GameObject InstantiateCharacterLocus( Transform parent, int rarity, bool isLatter ) {
		Prefab targeted = null;
		if ( isLatter ) {
			targeted = perticles[rarity - 1 + RARITY_NUM];
		} else {
			targeted = perticles[rarity - 1];
		}
		return Util.InstantiateTo( parent, targeted );
	}

	// キャラクターに状態異常エフェクトを演出するために
	public GameObject InstantiateCharacterAbnormalStateEffect( Transform parent, string effectName ) {
		if ( abnormalStates == null || abnormalStates.Length <= 0 || string.IsNullOrEmpty( effectName ) ) {
			return null;
		}

		// Matches by substring of the prefab's GameObject name, so the first prefab whose name
		// contains effectName wins. With no match, the first entry is used instead.
		var targeted = System.Array.Find( abnormalStates, ( Prefab prefab ) => {
			return prefab.gameObject.name.Contains( effectName );
		} );

		if ( targeted == null ) {
			targeted = abnormalStates[0];
		}

		return Util.InstantiateTo( parent, targeted );
	}

	[System.Serializable]
	public class Effect {
		public string name;
		public Prefab prefab;
	}
}
