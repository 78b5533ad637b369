/*
 * Generic base that gives a MonoBehaviour type one shared instance, found lazily in the scene and
 * cached. Awake destroys the GameObject of any other instance of that type.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour
						where T : MonoBehaviour {
	private static T instance;

	[SerializeField]	bool	dontDestroyOnLoad;

	public static T Instance {
		get {
			if ( null == SingletonMonoBehaviour<T>.instance ) {
				SingletonMonoBehaviour<T>.instance = (T)FindObjectOfType( typeof( T ) );
				
				if ( null == SingletonMonoBehaviour<T>.instance ) {
					Debug.Log( typeof(T) + "is nothing" );
				}
			}
			
			return SingletonMonoBehaviour<T>.instance;
		}
	}

	protected virtual void Awake() {
		CheckInstance();
	}

	protected bool CheckInstance() {
		// The first call to Instance caches whichever object FindObjectOfType returns. Only that
		// one survives, and it persists across scene loads when dontDestroyOnLoad is set.
		if( this == SingletonMonoBehaviour<T>.Instance ) {
			if ( dontDestroyOnLoad ) {
				DontDestroyOnLoad( this.gameObject );
			}
			return true;
		}
		Destroy( this.gameObject );
		return false;
	}
}
