/*
 * Hides a debug button when IsProductionMode returns true. Start runs the check once, and
 * SwitchingEnable lets callers run it again and react when the button ends up inactive.
 */
using System;
using UnityEngine;

public class DebugMenuButton : MonoBehaviour
{
	private UIButton button;

	public static bool IsProductionMode()
	{
		if (ServerConfig.ReviewMode)
		{
			return true;
		}
		return true;
	}

	private void Awake()
	{
		// Without a UIButton on the same GameObject, only a warning is logged, and
		// SwitchingButtonEnable then returns false.
		button = GetComponent<UIButton>();
		if (button == null)
		{
			Debug.LogWarning("DebugButton -- need UIButton Script");
		}
	}

	private void Start()
	{
		SwitchingButtonEnable();
	}

	/// <summary>
	/// Returns whether the button is still active, and calls onDisabled only when it is not.
	/// </summary>
	public bool SwitchingEnable(Action onDisabled = null)
	{
		bool result = SwitchingButtonEnable();
		if (!result && onDisabled != null)
		{
			onDisabled();
		}
		return result;
	}

	private bool SwitchingButtonEnable()
	{
		if (button == null)
		{
			return false;
		}
		if (IsProductionMode())
		{
			// Only deactivates the button. The result reports activeSelf afterwards, so an object
			// that was already inactive also returns false.
			button.gameObject.SetActive(false);
		}
		return button.gameObject.activeSelf;
	}
}
