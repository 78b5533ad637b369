using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Small helpers shared by the scenes, the battle and the server models.
/// </summary>
public static class Util
{
	/// <summary>A copy of the prefab under the parent, keeping the prefab's local position, rotation and scale.</summary>
	public static GameObject InstantiateTo(Transform parent, GameObject prefab)
	{
		var obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
		obj.transform.parent = parent;
		obj.transform.localPosition = prefab.transform.localPosition;
		obj.transform.localRotation = prefab.transform.localRotation;
		obj.transform.localScale = prefab.transform.localScale;
		return obj;
	}

	public static GameObject InstantiateTo(Transform parent, Prefab prefab)
	{
		return InstantiateTo(parent, prefab.gameObject);
	}

	/// <summary>Every T on the object and its children, inactive ones included.</summary>
	public static IEnumerable<T> GetAllComponents<T>(GameObject obj) where T : Component
	{
		return obj.GetComponentsInChildren<T>(true);
	}

	/// <summary>Lowercase hex of SHA-256 over the UTF-8 bytes of the text.</summary>
	public static string ToSha256(string text)
	{
		using (var sha = SHA256.Create()) {
			var sb = new StringBuilder();
			foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(text))) {
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	/// <summary>Puts the object and its children on the trigger layer of that side; a neutral side leaves them.</summary>
	public static void ChangeLayerFromBattleSide(GameObject obj, Battle.Side side)
	{
		int layer;
		if (side == Battle.Side.Former) {
			layer = (int)Def.Layer.FormerTrigger;
		} else if (side == Battle.Side.Latter) {
			layer = (int)Def.Layer.LatterTrigger;
		} else {
			return;
		}
		foreach (Transform t in obj.GetComponentsInChildren<Transform>(true)) {
			t.gameObject.layer = layer;
		}
	}

	/// <summary>True with the chance rate out of max (rate 0.3 of 1 succeeds 30% of the time).</summary>
	public static bool IsSuccessRate(float rate, int max)
	{
		return UnityEngine.Random.Range(0f, max) < rate;
	}

	/// <summary>Resets the local position, rotation and scale.</summary>
	public static void Normalize(Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	/// <summary>A root of f found from x0 by Newton's method, with at most the given number of steps.</summary>
	public static float NewtonMethod(Func<float, float> f, Func<float, float> df, float x0, int iterations)
	{
		float x = x0;
		for (int i = 0; i < iterations; i++) {
			float d = df(x);
			if (d == 0f) break;
			float next = x - f(x) / d;
			if (Mathf.Abs(next - x) < 1e-6f) {
				return next;
			}
			x = next;
		}
		return x;
	}
}
