/*
 * Records the shape of the first 2D collider found under a target, checking box, then circle, then
 * polygon, and tests points against it. Box and circle are stored as sizes and tested around the
 * origin, so the position must be relative to the shape's centre. A polygon keeps the collider
 * itself and passes the point unchanged to OverlapPoint.
 */
using System;
using UnityEngine;

[Serializable]
public class GimmickArea
{
	private GimmickArea.ColliderPrimitive primitive;

	private float radius;

	private Rect boxRect = new Rect(0f, 0f, 0f, 0f);

	private PolygonCollider2D polygonCollider;

	public GimmickArea()
	{
	}

	public void SetColliderSize(GameObject target)
	{
		BoxCollider2D box = target.GetComponentInChildren<BoxCollider2D>();
		if (box != null)
		{
			// The rect is centred on the origin; size 2 by 4 covers x from -1 to 1 and y from -2
			// to 2. The collider's offset is not used.
			this.boxRect = new Rect(-box.size.x / 2f, -box.size.y / 2f, box.size.x, box.size.y);
			this.primitive = GimmickArea.ColliderPrimitive.Box;
			return;
		}
		CircleCollider2D circle = target.GetComponentInChildren<CircleCollider2D>();
		if (circle != null)
		{
			this.radius = circle.radius;
			this.primitive = GimmickArea.ColliderPrimitive.Circle;
			return;
		}
		PolygonCollider2D polygon = target.GetComponentInChildren<PolygonCollider2D>();
		if (polygon != null)
		{
			this.polygonCollider = polygon;
			this.primitive = GimmickArea.ColliderPrimitive.Polygon;
		}
	}

	public bool IsContains(Vector2 position)
	{
		// If no collider was found, primitive stays None and every point tests false.
		switch (this.primitive)
		{
		case GimmickArea.ColliderPrimitive.Box:
			return this.boxRect.Contains(position);
		case GimmickArea.ColliderPrimitive.Circle:
			return position.magnitude <= this.radius;
		case GimmickArea.ColliderPrimitive.Polygon:
			return this.polygonCollider.OverlapPoint(position);
		default:
			return false;
		}
	}

	public enum ColliderPrimitive
	{
		None,
		Box,
		Circle,
		Polygon
	}
}
