/*
 * Runs the gacha scene's screens. Initialize closes any loading screen and opens the draw
 * animation. The Show methods each build a view from a serialized prefab through the inherited
 * navigation controller, attach the caller's appear and disappear callbacks, place the view and
 * show it. Five views are anchored under contentView, two dialogs use dialog sorting instead, and
 * three views destroy their own GameObject when they disappear. Tap and swipe gestures are passed
 * to whichever of these views contains the touched object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GachaSceneGUIController : SceneGUIController
{
	[SerializeField]
	private Prefab gachaAnimationViewPrefab;

	[SerializeField]
	private Prefab unitGetViewPrefab;

	[SerializeField]
	private Prefab characterDetailViewPrefab;

	[SerializeField]
	private Prefab characterChangingResultViewPrefab;

	[SerializeField]
	private Prefab soulResonanceAnimationViewPrefab;

	[SerializeField]
	private Prefab multiItemConfirmDialogPrefab;

	[SerializeField]
	private Prefab itemConfirmDialogPrefab;

	[SerializeField]
	private Prefab gachaResultViewPrefab;

	/// <summary>
	/// Parent transform for the full-screen views; SetFullScreenSortingOrder anchors them here.
	/// </summary>
	[SerializeField]
	private Transform contentView;

	protected override void Awake()
	{
		base.Awake();
	}

	public override void Initialize()
	{
		base.Initialize();
		// The lock manager is given this controller before any view is opened.
		SingletonMonoBehaviour<OperationLockManager>.Instance.Initialize(this);
		// LoadEnd is only called while the loading overlay is active in the hierarchy, so a scene
		// reached without it skips the call.
		if (((Component)NowLoadingGUIController.Instance).gameObject.activeInHierarchy)
		{
			NowLoadingGUIController.Instance.LoadEnd();
		}
		ShowGachaAnimationView();
	}

	public void ShowGachaAnimationView()
	{
		GachaAnimationView gachaAnimationView = navigationController.InstantiateView(gachaAnimationViewPrefab) as GachaAnimationView;
		// The animation view destroys itself when it disappears, and this method takes no caller
		// callbacks.
		gachaAnimationView.DidDisappearDelegate = delegate(ViewController vc)
		{
			UnityEngine.Object.Destroy(vc.gameObject);
		};
		SetFullScreenSortingOrder(gachaAnimationView);
		gachaAnimationView.guiController = this;
		// The draw held in GachaController's NextGacha is what the animation is built from.
		gachaAnimationView.Initialize(SingletonMonoBehaviour<GachaController>.Instance.NextGacha);
		gachaAnimationView.Show();
	}

	public void ShowUnitGetView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		UnitGetView unitGetView = navigationController.InstantiateView(unitGetViewPrefab) as UnitGetView;
		unitGetView.DidAppearDelegate = onAppeared;
		unitGetView.DidDisappearDelegate = onDisappeared;
		SetFullScreenSortingOrder(unitGetView);
		unitGetView.guiController = this;
		unitGetView.Show();
	}

	public void ShowCharacterDetailView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		CharacterDetailView characterDetailView = navigationController.InstantiateView(characterDetailViewPrefab) as CharacterDetailView;
		characterDetailView.DidAppearDelegate = onAppeared;
		characterDetailView.DidDisappearDelegate = onDisappeared;
		SetFullScreenSortingOrder(characterDetailView);
		characterDetailView.Show();
	}

	public void ShowCharacterChangingResultView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		// A direct cast is used here, so a prefab of another type fails on this line with
		// InvalidCastException instead of yielding null.
		CharacterChangingResultView characterChangingResultView = (CharacterChangingResultView)navigationController.InstantiateView(characterChangingResultViewPrefab);
		characterChangingResultView.DidAppearDelegate = onAppeared;
		characterChangingResultView.DidDisappearDelegate = onDisappeared;
		SetFullScreenSortingOrder(characterChangingResultView);
		characterChangingResultView.Show();
	}

	public void ShowSoulResonanceAnimationView(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		SoulResonanceAnimationView soulResonanceAnimationView = navigationController.InstantiateView(soulResonanceAnimationViewPrefab) as SoulResonanceAnimationView;
		soulResonanceAnimationView.DidAppearDelegate = onAppeared;
		// The caller's callback runs before the GameObject is destroyed, so it can still read the
		// view it receives.
		soulResonanceAnimationView.DidDisappearDelegate = delegate(ViewController vc)
		{
			if (onDisappeared != null)
			{
				onDisappeared(vc);
			}
			UnityEngine.Object.Destroy(vc.gameObject);
		};
		SetFullScreenSortingOrder(soulResonanceAnimationView);
		soulResonanceAnimationView.Show();
	}

	public void ShowMultiItemConfirmDialog(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		MultiItemConfirmDialog multiItemConfirmDialog = navigationController.InstantiateView(multiItemConfirmDialogPrefab) as MultiItemConfirmDialog;
		multiItemConfirmDialog.DidAppearDelegate = onAppeared;
		// Same wrapping as the soul resonance view, but this dialog gets neither a sorting call
		// nor an anchor call.
		multiItemConfirmDialog.DidDisappearDelegate = delegate(ViewController vc)
		{
			if (onDisappeared != null)
			{
				onDisappeared(vc);
			}
			UnityEngine.Object.Destroy(vc.gameObject);
		};
		multiItemConfirmDialog.Show();
	}

	public void ShowItemConfirmDialog(Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		ItemConfirmDialog itemConfirmDialog = navigationController.InstantiateView(itemConfirmDialogPrefab, false) as ItemConfirmDialog;
		itemConfirmDialog.DidAppearDelegate = onAppeared;
		itemConfirmDialog.DidDisappearDelegate = onDisappeared;
		// Dialog sorting instead of the contentView anchoring used for full-screen views.
		SetDialogSortingOrder(itemConfirmDialog);
		itemConfirmDialog.guiController = this;
		itemConfirmDialog.Show();
	}

	public void ShowMultiGachaResultView(List<GachaResultModel> resultList, Action<ViewController> onAppeared = null, Action<ViewController> onDisappeared = null)
	{
		GachaResultView gachaResultView = navigationController.InstantiateView(gachaResultViewPrefab, false) as GachaResultView;
		gachaResultView.DidAppearDelegate = onAppeared;
		gachaResultView.DidDisappearDelegate = onDisappeared;
		SetDialogSortingOrder(gachaResultView);
		gachaResultView.Initialize(resultList, this);
		// Anchored to this controller's own transform rather than contentView, after dialog
		// sorting and initialization.
		gachaResultView.SetAnchorsTransform(base.transform);
		gachaResultView.Show();
	}

	private void OnTap(TapGesture gesture)
	{
		// A tap that selects nothing is ignored.
		if (!(gesture.Selection == null))
		{
			// Each of the three view types is looked up on its own, so a selection nested inside
			// more than one of them notifies every one found.
			GachaAnimationView componentInParent = gesture.Selection.GetComponentInParent<GachaAnimationView>();
			if (componentInParent != null)
			{
				componentInParent.OnGachaTap();
			}
			UnitGetView componentInParent2 = gesture.Selection.GetComponentInParent<UnitGetView>();
			if (componentInParent2 != null)
			{
				componentInParent2.OnUnitTap();
			}
			SoulResonanceAnimationView componentInParent3 = gesture.Selection.GetComponentInParent<SoulResonanceAnimationView>();
			if (componentInParent3 != null)
			{
				componentInParent3.OnTapView();
			}
		}
	}

	private void OnSwipe(SwipeGesture gesture)
	{
		if (!(gesture.Selection == null))
		{
			// The swipe sound plays for any non-null selection, even when no CharacterDetailView
			// contains it.
			SeManager.instance.PlaySound(SeManager.SeType.se_swipe, 0f, 1f, true);
			CharacterDetailView componentInParent = gesture.Selection.GetComponentInParent<CharacterDetailView>();
			if (componentInParent != null)
			{
				componentInParent.OnSwipe(gesture);
			}
		}
	}

	/// <summary>
	/// Only re-anchors the view under contentView; no sorting value is set here.
	/// </summary>
	private void SetFullScreenSortingOrder(NavigationView viewController)
	{
		viewController.SetAnchorsTransform(contentView);
	}
}
