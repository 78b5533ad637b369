using UnityEngine;

/// <summary>
/// Angles in the 2D battle plane, in degrees counter-clockwise from the x axis.
/// </summary>
public static class VectorUtil2D
{
	/// <summary>
	/// The rotation about z that turns the object's forward axis (forwardDegree from the x axis;
	/// up by default) along the direction.
	/// </summary>
	public static Quaternion LoockAt2D(Vector3 direction, int forwardDegree = 90)
	{
		float degree = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
		return Quaternion.Euler(0f, 0f, degree - forwardDegree);
	}

	/// <summary>The unit vector at the angle.</summary>
	public static Vector2 CalcDirectionVector(float degree)
	{
		float rad = degree * Mathf.Deg2Rad;
		return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
	}
}
