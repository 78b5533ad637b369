/*
 * Keeps common effect and dialog window prefabs assigned in the inspector. Initialize instantiates
 * each one once per run: effects go far off-screen with SePlayer removed and a short
 * DestroyAtTime, and windows are deactivated and destroyed at once. The getters return window
 * prefabs by fixed name.
 */
using System;
using UnityEngine;

public class SharedPrefabCommon : SingletonMonoBehaviour<SharedPrefabCommon> {
	private static bool isEffectCached = false;
						

	[SerializeField]	Effect[] effects;
	[SerializeField]	Window[] windows;

	public void Initialize() {
		if( !isEffectCached ) {
			foreach( var n in effects ) {
				var go = Instantiate( n.prefab.gameObject, Vector3.right * 1000.0f, Quaternion.identity ) as GameObject;
				var se = go.GetComponent<SePlayer>();
				if ( null != se ) {
					Destroy( se );
				}
				go.transform.parent = this.transform;
				var dat = go.AddComponent<DestroyAtTime>();
				dat.destroyTime = 0.1f;
			}
			foreach( var n in windows ) {
				var go = Instantiate( n.prefab.gameObject, Vector3.zero, Quaternion.identity ) as GameObject;
				go.SetActive( false );
				Destroy( go );
			}
			isEffectCached = true;
		}
	}
	/// <summary>
	/// Each getter requires a window with that exact name to exist, since the found entry's prefab
	/// is read directly.
	/// </summary>
	public Prefab GetConfirmDialogPrefab() {
		var conf = Array.Find( windows, w => { return w.name == "ConfirmDialog"; } );
		return conf.prefab;
	}
	public Prefab GetErrorMesageDialogPrefab() {
		var conf = Array.Find( windows, w => { return w.name == "ErrorMessageDialog"; } );
		return conf.prefab;
	}
	public Prefab GetTempInputDialogPrefab() {
		var conf = Array.Find( windows, w => { return w.name == "TempInputDialog"; } );
		return conf.prefab;
	}

	[System.Serializable]
	public class Effect {
		public string name;
		public Prefab prefab;
	}

	[System.Serializable]
	public class Window {
		public string name;
		public Prefab prefab;
	}
}
