// Stand-in for NGUI's scroll views, drag helpers, input field, camera and root: they keep their state; nothing is dragged or typed here.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public OnDragNotification onDragStarted;
	public OnDragNotification onStoppedMoving;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	// The box around the child widgets, in the scroll view's own space.
	public Bounds bounds
	{
		get
		{
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
			if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
			Transform t = transform;
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			foreach (UIWidget w in widgets)
			{
				foreach (Vector3 corner in w.worldCorners)
				{
					Vector3 p = t.InverseTransformPoint(corner);
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	// Nothing has been dragged, so the view already stands at its start.
	public void ResetPosition() { }

	// Moves the content by relative while the clip area stays where it is on the screen.
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) p.ShiftClip(relative);
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class UIDragObject : MonoBehaviour { }

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	public OnCenterCallback onCenter;
	public SpringPanel.OnFinished onFinished;

	// Springs the scroll view above so that target comes to its centre.
	public void CenterOn(Transform target)
	{
		if (target == null) return;
		UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (scrollView != null)
		{
			Transform st = scrollView.transform;
			Vector3 offset = st.InverseTransformPoint(target.position);
			Vector3 pos = st.localPosition - new Vector3(offset.x, offset.y, 0f);
			SpringPanel.Begin(scrollView.gameObject, pos, springStrength).onFinished = onFinished;
		}
		if (onCenter != null) onCenter(target.gameObject);
	}
}

public class UIInput : MonoBehaviour
{
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public UILabel label;
	public OnValidate onValidate;
	public bool isSelected { get; set; }

	string mValue = "";
	string mDefaultText = "";

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; UpdateLabel(); }
	}

	// What the label shows while the field is empty.
	public string defaultText
	{
		get { return mDefaultText; }
		set { mDefaultText = value; UpdateLabel(); }
	}

	void UpdateLabel()
	{
		if (label != null) label.text = mValue.Length > 0 ? mValue : mDefaultText;
	}
}

public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> list = new List<UICamera>();

	// The camera of the first enabled UICamera; the main camera when there is none.
	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera c in list)
			{
				Camera cam = c != null ? c.GetComponent<Camera>() : null;
				if (cam != null) return cam;
			}
			return Camera.main;
		}
	}

	// The enabled UICamera on the given layer.
	public static UICamera FindCameraForLayer(int layer)
	{
		foreach (UICamera c in list)
			if (c != null && c.gameObject.layer == layer) return c;
		return null;
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}

public class UIRoot : MonoBehaviour
{
	// The screens are laid out for a height of 640 (see BattleControllerExtension).
	public int manualHeight = 640;
}
