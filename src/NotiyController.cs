using UnityEngine;

/// <summary>
/// A count badge: shown with its number, or hidden.
/// </summary>
public class NotiyController : MonoBehaviour
{
	[SerializeField]
	private UILabel numLabel;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void UpdateNum(int num)
	{
		if (numLabel != null)
		{
			numLabel.text = num.ToString();
		}
	}
}
