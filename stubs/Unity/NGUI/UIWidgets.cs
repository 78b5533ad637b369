// Stand-in for NGUI's rects and widgets (UIRect, UIWidget, the sprites, UITexture, UILabel, UIPanel): they keep the state the game sets and draw nothing.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public GameObject cachedGameObject { get { return gameObject; } }
	public Transform cachedTransform { get { return transform; } }

	public abstract float alpha { get; set; }

	// Anchors every edge to the target with the given pixel offsets.
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
		leftAnchor.relative = 0f; leftAnchor.absolute = left;
		bottomAnchor.relative = 0f; bottomAnchor.absolute = bottom;
		rightAnchor.relative = 1f; rightAnchor.absolute = right;
		topAnchor.relative = 1f; topAnchor.absolute = top;
	}

	// There is no layout pass here: anchors are kept as set and move nothing.
	public void ResetAnchors() { }
	public void UpdateAnchors() { }
	public void Update() { }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;
	protected Vector3[] mCorners = new Vector3[4];

	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	public int width
	{
		get { return mWidth; }
		set { SetDimensions(value, keepAspectRatio == AspectRatioSource.BasedOnWidth ? Mathf.RoundToInt(value / aspectRatio) : mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetDimensions(keepAspectRatio == AspectRatioSource.BasedOnHeight ? Mathf.RoundToInt(value * aspectRatio) : mWidth, value); }
	}

	public void SetDimensions(int w, int h)
	{
		mWidth = w;
		mHeight = h;
		if (keepAspectRatio == AspectRatioSource.Free && h != 0) aspectRatio = (float)w / h;
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	// Where the pivot lies in the widget: (0,0) bottom left, (1,1) top right.
	public Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	// Bottom left, top left, top right, bottom right, in world space.
	public virtual Vector3[] worldCorners
	{
		get
		{
			Vector4 d = LocalRect();
			Transform t = cachedTransform;
			mCorners[0] = t.TransformPoint(d.x, d.y, 0f);
			mCorners[1] = t.TransformPoint(d.x, d.w, 0f);
			mCorners[2] = t.TransformPoint(d.z, d.w, 0f);
			mCorners[3] = t.TransformPoint(d.z, d.y, 0f);
			return mCorners;
		}
	}

	// Left, bottom, right, top of the drawn area in local space.
	public virtual Vector4 drawingDimensions { get { return LocalRect(); } }

	Vector4 LocalRect()
	{
		Vector2 p = pivotOffset;
		float x0 = -p.x * mWidth;
		float y0 = -p.y * mHeight;
		return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
	}

	// Nothing is drawn, so there are no pixels to snap to.
	public virtual void MakePixelPerfect() { }
}

public abstract class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected Flip mFlip = Flip.Nothing;
	[SerializeField] protected float mFillAmount = 1f;
	protected Vector4 mDrawRegion = new Vector4(0f, 0f, 1f, 1f);

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UI2DSprite : UIBasicSprite
{
	[SerializeField] Sprite mSprite;
	[SerializeField] Vector4 mBorder = Vector4.zero;
	[SerializeField] float mPixelSize = 1f;

	public Sprite sprite2D { get { return mSprite; } set { mSprite = value; } }
	public Vector4 border { get { return mBorder; } set { mBorder = value; } }
	public float pixelSize { get { return mPixelSize; } }

	// Takes the sprite's own size in pixels.
	public override void MakePixelPerfect()
	{
		if (mSprite == null) return;
		Rect r = mSprite.rect;
		int w = Mathf.RoundToInt(r.width * mPixelSize);
		int h = Mathf.RoundToInt(r.height * mPixelSize);
		if (w > 0 && h > 0) SetDimensions(w, h);
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;

	public string text { get { return mText; } set { mText = value; } }
	public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
}

public class UIPanel : UIRect
{
	static readonly List<UIPanel> list = new List<UIPanel>();

	[SerializeField] int mDepth = 0;
	[SerializeField] float mAlpha = 1f;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public int sortingOrder;

	public int depth { get { return mDepth; } set { mDepth = value; } }
	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	// Centre x, y and size z, w of the clipped area; a zero size means the panel does not clip.
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
	// The content moved by relative: the clip area shifts back so it stays where it is on the screen.
	internal void ShiftClip(Vector3 relative) { clipOffset = new Vector2(clipOffset.x - relative.x, clipOffset.y - relative.y); }

	// One above the deepest panel that is enabled.
	public static int nextUnusedDepth
	{
		get
		{
			int max = int.MinValue;
			foreach (UIPanel p in list) if (p != null && p.mDepth > max) max = p.mDepth;
			return max == int.MinValue ? 0 : max + 1;
		}
	}

	public Vector2 GetViewSize()
	{
		if (mClipRange.z > 0f && mClipRange.w > 0f) return new Vector2(mClipRange.z, mClipRange.w);
		return new Vector2(Screen.width, Screen.height);
	}

	public bool IsVisible(Vector3 worldPos)
	{
		if (mClipRange.z <= 0f || mClipRange.w <= 0f) return true;
		Vector3 p = cachedTransform.InverseTransformPoint(worldPos);
		float cx = mClipRange.x + mClipOffset.x;
		float cy = mClipRange.y + mClipOffset.y;
		return Mathf.Abs(p.x - cx) <= mClipRange.z * 0.5f && Mathf.Abs(p.y - cy) <= mClipRange.w * 0.5f;
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}
