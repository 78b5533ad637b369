/*
 * Holds a texture and a thumbnail rect. The rect takes the static thumbnail size when each
 * instance is created, so later changes to the statics do not alter it.
 */
using UnityEngine;

public class ImageRectData : MonoBehaviour
{
	public static string unitThumbnailPath = "Assets/Resources/UnitImages/UnitThumbnail";
	public static int unitThumbnailWidth = 120;
	public static int unitThumbnailHeight = 120;
	
	public static int iconWidth = 96;
	public static int iconHeight = 96;
	
	public Texture2D texture;
	public Rect unitThumbnail = new Rect(0,0, unitThumbnailWidth, unitThumbnailHeight);
}
