// Stand-in for NGUI's buttons, toggles, bars, grids and tables: buttons run onClick, grids and tables lay out their active children.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
	// The active children, in hierarchy order (the grid's and the table's layouts place these).
	internal List<Transform> ActiveChildren()
	{
		List<Transform> children = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (child.gameObject.activeSelf) children.Add(child);
		}
		return children;
	}
}

public class UIButtonColor : UIWidgetContainer
{
	public Color hover = Color.white;
	public Color pressed = Color.white;
	public Color disabledColor = Color.gray;
	public float duration = 0.2f;

	Color mDefaultColor = Color.white;

	public Color defaultColor { get { return mDefaultColor; } set { mDefaultColor = value; } }
}

public class UIButton : UIButtonColor
{
	// The button whose onClick list is running.
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	bool mIsEnabled = true;

	public bool isEnabled { get { return enabled && mIsEnabled; } set { mIsEnabled = value; } }

	// A tap on the button: runs onClick when it can be pressed.
	void OnClick()
	{
		if (!isEnabled) return;
		UIButton previous = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = previous; }
	}
}

public class UIToggle : UIWidgetContainer
{
	// The toggle whose onChange list is running.
	public static UIToggle current;

	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive;
	bool mStarted;

	// Until the toggle starts, a value set is the state it starts with.
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) { startsActive = value; return; }
			if (mIsActive == value) return;
			mIsActive = value;
			UIToggle previous = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = previous; }
		}
	}

	// As it starts, the toggle tells its listeners the state it starts with.
	void Start()
	{
		mIsActive = !startsActive;
		mStarted = true;
		value = startsActive;
	}

	// A tap flips the toggle.
	void OnClick()
	{
		if (enabled) value = !value;
	}
}

public class UIProgressBar : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float mValue = 1f;

	// A changed value tells the bar's listeners.
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UIProgressBar
{
	// Nothing is drawn, so there is no thumb to move.
	public void ForceUpdate() { }
}

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public Comparison<Transform> onCustomSort;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	// The active children, in sorting order.
	public List<Transform> GetChildList()
	{
		List<Transform> children = ActiveChildren();
		if (sorting == Sorting.Alphabetic) children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) children.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) children.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		else if (sorting == Sorting.Custom && onCustomSort != null) children.Sort(onCustomSort);
		return children;
	}

	// Puts the active children on cells of cellWidth x cellHeight, maxPerLine to a line (0: one line).
	public void Reposition()
	{
		List<Transform> children = GetChildList();
		for (int i = 0; i < children.Count; i++)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int across = maxPerLine > 0 ? i / maxPerLine : 0;
			Transform t = children[i];
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(along * cellWidth, -across * cellHeight, z)
				: new Vector3(across * cellWidth, -along * cellHeight, z);
		}
	}
}

public class UITable : UIWidgetContainer
{
	public delegate void OnReposition();

	public int columns = 0;
	public Vector2 padding = Vector2.zero;
	public OnReposition onReposition;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	// The active children, in hierarchy order.
	public List<Transform> GetChildList() { return ActiveChildren(); }

	// Lays the active children out in rows of `columns` (0: one row) going down, each cell as
	// large as its widget plus the padding on both sides.
	public void Reposition()
	{
		List<Transform> children = GetChildList();
		int cols = columns > 0 ? columns : Math.Max(children.Count, 1);
		int rows = (children.Count + cols - 1) / cols;
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];
		for (int i = 0; i < children.Count; i++)
		{
			Vector2 size = SizeOf(children[i]);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], size.y);
		}
		for (int i = 0; i < children.Count; i++)
		{
			float x = padding.x, y = -padding.y;
			for (int c = 0; c < i % cols; c++) x += colWidth[c] + padding.x * 2f;
			for (int r = 0; r < i / cols; r++) y -= rowHeight[r] + padding.y * 2f;
			Transform t = children[i];
			t.localPosition = new Vector3(x, y, t.localPosition.z);
		}
		if (onReposition != null) onReposition();
	}

	static Vector2 SizeOf(Transform t)
	{
		UIWidget w = t.GetComponent<UIWidget>();
		return w != null ? w.localSize : Vector2.zero;
	}
}
