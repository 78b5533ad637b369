using UnityEngine;

/// <summary>
/// Keeps a field object's sprites drawn in the order of their height on the field: lower objects
/// draw over higher ones. Refreshed after the field is rotated.
/// </summary>
public class FieldObjectOrderInLayer : MonoBehaviour
{
	public int baseOrder;

	void Start()
	{
		UpdateOrderInLayer();
	}

	public void UpdateOrderInLayer()
	{
		int order = baseOrder + Mathf.RoundToInt(-(transform.position.y * 1000.0f));
		foreach (var spriteRenderer in GetComponentsInChildren<SpriteRenderer>()) {
			spriteRenderer.sortingOrder = order;
		}
	}
}
