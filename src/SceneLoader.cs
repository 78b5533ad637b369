/*
 * Changes scenes either directly or through a scene named Load, which shows progress while the
 * target scene loads asynchronously. Before either change, callbacks registered under a tag run
 * with the target scene name, and one-shot callbacks are then dropped. On the loading path the
 * target travels in the static nextLevel, which Start in the Load scene reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// プロジェクトによって中身のロジックを柔軟に変更すること
public class SceneLoader : MonoBehaviour {
	static string nextLevel;
	AsyncOperation async;

	static Dictionary<string, BeforeChange> beforeChange = new Dictionary<string, BeforeChange>();

	public static void LoadLevel( string level ){
		ExecuteAction( level, beforeChange );

		Application.LoadLevel( level );
	}
	
	public static void LoadLevelWithLoadingScene( string level ){
		// Must be set before Load opens, because the new SceneLoader's coroutine reads it.
		nextLevel = level;

		ExecuteAction( nextLevel, beforeChange );

		Application.LoadLevel( "Load" );
	}

	
	void Start () {
		NowLoadingGUIController.Instance.Reset();
		StartCoroutine( LoadMenuScene() );
	}
	
	IEnumerator LoadMenuScene(){
		// スピンをするために一瞬待たせる
		yield return null;
		
		async = Application.LoadLevelAsync( nextLevel );
		
		yield return async;
	}

	void Update () {
		if( async == null ) return;

		Debug.Log( async.progress*100f + "%");
	}

	struct BeforeChange{
		public System.Action<string>	onBeforeChange;
		public bool						eternal;			// falseなら１回で効果がとれるようになる

		public BeforeChange( System.Action<string> onBeforeChange, bool eternal ){
			this.onBeforeChange = onBeforeChange;
			this.eternal = eternal;
		}
	}

	/// <summary>
	/// Dictionary.Add throws if the tag is already registered, so remove the old entry first to
	/// replace it.
	/// </summary>
	public static void AddBeforeChage( string tag, System.Action<string> onBeforeChange, bool eternal = false ){
		beforeChange.Add( tag, new BeforeChange( onBeforeChange, eternal ) );
	}

	public static void RemoveBeforeChange( string tag ){
		beforeChange.Remove( tag );
	}

	static void ExecuteAction( string nextScene, Dictionary<string, BeforeChange> dict ){
		// Callbacks are collected first and removals deferred, so the dictionary is never changed
		// while it is being enumerated. Entries with a null callback are simply removed.
		List<BeforeChange> excuteList = new List<BeforeChange>();
		List<string> removeList = new List<string>();
		foreach( KeyValuePair<string, BeforeChange> pair in dict ){
			if( pair.Value.onBeforeChange != null ) {
				excuteList.Add( pair.Value );
				if( !pair.Value.eternal ){
					removeList.Add( pair.Key );
				}
			}else{
				removeList.Add( pair.Key );
			}
		}

		foreach( BeforeChange b in excuteList ){
			b.onBeforeChange( nextScene );
		}

		foreach( string key in removeList ){
			dict.Remove( key );
		}
	}
}
