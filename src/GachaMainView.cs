/*
 * Lists the active gachas in four swipeable pages, one per GachaViewMode. Either Initialize starts
 * a coroutine that fetches the active gachas. UpdateMainView then splits them by mode into the
 * serialized list views and shows only the page matching viewMode. Arrows and swipes step viewMode
 * cyclically, skipping pages with no gachas. The static selectMstGachaId, set before leaving for
 * the Gacha scene, picks the starting page once and is then cleared.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ガチャシーン/メニューシーン から遷移した時に表示される画面のコントローラー。
/// </summary>
public class GachaMainView : MenuNavigationView
{
	/// <summary>
	/// The numeric order matters: UpdateMainView casts each gachaViewList index to this enum, and
	/// the cyclic navigation hard-codes Diamond as first and Ticket as last.
	/// </summary>
	public enum GachaViewMode
	{
		Diamond,
		Limited,
		Friend,
		Ticket
	}

	#region Serialize Variables

	[SerializeField] private List<GachaItemListView> gachaViewList;
	[SerializeField] private GameObject loadingIcon;

	#endregion

	private GachaViewMode viewMode = GachaViewMode.Diamond;
	public MenuSceneGUIController guiController;
	private UserGachaModel[] userGachas;
	public static int? selectMstGachaId;
	private UserGachaModelHandler userGachaModelHandler;
	private IEnumerator userGachasCoroutine;
	/// <summary>
	/// Records which Initialize overload was used, so the help view's close handler can retry the
	/// fetch the same way.
	/// </summary>
	private bool fromFooter = false;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="mode">View mode.</param>
	public void Initialize(GachaViewMode mode)
	{
		fromFooter = false;
		viewMode = mode;
		userGachasCoroutine = GetActiveUserGachas(() =>
		{
			UpdateMainView();
		});
		StartCoroutine(userGachasCoroutine);

	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		// The footer entry has no mode of its own, so it starts on the mode of the first active
		// gacha and keeps the current viewMode when the list is empty.
		fromFooter = true;

		userGachasCoroutine = GetActiveUserGachas(() =>
		{
			if (userGachas != null && userGachas.Length > 0)
			{
				viewMode = userGachas[0].gachaViewMode;
			}

			UpdateMainView();
		});

		StartCoroutine(userGachasCoroutine);
	}

	private IEnumerator GetActiveUserGachas(System.Action onFinished)
	{
		// The loading icon stays visible when the fetch fails; only the communication error dialog
		// is shown then.
		loadingIcon.SetActive(true);
		bool isFinished = false;
		userGachaModelHandler = new UserGachaModelHandler((UserGachaModel[] data) =>
		{
			userGachas = data;

			isFinished = true;

		}, (ZaldeTia.HTTP error) =>
		{
			isFinished = true;
		});
		userGachaModelHandler.GetActiveGachas();

		while (!isFinished)
		{
			yield return 0;
		}

		if (userGachas != null)
		{
			loadingIcon.SetActive(false);

			if (onFinished != null)
			{
				onFinished();
			}
		}
		else
		{
			ConfirmDialog.Generate(navigationController,
				Localization.Format(LocalizationKey.ErrorTitle),
				Localization.Format(LocalizationKey.ErrorMessageCommunication),
				ConfirmDialog.ButtonStyle.Ok);
		}
	}

	/// <summary>
	/// 各ガチャビューの更新
	/// </summary>
	private void UpdateMainView()
	{
		if (userGachas != null)
		{

			// gachaViewList must be ordered like GachaViewMode. Entries at indexes beyond Ticket
			// get guiController but are not initialized with gachas.
			for (int index = 0; gachaViewList.Count > index; index++)
			{
				var listview = gachaViewList[index];
				listview.guiController = guiController;
				if (System.Enum.IsDefined(typeof(GachaViewMode), index))
				{
					var mode = (GachaViewMode)index;
					var setGachas = new List<UserGachaModel>();
					foreach (var gacha in userGachas)
					{
						if (gacha.gachaViewMode != mode)
						{
							continue;
						}
						setGachas.Add(gacha);
					}

					listview.Initialize(mode, setGachas.ToArray());
				}
			}

			if (selectMstGachaId != null)
			{
				// Opens the selected gacha's mode; falls back to Diamond when that gacha is no longer active.
				var result = System.Array.Find(userGachas, ug => ug.mst_gacha_id == selectMstGachaId);
				if (result != null)
				{
					viewMode = result.gachaViewMode;
				}
				else
				{
					viewMode = GachaViewMode.Diamond;
				}
			}
		}

		// Cleared on every call, so a selection applies only to the next build.
		selectMstGachaId = null;
		GachaViewChange();
	}

	/// <summary>
	/// ViewModeによって、表示する部分を分ける。
	/// </summary>
	private void GachaViewChange()
	{
		foreach (var modelist in gachaViewList)
		{
			modelist.gameObject.SetActive(modelist.viewMode == viewMode);
		}
	}

	/// <summary>
	/// 今表示されてるModeのListViewを返す。
	/// </summary>
	/// <returns>The mode list view.</returns>
	private GachaItemListView GetModeListView()
	{
		foreach (var list in gachaViewList)
		{
			if (list.viewMode == viewMode)
			{
				return list;
			}
		}
		return null;
	}

	/// <summary>
	///  次のモードへ移行する。
	/// </summary>
	private void NextViewMode()
	{
		// Steps forward with wraparound until it finds a page with at least one gacha. From
		// Diamond, with Limited empty and Friend filled, it lands on Friend. If no other page has
		// gachas, it ends back on the starting mode after one full cycle.
		var tmpViewMode = viewMode;
		while (true)
		{
			// 動的にしたかった（自動でビューの最後）、できなかった・・・　ので、決め打ち。
			if (viewMode >= GachaViewMode.Ticket)
			{
				viewMode = GachaViewMode.Diamond;
			}
			else
			{
				viewMode += 1;
			}

			var listview = GetModeListView();
			if (listview != null && listview.userGachas.Length > 0)
			{
				break;
			}

			if (tmpViewMode == viewMode)
			{
				break;
			}
		}
	}

	/// <summary>
	/// 前のモードへ移行する。
	/// </summary>
	private void BackViewMode()
	{
		// Mirrors NextViewMode, stepping backward and wrapping from Diamond to Ticket.
		var tmpViewMode = viewMode;
		while (true)
		{
			// 動的にしたかった（自動でビューの最初）、できなかった・・・　ので、決め打ち。
			if (viewMode <= 0)
			{
				viewMode = GachaViewMode.Ticket;
			}
			else
			{
				viewMode -= 1;
			}

			var listview = GetModeListView();
			if (listview != null && listview.userGachas.Length > 0)
			{
				break;
			}

			if (tmpViewMode == viewMode)
			{
				break;
			}
		}
	}

	/// <summary>
	///  スワイプでモードを変える。
	/// </summary>
	public void GachaViewModeChange(FingerGestures.SwipeDirection direction)
	{
		// A left swipe advances and a right swipe goes back; any other direction only refreshes
		// the visible page.
		if (direction == FingerGestures.SwipeDirection.Left)
		{
			NextViewMode();
		}
		else if (direction == FingerGestures.SwipeDirection.Right)
		{
			BackViewMode();
		}

		GachaViewChange();
	}

	/// <summary>
	/// 右側の矢印が押された時の処理
	/// </summary>
	public void OnClickRightArrowButton()
	{
		NextViewMode();
		GachaViewChange();
	}

	/// <summary>
	/// 左側の矢印が押された時の処理
	/// </summary>
	public void OnClickLeftArrowButton()
	{
		BackViewMode();
		GachaViewChange();
	}

	// ヘルプボタンが押された時の処理
	public void OnClickHelpButton()
	{
		System.Action<ViewController> onFinished = (vc) =>
		{
			// If the earlier fetch left no gacha data, closing help retries it with the same
			// Initialize overload as before.
			if (userGachas == null)
			{
				if (fromFooter)
				{
					Initialize();
				}
				else
				{
					Initialize(viewMode);

				}
			}
			Destroy(vc.gameObject);
		};

		guiController.ShowHelpView(HelpUrlList.Gacha, null, onFinished);

	}

	void OnDestroy()
	{
		// Stops the pending request and the polling coroutine so no callback touches this view
		// after it is destroyed.
		if (userGachaModelHandler != null)
		{
			userGachaModelHandler.Suspend();
		}
		if (userGachasCoroutine != null)
		{
			StopCoroutine(userGachasCoroutine);
		}
	}

}
