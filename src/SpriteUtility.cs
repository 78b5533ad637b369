/*
 * Helpers that read sprite geometry so sprites can be rebuilt elsewhere: pixels-per-unit, a
 * normalized pivot, and a copy of a sprite's pixels in a standalone texture.
 */
using UnityEngine;

public static class SpriteUtility {
	
	public static float CalcPixelToUnit( SpriteRenderer renderer ){
		Bounds baseBounds = renderer.sprite.bounds;
		
		// Texture width in pixels over world width; for example, 128 pixels over 1.28 units gives
		// 100.
		return renderer.sprite.textureRect.width / baseBounds.size.x;
	}
	
	public static Vector2 CalcPivot( Sprite sprite ){
		// Center 0 gives a pivot of 0.5; a center equal to the extents, with the pivot on the left
		// edge, gives 0.
		return new Vector2(){
			x = -sprite.bounds.center.x / sprite.bounds.extents.x / 2f + 0.5f,
			y = -sprite.bounds.center.y / sprite.bounds.extents.y / 2f + 0.5f
		};
	}
	
	public static Texture2D ConverToTexture2D( Sprite sprite ){
		Texture2D result = new Texture2D( (int)sprite.rect.width, (int)sprite.rect.height );
		
		Color[] pixels = sprite.texture.GetPixels(
			(int)sprite.textureRect.x, (int)sprite.textureRect.y,
			(int)sprite.textureRect.width, (int)sprite.textureRect.height );
		
		result.SetPixels( pixels );
		result.Apply();
		
		return result;
	}
}
