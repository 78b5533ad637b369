/*
 * Packs the sprites of every SpriteRenderer in the scene into one shared atlas texture at runtime,
 * and keeps a Sprite cut from that atlas for each one. FindSpriteRendererInScene creates the
 * atlas. PackSprites then copies each sprite's pixels into its own texture, packs them with
 * Texture2D.PackTextures, checks for overflow and builds the cached sprites. After that, onPacked
 * fires so listeners can swap in their copies through GetCachedSprite. Release fires onReleased
 * and drops the atlas. All state is static, so only one atlas exists at a time, and packing must
 * run before any lookup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RuntimeAtlas : MonoBehaviour {
	/// <summary>
	/// Replaced by each FindSpriteRendererInScene call and set to null by Release.
	/// </summary>
	public static Texture2D atlasTexture;
	private static readonly int atlasSize = 2048;

	/// <summary>
	/// One packed sprite: where it came from (source texture and rect) and what it became in the
	/// atlas (UV rect and new sprite).
	/// </summary>
	private class TexturePart {
		public Texture2D originalTexture;
		public Rect      originalRect;
		
		public Rect      cachedUvRect;			// スケールを考慮しないUV値(Spriteのrect.xwidthは参照できない)
		public Sprite    cachedSprite;
	}

	/// <summary>
	/// Filled by PackSprites in renderer order; null until the first successful pack, and left as
	/// it was when a pack overflows.
	/// </summary>
	private static TexturePart[] parts;
	
	public static Action onReleased = null;
	public static Action onPacked   = null;
	
	public static Sprite[] GetCachedSprites(){
		List<Sprite> retList = new List<Sprite>();
		
		foreach( TexturePart part in parts ){
			retList.Add( part.cachedSprite );
		}
		return retList.ToArray();
	}

	/// <summary>
	/// Matches by source texture name plus rect, so several sprites cut from the same texture are
	/// told apart by their rect; the texture is compared by name, not by reference.
	/// </summary>
	public static Sprite GetCachedSprite( Sprite original ){
		TexturePart part = System.Array.Find( parts, (TexturePart p) =>{
			return string.Compare( original.texture.name, p.originalTexture.name ) == 0 && CompareRect( original.rect, p.originalRect );
		});

		return part.cachedSprite;
	}
	
	/// <summary>
	/// Each component is compared with Mathf.Approximately, so small float rounding in the rects
	/// does not break lookups.
	/// </summary>
	private static bool CompareRect( Rect left, Rect right ){
		if (!Mathf.Approximately(left.x, right.x))
			return false;
		if (!Mathf.Approximately(left.y, right.y))
			return false;
		if (!Mathf.Approximately(left.width, right.width))
			return false;
		if (!Mathf.Approximately(left.height, right.height))
			return false;
		
		return true;
	}

	public static void Release(){
		if( onReleased != null ) onReleased();
		
		atlasTexture = null;
	}

	/// <summary>
	/// onPacked runs after PackSprites returns, whether or not packing succeeded.
	/// </summary>
	public static void FindSpriteRendererInScene(){
		// Starts at the 2048 size; PackTextures resizes it to what the packed textures need, up to
		// atlasSize.
		atlasTexture = new Texture2D(atlasSize,atlasSize);
		SpriteRenderer[] spriteRenderers = FindObjectsOfType(typeof(SpriteRenderer)) as SpriteRenderer[];
		List<SpriteRenderer> spriteList = new List<SpriteRenderer>();
		foreach( SpriteRenderer renderer in spriteRenderers ){
			spriteList.Add( renderer );
		}
		
		PackSprites( spriteList.ToArray() );

		if( onPacked != null ) onPacked();
	}

	/// <summary>
	/// アトラスに収まりきらないテクスチャがないかチェック
	/// </summary>
	private static bool CheckTextureOverflow( Texture atlas, Rect[] packedUvRects, SpriteRenderer[] renderers ){
		string overflowedName = null;
		int uvIndex = 0;
		foreach( var renderer in renderers ){
			var sprite = renderer.sprite;
			var part = new TexturePart(){
				originalRect = new Rect( sprite.rect ), // 元のテクスチャ上での矩形(referenced only)
				originalTexture = sprite.texture        // 元のテクスチャ(referenced only)
			};

			part.cachedUvRect = packedUvRects[uvIndex++];	// PackTexture()で返されたRectをセット

			// UV rect times atlas size gives the pixel rect; for example, a UV x of 0.25 in a
			// 2048-wide atlas is pixel x 512.
			Rect pixelRect = new Rect( ){
				x = part.cachedUvRect.x * atlas.width,
				y = part.cachedUvRect.y * atlas.height,
				width  = part.cachedUvRect.width * atlas.width,
				height = part.cachedUvRect.height * atlas.height
			};

			// Adds the sprite's offset in its source texture and keeps its original size, the same
			// rect PackSprites later passes to Sprite.Create.
			Rect spriteRect = new Rect( ){
				x = pixelRect.x + sprite.rect.x,
				y = pixelRect.y + sprite.rect.y,
				width = part.originalRect.width,
				height = part.originalRect.height
			};
			
			// Stops at the first sprite whose far edge reaches or passes the atlas edge; for
			// example, x 1900 plus width 148 gives an xMax of 2048, which already counts as
			// overflow.
			if( spriteRect.xMax >= atlas.width || spriteRect.yMax >= atlas.height ){
				overflowedName = sprite.texture.name;
				break;
			}
		}
		if (!string.IsNullOrEmpty(overflowedName)){
			Debug.LogError ( "original name:" + overflowedName + "==========================" );
			return false;
		}

		return true;
	}

	/// <summary>
	/// When useAllTextureArea is false, only each sprite's own pixels are packed; when true, its
	/// whole source texture is packed. Both loops index packedUvRects with uvIndex, relying on
	/// PackTextures returning rects in the same order as renderes.
	/// </summary>
	private static void PackSprites( SpriteRenderer[] renderes, bool useAllTextureArea = false ){
		
		List<Texture2D> spriteTextures = new List<Texture2D>();

		foreach( var renderer in renderes ){
			Texture2D spriteTexture = null;
			if( !useAllTextureArea ) spriteTexture = SpriteUtility.ConverToTexture2D( renderer.sprite );
			else spriteTexture = renderer.sprite.texture;

			spriteTextures.Add( spriteTexture );
		}
		
		// アトラス化
		Rect[] packedUvRects = PackTextures( spriteTextures.ToArray() );
		
		float textureSize = atlasTexture.width;
		
		// Checked against the atlas after PackTextures has resized it, so the bounds used are the
		// real final size.
		bool overflowed = !CheckTextureOverflow( atlasTexture, packedUvRects, renderes );
		
		// On overflow no part is built and parts keeps its previous contents.
		if( overflowed ){
			Debug.LogError( "atlasOverflowed" );
			return;
		}
		
		List<TexturePart> partList = new List<TexturePart>();
		
		int uvIndex = 0;
		
		foreach( var renderer in renderes ){
			var sprite = renderer.sprite;
			
			var part = new TexturePart(){
				originalRect = new Rect( sprite.rect ),			// 元のテクスチャ上での矩形(referenced only)
				originalTexture = sprite.texture				// 元のテクスチャ(referenced only)
			};
			
			part.cachedUvRect = packedUvRects[uvIndex++];	// PackTexture()で返されたRectをセット
			
			Debug.Log ( "original name:" + sprite.texture.name + "==========================" );
			Debug.Log ( "original rect:" + sprite.rect );
			Debug.Log ( "original textureRect:" + sprite.textureRect );
			Debug.Log ( "original textureRectOffset:" + sprite.textureRectOffset );
			
			Rect pixelRect = new Rect( ){
				x = part.cachedUvRect.x * textureSize,
				y = part.cachedUvRect.y * atlasTexture.height,
				width  = part.cachedUvRect.width * textureSize,
				height = part.cachedUvRect.height * atlasTexture.height
			};
			
			Debug.Log( "cachedUvRect:" + part.cachedUvRect );
			Debug.Log( "cachedPixelRect:" + pixelRect );
			
			Rect spriteRect = new Rect( ){
				x = pixelRect.x + sprite.rect.x,
				y = pixelRect.y + sprite.rect.y,
				width = part.originalRect.width,
				height = part.originalRect.height
			};
	
			// スプライト生成
			Vector2 pivot = SpriteUtility.CalcPivot( sprite );
			// Cut from the shared atlas with the source pivot and pixels-per-unit, so the copy
			// keeps the original's anchor and on-screen size.
			part.cachedSprite = Sprite.Create( atlasTexture, spriteRect, pivot, SpriteUtility.CalcPixelToUnit( renderer ) );
	
			partList.Add( part );
		}
	
		// Swapped in only after every renderer has its part.
		parts = partList.ToArray();
	}

	public static Rect[] PackTextures( Texture2D[] spriteTextures ){
		
		// Packs with zero padding and a maximum size of atlasSize; returns one rect per input
		// texture, in input order, in 0..1 UV units.
		Rect[] uvRects = atlasTexture.PackTextures( spriteTextures, 0, atlasSize );
		
		Debug.Log( "atlasSize : " + atlasTexture.width + ":" + atlasTexture.height );
		
		return uvRects;
	}

	private static void AdjustAlpha( Texture2D texture ){
		Color[] colors = texture.GetPixels();
		for( int i = 0; i < colors.Length; i++ ){
			if( colors[i].a >= 0.8f ) colors[i].a = 1.0f;
		}
		
		texture.SetPixels( colors );
	}

}
