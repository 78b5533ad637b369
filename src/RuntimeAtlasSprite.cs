/*
 * Swaps a SpriteRenderer's sprite for its runtime-atlas copy when RuntimeAtlas announces a pack,
 * and restores the original on release. Awake subscribes to both static events and records the
 * starting sprite. isCached keeps each swap or restore from running twice.
 */
using UnityEngine;

[RequireComponent( typeof( SpriteRenderer ) )]
public class RuntimeAtlasSprite : MonoBehaviour {
	[SerializeField]
	private Sprite _originalSprite;
	public Sprite originalSprite{
		get{
			return _originalSprite;
		}
		set{
			_originalSprite = value;
		}
	}

	private SpriteRenderer spriteRenderer;
	private bool isCached = false;

	[SerializeField]
	bool resetTest;

	void Awake(){
		RuntimeAtlas.onPacked += OnPacked;
		RuntimeAtlas.onReleased += OnReleased;

		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		// Captured once in Awake; Reset puts this sprite back.
		originalSprite = spriteRenderer.sprite;
	}
	
	/// <summary>
	/// Editor hook: ticking resetTest in the inspector restores the original sprite once and then
	/// clears the flag.
	/// </summary>
	void OnValidate(){
		if( resetTest ) {
			Reset();
			resetTest = false;
		}
	}

	void Reset(){
		if( !isCached ) return;
		
		spriteRenderer.sprite = originalSprite;
		
		isCached = false;
	}

	public void OnReleased(){
		Reset();
	}
	
	public void OnPacked(){
		if( isCached ) return;
		
		// The lookup uses the current sprite, which must still be the original so that its texture
		// name and rect match a packed part.
		spriteRenderer.sprite = RuntimeAtlas.GetCachedSprite( spriteRenderer.sprite );
		isCached = true;
	}

    void OnDrawGizmos()
    {
        var renderer = GetComponent<SpriteRenderer>();
        if (renderer == null)
            return;
        var center = renderer.sprite.bounds.center;
        var extent = renderer.sprite.bounds.extents;
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, 0.1f);
        Gizmos.DrawWireSphere(transform.position + center, 0.1f);
        Gizmos.DrawWireSphere(transform.position + extent, 0.1f);
    }
}
