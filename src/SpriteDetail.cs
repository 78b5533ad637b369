/*
 * Snapshot of a sprite's properties, editable in the inspector, from which a sprite can be
 * rebuilt. When built from a renderer it also derives pixels-per-unit; when built from a bare
 * sprite, pixelToUnit stays 0. CreateSpritePartial copies the sprite's pixels into a texture of
 * their own and rebuilds the sprite there.
 */
using UnityEngine;

[System.Serializable]
public class SpriteDetail {
	private SpriteRenderer renderer;
	private Sprite sprite;

	public Vector4 border;
	public Bounds bounds;
	public string name;
	public Rect rect;
	public Texture2D texture;
	public Rect textureRect;
	public Vector2 textureRectOffset;
	public float pixelToUnit;
	public Vector2 pivot;

	public SpriteDetail( SpriteRenderer renderer ){
		this.renderer = renderer;
		sprite = renderer.sprite;
		Initialize();
	}

	public SpriteDetail( Sprite sprite ){
		this.sprite = sprite;
		Initialize();
	}

	void Initialize(){
		border = sprite.border;
		bounds = sprite.bounds;
		name = sprite.name;
		rect = sprite.rect;
		texture = sprite.texture;
		textureRect = sprite.textureRect;
		textureRectOffset = sprite.textureRectOffset;

		// Only the renderer constructor sets renderer, so this branch tells the two constructors
		// apart.
		if( renderer != null ) pixelToUnit = SpriteUtility.CalcPixelToUnit( renderer );
		else pixelToUnit = 0f;

		pivot = SpriteUtility.CalcPivot( sprite );
	}

	public Sprite CreateSprite(){
		return Sprite.Create( texture, rect, pivot, pixelToUnit, 0, SpriteMeshType.FullRect, border );
	}

	public Sprite CreateSpritePartial(){
		Texture2D partTexture = SpriteUtility.ConverToTexture2D( sprite );
		texture = partTexture;

		// The copied texture holds only the sprite, so its rect starts at the origin. Texture,
		// rect and textureRect are overwritten here, so a later CreateSprite also uses the copy.
		Rect partRect = new Rect( 0f, 0f, sprite.rect.width, sprite.rect.height );
		rect = partRect;
		textureRect = partRect;

		return Sprite.Create( texture, rect, pivot, pixelToUnit, 0, SpriteMeshType.FullRect, border );
	}
}
