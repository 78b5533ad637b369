/*
 * Extends NGUI's UI2DSprite so that, once a sprite is set, the anchor point comes from the
 * sprite's own bounds instead of the widget pivot. worldCorners and drawingDimensions both compute
 * the offset the same way, so the corners match the drawn quad. drawingDimensions also trims
 * transparent padding, handles flips, and can leave out the border offset. With no sprite, both
 * fall back to the widget pivot.
 */
using UnityEngine;

/// <summary>
/// This runs in the editor as well, so the adjusted layout appears while editing.
/// </summary>
[ExecuteInEditMode]
public class UI2DSpriteForPivot : UI2DSprite
{
    /// <summary>
    /// When true, drawingDimensions ignores the sprite border, so each edge can move across the
    /// whole rectangle.
    /// </summary>
    [SerializeField]
    private bool useFixedAspect = false;

    public Sprite setSprite { get { return this.sprite2D; } }

    public override Vector3[] worldCorners
    {
        // 座標割り出し時にアンカーオフセットを攪乱する
        get
        {
            Vector2 drawPoint = this.pivotOffset;

            if (this.setSprite != null)
            {
                Bounds bounds = this.setSprite.bounds;
                // アンカーポイントを画像の中心にずらす
                float x = -bounds.center.x / bounds.extents.x / 2 + 0.5f;
                float y = -bounds.center.y / bounds.extents.y / 2 + 0.5f;
                drawPoint = new Vector2(x, y);
            }
            // Corners are placed around the offset point. With an offset of 0.5 and a width of
            // 100, x runs from -50 to 50 in local space.
            float fx = -drawPoint.x * mWidth;
            float fy = -drawPoint.y * mHeight;

            float f2 = fx + mWidth;
            float f3 = fy + mHeight;

            Transform wt = this.cachedTransform;
            // The corners are stored in the order bottom-left, top-left, top-right, bottom-right.
            mCorners[0] = wt.TransformPoint(fx, fy, 0.0f);
            mCorners[1] = wt.TransformPoint(fx, f3, 0.0f);
            mCorners[2] = wt.TransformPoint(f2, f3, 0.0f);
            mCorners[3] = wt.TransformPoint(f2, fy, 0.0f);

            return mCorners;
        }
    }

    override public Vector4 drawingDimensions
    {
        // 描画者のdrawingDimensionsは画像描画時に参照される。
        get
        {
            Vector2 pivot = this.pivotOffset;
            float xAnchorOffset = pivot.x;
            float yAnchorOffset = pivot.y;

            if (this.setSprite != null)
            {
                Bounds bounds = this.setSprite.bounds;
                // アンカーポイントを画像の中心にずらす
                xAnchorOffset = -bounds.center.x / bounds.extents.x / 2 + 0.5f;
                yAnchorOffset = -bounds.center.y / bounds.extents.y / 2 + 0.5f;
            }


            float localLeftCornerX = -xAnchorOffset * mWidth;
            float localLeftCornerY = -yAnchorOffset * mHeight;

            float localRightCornerX = localLeftCornerX + mWidth;
            float localRightCornerY = localLeftCornerY + mHeight;

            // Padding is trimmed for every sprite type except Advanced.
            if (this.setSprite != null && mType != UIBasicSprite.Type.Advanced)
            {
                int w = Mathf.RoundToInt(this.setSprite.rect.width);
                int h = Mathf.RoundToInt(this.setSprite.rect.height);

                int x = Mathf.RoundToInt(this.setSprite.textureRectOffset.x);
                int y = Mathf.RoundToInt(this.setSprite.textureRectOffset.y);

                // These hold the padding left on the far sides after the packed texture rect and
                // its offset. For example, a rect width of 100, texture width of 80 and offset of
                // 5 leave 15.
                int rightFrame = Mathf.RoundToInt(this.setSprite.rect.width - this.setSprite.textureRect.width - this.setSprite.textureRectOffset.x);
                int bottomFrame = Mathf.RoundToInt(this.setSprite.rect.height - this.setSprite.textureRect.height - this.setSprite.textureRectOffset.y);

                // Atlasを考慮したサイズ再取得
                float invRatioX = 1f;
                float invRatioY = 1f;

                if (w > 0 && h > 0)
                {
                    // Only Simple and Filled convert padding from pixels to widget units; other
                    // types subtract pixel counts with a ratio of 1.
                    if (mType == UIBasicSprite.Type.Simple || mType == UIBasicSprite.Type.Filled)
                    {
                        // An odd pixel size adds one pixel to the far padding.
                        if ((w & 1) != 0) ++rightFrame;
                        if ((h & 1) != 0) ++bottomFrame;

                        // For example, a 64-pixel sprite drawn 128 wide gives a ratio of 2, so 3
                        // pixels of padding trims 6 units.
                        invRatioX = (1f / w) * mWidth;
                        invRatioY = (1f / h) * mHeight;
                    }
                }

                // When the sprite is flipped, near and far padding swap sides, so the trimmed area
                // follows the mirrored image.
                if (mFlip == UIBasicSprite.Flip.Horizontally ||
                    mFlip == UIBasicSprite.Flip.Both)
                {
                    localLeftCornerX += rightFrame * invRatioX;
                    localRightCornerX -= x * invRatioX;
                }
                else
                {
                    localLeftCornerX += x * invRatioX;
                    localRightCornerX -= rightFrame * invRatioX;
                }

                if (mFlip == UIBasicSprite.Flip.Vertically ||
                    mFlip == UIBasicSprite.Flip.Both)
                {
                    localLeftCornerY += bottomFrame * invRatioY;
                    localRightCornerY -= y * invRatioY;
                }
                else
                {
                    localLeftCornerY += y * invRatioY;
                    localRightCornerY -= bottomFrame * invRatioY;
                }
            }

            Vector4 borderOffset;
            if (this.useFixedAspect)
            {
                borderOffset = Vector4.zero;
            }
            else
            {
                // The border is scaled by pixelSize and summed per axis: x plus z for horizontal,
                // and y plus w for vertical.
                Vector4 b = border * pixelSize;
                borderOffset = new Vector4(b.x + b.z, b.y + b.w);
            }


            // mDrawRegion places each edge within its range, and a region of (0,0,1,1) returns the
            // trimmed rectangle unchanged. The border offset keeps the low edge at least one
            // border below the far side, and the high edge at least one border above the near
            // side.
            float x0 = Mathf.Lerp(localLeftCornerX, localRightCornerX - borderOffset.x, mDrawRegion.x);
            float y0 = Mathf.Lerp(localLeftCornerY, localRightCornerY - borderOffset.y, mDrawRegion.y);
            float x1 = Mathf.Lerp(localLeftCornerX + borderOffset.x, localRightCornerX, mDrawRegion.z);
            float y1 = Mathf.Lerp(localLeftCornerY + borderOffset.y, localRightCornerY, mDrawRegion.w);

            return new Vector4(x0, y0, x1, y1);
        }
    }
}
