using UnityEngine;

namespace rallaren
{
	public static class Vector2Extension
	{
		/// <summary>
		/// The vector turned counter-clockwise by the given degrees.
		/// </summary>
		public static Vector2 Rotate(this Vector2 v, float degrees)
		{
			float rad = degrees * Mathf.Deg2Rad;
			float cos = Mathf.Cos(rad);
			float sin = Mathf.Sin(rad);
			return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
		}
	}
}
