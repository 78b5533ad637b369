/*
 * Shows a regional banner texture. Initialize stores the area id and starts a coroutine. The
 * coroutine maps the id to an asset name, requests it from AssetBundleManager and shows the
 * loading icon while waiting. It then hands the texture to a callback that sets it on this
 * object's UITexture. Overlapping calls share the state field, so they run one after another.
 */
using System.Collections;


using UnityEngine;

public class AreaBannerController : ViewController
{
	const string StageSelectBannerBase = "StageSelectHeader_";

	[SerializeField]
	private UIWidget loadingIconWidget;

	private UITexture bannerTexture;

	enum LoadState
	{
		Default,
		Loading,
		Loaded
	};

	private LoadState	state;


	private int areaId;
	
	void Awake()
	{
		bannerTexture = GetComponent<UITexture>();
	}
	public void Initialize(int areaId)
	{
		this.areaId = areaId;

		StartCoroutine( LoadAreaBanner( delegate (Texture tex) {
			bannerTexture.mainTexture = tex;
		}));
	}

	
	IEnumerator LoadAreaBanner(System.Action<Texture> onComplete)
	{
		// A call made during a load waits here until that load has finished, then loads the current area.
		while (state == LoadState.Loading) yield return 0;
		state = LoadState.Default;

		Texture tex = null;
		string bannerTypeName = StageSelectBannerBase;
		state = LoadState.Loading;
		
		// Example: areaId 3 requests "StageSelectHeader/StageSelectHeader_Tyubu", and any id
		// outside 1 to 6 requests "StageSelectHeader/StageSelectBanner".
		switch( areaId ) 
		{
			case 1:
				bannerTypeName += "HokkaidouTouhoku";
				break;
			case 2:
				bannerTypeName += "Kanto";
				break;
			case 3:
				bannerTypeName += "Tyubu";
				break;
			case 4:
				bannerTypeName += "Kinki";
				break;
			case 5:
				bannerTypeName += "TyugokuShikoku";
				break;
			case 6:
				bannerTypeName += "KyusyuOkinawa";
				break;
			default:
				bannerTypeName = "StageSelectBanner";
				break;
		}
		SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<Texture>( "StageSelectHeader/" + bannerTypeName, delegate(Texture t) {
			state = LoadState.Loaded;
			tex = t;
		});

		if (loadingIconWidget != null)
		{
			loadingIconWidget.gameObject.SetActive(true);
		}

		
		// Polls once per frame until the load callback sets Loaded, which is also when that
		// callback fills tex.
		while (state != LoadState.Loaded)
		{
			yield return 0;
		}
		
		if (onComplete != null)
		{
			if (loadingIconWidget != null)
			{
				loadingIconWidget.gameObject.SetActive(false);
			}

			if (tex != null )
			{
				
				onComplete(tex);
			}
			else
			{
				onComplete(null);
			}
		}
	}
}
