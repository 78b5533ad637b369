/*
 * Overlay shown while operations are locked. It takes the next unused panel depth, stretches over
 * the given target and destroys its own GameObject once it disappears.
 */
using UnityEngine;

public class OperationLockView : NavigationView {
	[SerializeField]
	private UIPanel panel;
	
	public void Initialize(Transform anchorsTargetPanel) {
		panel = GetComponent<UIPanel>();
		if (panel != null) {
			panel.depth = UIPanel.nextUnusedDepth;
		}
		
		panel.SetAnchor(anchorsTargetPanel.gameObject, 0, 0, 0, 0);
		this.panelSortingOrder = BaseView.PanelSortingOrder.OperationLock;
	}
	
	public override void DidDisappear () {
		base.DidDisappear ();
		Destroy(gameObject);
	}
}
