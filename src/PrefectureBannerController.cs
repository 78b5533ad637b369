/*
 * Runs a five-banner carousel over a scroll view centred by UICenterOnChild. bannerActionState
 * gates movement: a drag start sets DRAG, a key or the timer sets SCROLL, and a stop or finished
 * centring returns it to WAIT with the timer reset. In WAIT, Update moves on one banner every
 * three seconds and wraps to the first. Each newly centred banner has its index stored and
 * reported through OnCenteredBanner, and only its title and position marker are shown. Initialize
 * must run first to fill bannerItemList and hook these callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefectureBannerController : MonoBehaviour
{
    [SerializeField] private UILabel[] pageTitle;
    [SerializeField] private UILabel[] positionGraphic;
    [SerializeField] private GameObject[] bannerItem;
    [SerializeField] private UIScrollView bannerScrollView;
    [SerializeField] private UIGrid bannerGrid;
    [SerializeField] private UICenterOnChild centerOnChild;
    /// <summary>
    /// Holds bannerItem in the same order, so IndexOf gives the banner's position for the title and
    /// marker arrays.
    /// </summary>
    private List<GameObject> bannerItemList = new List<GameObject>();
	private int bannerPosition = 0;
	private const int BANNER_SIZE = 5; // バナー表示数
    // 次の画像を表示するまで
	private const float CHANGE_BANNER_TIME = 3f; 
	private float waitingTime = 0f;
	
	// バナー状態
	public BannerActionState bannerActionState = BannerActionState.WAIT;
	
    public enum BannerActionState : int
	{
		/// <summary>
		/// 待機
		/// </summary>
		WAIT = 0,                   
		/// <summary>
		/// ドラッグ中
		/// </summary>
		DRAG = 1,                   
		/// <summary>
		/// 移動中
		/// </summary>
		SCROLL = 2                  
	}


    /// <summary>
    /// バナーの中央が切り替わったアクション
    /// </summary>
	public Action<int,int> OnCenteredBanner;
    public void Initialize()
    {
    	// バナーのリスト
		for(int i = 0;i < bannerItem.Length;i++)
		{
			bannerItemList.Add(this.bannerItem[i]);
		}
		// 配置を戻す
		this.bannerGrid.Reposition();
		
		// ドラッグ開始
		this.bannerScrollView.onDragStarted = () =>
		{
			this.bannerActionState = BannerActionState.DRAG;
		};


        // ドラッグ停止
        this.bannerScrollView.onStoppedMoving = () =>
		{
			this.waitingTime = 0;
			this.bannerActionState = BannerActionState.WAIT;
		};

        // 中央のバナーが変更された
        this.centerOnChild.onCenter = (GameObject centerObject) =>
		{
			// IndexOf returns -1 for an object not in the list, and ChangeViewPosition then shows
			// no title or marker.
			this.bannerPosition = bannerItemList.IndexOf(centerObject);
			
			if( this.OnCenteredBanner != null)
			{
				this.OnCenteredBanner(this.bannerPosition, BANNER_SIZE );
			}

			// バナー表示切替
			this.ChangeViewPosition();
		};
		
		// アニメーション終了
		this.centerOnChild.onFinished = () =>
		{
			this.waitingTime = 0;
			this.bannerActionState = BannerActionState.WAIT;
		};
    }

    /// <summary>
    /// 端末の左キー
    /// </summary>
    public void MoveLeft()
    {
		// A left move is ignored on the first banner or while a drag or scroll is in progress.
		if( this.bannerPosition <= 0 ||
			this.bannerPosition - 1 >= BANNER_SIZE ||
			this.bannerActionState == BannerActionState.DRAG ||
			this.bannerActionState == BannerActionState.SCROLL)
			{
				return;
			}

			this.waitingTime = 0;
			
			this.centerOnChild.CenterOn(bannerItemList[this.bannerPosition - 1].transform);
			
			this.bannerActionState = BannerActionState.SCROLL;

    }

    /// <summary>
    /// 端末の右キー
    /// </summary>
    public void MoveRight()
    {
		    // A right move is ignored on the last of the five banners, so the next index always
		    // exists.
		    if(this.bannerPosition+ 1 >= BANNER_SIZE ||
		       this.bannerActionState == BannerActionState.DRAG ||
		       this.bannerActionState == BannerActionState.SCROLL)
		       {
		       	return;
		       }
		       
		       this.waitingTime = 0;
			
			this.centerOnChild.CenterOn(bannerItemList[this.bannerPosition + 1].transform);
		
		    this.bannerActionState = BannerActionState.SCROLL;
    }

	/// <summary>
	/// バナーを時間で変更
	/// </summary>
	private void Update()
	{
		// The timer runs only in WAIT and only when at least five banners are listed, so indexes 0
		// and position + 1 are valid.
		if (this.bannerActionState == BannerActionState.WAIT && this.bannerItemList.Count >= BANNER_SIZE )
		{
			this.waitingTime += Time.deltaTime;
			
			// The timer accumulates frame time; for example, once more than 3 seconds have passed
			// it resets and centres the next banner.
			if (this.waitingTime > CHANGE_BANNER_TIME)
			{
				this.waitingTime = 0;
				
				// バナー終了の場合は一番最初に戻して表示
				if (this.bannerPosition+1 >= BANNER_SIZE)
				{
					this.centerOnChild.CenterOn(this.bannerItemList[0].transform);
				}
				else
				{
					this.centerOnChild.CenterOn(this.bannerItemList[this.bannerPosition + 1].transform);
				}
				
				// バナー切り替え中
				this.bannerActionState = BannerActionState.SCROLL;
			}
		}
	}

    /// <summary>
    /// バナーの表示位置を切り替える
    /// </summary>
	private void ChangeViewPosition()
	{
		// pageTitle and positionGraphic share bannerItem's indexes, so each needs at least
		// bannerItem.Length entries.
		for(int i = 0; i < this.bannerItem.Length;i++)
		{
			if( i == this.bannerPosition)
			{
				this.pageTitle[i].gameObject.SetActive(true);
				this.positionGraphic[i].gameObject.SetActive(true);
			}
			else
			{
				this.pageTitle[i].gameObject.SetActive(false);
				this.positionGraphic[i].gameObject.SetActive(false);
			}
		}
	}


}
