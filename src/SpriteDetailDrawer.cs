/*
 * Inspector tool that shows a SpriteDetail for the attached sprite. When apply is ticked, it
 * replaces the renderer's sprite with one rebuilt from the edited details. Update rebuilds the
 * detail whenever the renderer's sprite changes, but not while apply is pending.
 */
using UnityEngine;

[RequireComponent( typeof( SpriteRenderer ) )]
public class SpriteDetailDrawer : MonoBehaviour {
	SpriteRenderer spriteRenderer;
	
	[ReadOnlyField]
	[SerializeField]
	Sprite sprite;

	public SpriteDetail detail;

	[ReadOnlyField]
	[SerializeField]
	Vector3 boundsSize;

	[SerializeField]
	bool apply = false;

	void Awake() {
		spriteRenderer = GetComponent<SpriteRenderer>();
		sprite = spriteRenderer.sprite;
		
		detail = new SpriteDetail( spriteRenderer );

		UpdateBounsSize();
	}

	void UpdateBounsSize(){
		boundsSize = detail.bounds.size;
	}

	void OnValidate() {
		if( apply ){
			sprite = detail.CreateSprite();

			// The suffix tells the rebuilt sprite apart from the original in the inspector.
			sprite.name = detail.name + "(Clone)";
			spriteRenderer.sprite = sprite;

			UpdateBounsSize();

			apply = false;
		}
	}

	void Update(){
		if( apply ) return;
		
		if( renderer != null && spriteRenderer.sprite != sprite ){
			sprite = spriteRenderer.sprite;
			
			detail = new SpriteDetail( spriteRenderer );
			UpdateBounsSize();
		}
	}
}
