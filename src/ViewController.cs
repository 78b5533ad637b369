/*
 * Base class for screens with optional appear and disappear animations. Show calls DidAppear and
 * then either plays appearAnimation, with OnAppearAnimationEnd hooked to its onFinished event, or
 * calls that handler at once. Remove likewise plays disappearAnimation, or runs
 * OnDisappearAnimationEnd and DidDisappear directly. Once set, the isAppearing and isDisappearing
 * flags make later Show or Remove calls return at once. Helpers spawn child views, shift widget
 * and collider depths, and retarget NGUI panel anchors.
 */
using UnityEngine;
using System;
public class ViewController : MonoBehaviour {
	protected bool isAppearing = false;
	protected bool isDisappearing = false;

	/// --------------------------------------------------
	/// <summary>
	/// 画面を表示する。
	/// </summary>
	/// ---------------------------------------------------
	public virtual void Show() {

		if(isAppearing) { return; }

		// DidAppear, and so DidAppearDelegate, runs before any animation starts, not after it
		// ends.
		DidAppear();

		if (gameObject.activeSelf && appearAnimation != null) {
			// An animation plays only if the UIPlayAnimation has an Animator or a legacy Animation
			// component; otherwise the end handler runs synchronously.
			if (appearAnimation.animator != null || appearAnimation.GetComponent<Animation>() != null) {
				// NGUI resolves this delegate by its method-name string, so OnAppearAnimationEnd
				// must keep its name.
				appearAnimation.onFinished.Add(new EventDelegate(this, "OnAppearAnimationEnd"));
				appearAnimation.Play(true, false);
				isAppearing = true;
				return;
			}
		}
		OnAppearAnimationEnd();
		isAppearing = true;
	}

	public Action<ViewController> DidAppearDelegate;

	public Action<ViewController> DidDisappearDelegate;

	protected Action onAppearAnimationEnd = null;

	protected Action onDisappearAnimationEnd = null;

	[SerializeField]
	private UIPlayAnimation appearAnimation = null;

	[SerializeField] 
	private UIPlayAnimation disappearAnimation = null;

	[SerializeField]
	private UIPlayTween disappearTween = null;
	
	public virtual void DidAppear()
	{
		if (DidAppearDelegate != null) {
			DidAppearDelegate(this);
		}
	}

	public virtual void DidDisappear()
	{
		if (DidDisappearDelegate != null) 
		{
			DidDisappearDelegate(this);
		}
	}

	private void OnAppearAnimationEnd() {
		
		if (onAppearAnimationEnd != null) {
			onAppearAnimationEnd();
		}
	}

	private void OnDisappearAnimationEnd() {

		if(onDisappearAnimationEnd != null) {
			onDisappearAnimationEnd();
		}
	}

	public bool AlreadyDestroyed()
	{
		// Unity's overloaded == makes this true once the object is destroyed, even though the C#
		// reference still exists.
		return this == null;
	}

	virtual public void Remove() {
	
		if(isDisappearing) { return; }
		if ( gameObject.activeSelf && disappearAnimation != null) {
			if (disappearAnimation.animator != null ||
			    disappearAnimation.GetComponent<Animation>() != null) {
				disappearAnimation.onFinished.Add (new EventDelegate(this, "OnDisappearAnimationEnd"));
				disappearAnimation.Play(true, false);
				// On the animated path only the onFinished handler is queued; this method then
				// sets neither DidDisappear nor isDisappearing.
				return;
			}
		}
		OnDisappearAnimationEnd();
		DidDisappear();
		isDisappearing = true;
	}

	protected ViewController InstantiateView(GameObject parentObject, GameObject viewObject)
	{
		// Returns null for a null prefab or for a prefab with no ViewController on its root; a
		// null parent places the view under this GameObject.
		if (viewObject == null) return null;

		GameObject parent = parentObject;
		if (parentObject == null) {
			parent = this.gameObject;
		}
		GameObject createdObject = NGUITools.AddChild(parent, viewObject);
		return createdObject.GetComponent<ViewController>();
	}

	protected ViewController InstantiateView(GameObject parentObject, Prefab viewPrefab)
	{
		return InstantiateView(parentObject, viewPrefab.gameObject);
	}

	/// <summary>
	/// Colliderの深度を構築物のpanelの深度に合わせ込む。
	/// </summary>
	public void AdjustColliderDepth(BoxCollider collider)
	{
		UIPanel panel = gameObject.GetComponentInParent<UIPanel>();
		// A panel depth of 3 puts the collider centre at z = -4.
		collider.center = new Vector3(0 , 0 , -(panel.depth +1)); //１だけ引かないとUIWidgetが先に押下判定されてしまう。
	}

	/// <summary>
	/// Uiの深度値を調整する。
	/// </summary>
	public void AdjustWidgetsDepth(int incrementDepth)
	{
		foreach(UIWidget widget in Util.GetAllComponents<UIWidget>(this.gameObject))
		{
			// Every widget is shifted by the same amount, so depths 5 and 7 with an increment of
			// 10 become 15 and 17 and keep their order.
			widget.depth += incrementDepth;
		}
	}

	public static void SetTopAnchor(Transform anchorTarget , int relativeValue , UIPanel panel)
	{
		panel.topAnchor.target = anchorTarget;
		panel.topAnchor.absolute = relativeValue;
		// ResetAnchors followed by UpdateAnchors applies the new target and offset at once.
		panel.ResetAnchors();
		panel.UpdateAnchors();
	}

	public static void SetBottomAnchor(Transform anchorTarget , int relativeValue , UIPanel panel)
	{
		panel.bottomAnchor.target = anchorTarget;
		panel.bottomAnchor.absolute = relativeValue;
		panel.ResetAnchors();
		panel.UpdateAnchors();
	}

	public static void SetLeftAnchor(Transform anchorTarget , int relativeValue , UIPanel panel)
	{
		panel.leftAnchor.target = anchorTarget;
		panel.leftAnchor.absolute = relativeValue;
		panel.ResetAnchors();
		panel.UpdateAnchors();
	}

	public static void SetRightAnchor(Transform anchorTarget , int relativeValue , UIPanel panel)
	{
		panel.rightAnchor.target = anchorTarget;
		panel.rightAnchor.absolute = relativeValue;
		panel.ResetAnchors();
		panel.UpdateAnchors();
	}

	/// <summary>
	/// UIWidgetの四方向をアンカーする
	/// </summary>
	public static void SetAnchorsToWidget(UIWidget widget, GameObject anchorTarget, int left = 0, int bottom = 0, int right = 0, int top = 0)
	{
		widget.SetAnchor(anchorTarget , left, bottom, right, top);
	}

	public UIPlayAnimation GetAppearAnimation()
	{ 
		return this.appearAnimation;
	}

}
