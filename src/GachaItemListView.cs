/*
 * Fills a scrolling grid with one item view per gacha, reusing views from earlier calls, creating
 * any missing ones and hiding the extras. An item whose gacha matches
 * GachaMainView.selectMstGachaId is remembered, and the next Update scrolls the list to it once.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class GachaItemListView : ViewController
{
	[SerializeField]
	private Transform listViewContentArea;

	[SerializeField]
	private GachaItemView gachaItemPrefab;
	
	public MenuSceneGUIController guiController;
	
	public UserGachaModel[] userGachas;
	
	[SerializeField]
	private UIScrollView scrollView;
	
	private GachaMainView.GachaViewMode _viewMode;
	public GachaMainView.GachaViewMode viewMode { get { return _viewMode; } }
	
	private UIGrid uiGrid;
	private GachaItemView selectGacha;
	List<GachaItemView> gachaItemList = new List<GachaItemView>();

	void Awake ()
	{
		uiGrid = listViewContentArea.GetComponentInChildren<UIGrid> ();
	}

	void Update ()
	{
		if ( selectGacha != null )
		{
			var y = -selectGacha.transform.localPosition.y;
			// Scrolls by the item's depth below the top, capped at the scrollable range: with
			// content 1000 tall and a 600-high view the cap is 400, so an item at -700 scrolls by
			// 400.
			var size = Mathf.Max ( 0f, scrollView.bounds.size.y - scrollView.panel.GetViewSize ().y );
			if ( size < y ) { y = size; }
			scrollView.MoveRelative ( new Vector3 ( 0, y ) );
			
			selectGacha = null;
		}
	}

	public void Initialize ( GachaMainView.GachaViewMode viewMode, UserGachaModel[] gachas )
	{
		_viewMode = viewMode;
		userGachas = gachas;
		UpdateGachaItem ();
	}

	private void UpdateGachaItem ()
	{
		if ( userGachas == null ) { return; }

		// Loops over the larger of the two counts so that surplus pooled views are hidden when the
		// new list is shorter.
		int maxCount = System.Math.Max ( userGachas.Length, gachaItemList.Count );

		for ( int i = 0; maxCount > i; i++ )
		{
			GachaItemView item;

			if ( gachaItemList.Count > i )
			{
				item = gachaItemList [ i ];
			}
			else
			{
				item = (GachaItemView) InstantiateView ( listViewContentArea.gameObject, gachaItemPrefab.gameObject );
				// The zero-padded index prefix, for example 0003_, keeps object names in index
				// order when they are compared as strings.
				item.gameObject.name = i.ToString ( "D4" ) + "_" + item.gameObject.name;
				gachaItemList.Add ( item );
			}

			if ( userGachas.Length > i )
			{
				item.gameObject.SetActive ( true );
				
				UserGachaModel gacha = userGachas [ i ];
				item.Initialize ( gacha, null );

				if ( GachaMainView.selectMstGachaId.HasValue && GachaMainView.selectMstGachaId.Value == gacha.mst_gacha_id )
				{
					selectGacha = item;
				}
			}
			else
			{
				item.gameObject.SetActive ( false );
			}

			if ( null != scrollView )
			{
				item.guiController = guiController;
			}
		}

		uiGrid.Reposition ();
		// ScrollViewも初期化しないと、前回の位置情報を保持してしまい、アイテムが描画されない事がある
		scrollView.ResetPosition ();
    }
}
