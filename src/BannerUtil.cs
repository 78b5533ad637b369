using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Banner images come from the asset bundles; a banner tap leads to the screen its link names.
/// </summary>
public static class BannerUtil
{
	/// <summary>
	/// Gacha banners are the bundles "BannerGacha{id:D6}", event banners "BannerEvent{id:D6}".
	/// </summary>
	public static IEnumerator LoadBannerTexture(BannerType type, int id, Action<Texture> onLoaded)
	{
		bool loaded = false;
		SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<Texture>("Banner/" + type + "/Banner" + type + id.ToString("D6"), tex => {
			loaded = true;
			if (onLoaded != null) onLoaded(tex);
		});
		while (!loaded) yield return null;
	}

	/// <summary>
	/// The home banners name their image by the url they carry.
	/// </summary>
	public static void LoadBannerImage(string url, Action<Texture> onLoaded)
	{
		SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<Texture>(url, onLoaded);
	}

	/// <summary>
	/// Opens the screen a banner links to; INVALID and unknown links do nothing.
	/// </summary>
	public static void TransitionView(MenuSceneGUIController guiController, BannerLink link, int? mstGachaId)
	{
		switch (link)
		{
		case BannerLink.Gacha:
			GachaMainView.selectMstGachaId = mstGachaId;
			guiController.ChangeRootView(RootMenuState.Gacha);
			break;
		case BannerLink.QuestSelect:
			guiController.ChangeRootView(RootMenuState.QuestSelect);
			break;
		case BannerLink.Character:
			guiController.ChangeRootView(RootMenuState.Character);
			break;
		case BannerLink.DiamondPurchase:
			guiController.onTransitionView = guiController.ShowShopPurchaseView;
			guiController.ChangeView(null, vc => UnityEngine.Object.Destroy(vc.gameObject));
			break;
		}
	}
}
