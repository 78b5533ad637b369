/*
 * A navigation view that holds a panel reference and the root menu state it shows.
 */
using UnityEngine;

public class MenuNavigationView : NavigationView {
	[SerializeField]
	private UIPanel panel;
	
	public RootMenuState viewType = RootMenuState.None;
}
