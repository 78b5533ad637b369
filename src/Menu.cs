/*
 * Immediate-mode GUI screen with one button per OmotePlugin call: conversion, session, LTV, event,
 * ad display, id deletion and scene change. Handles from the showAd button are kept so the delete
 * ads button can remove them later.
 */
using UnityEngine;

public class Menu : MonoBehaviour {

	/// <summary>
	/// One slot per ShowAd call in the showAd branch, indices 0 to 6.
	/// </summary>
	AdViewPromise[] promise = new AdViewPromise[7];

	void Start () {
	}

	void Update () {
	}

	/// <summary>
	/// OnGUI can run several times per frame; GUI.Button returns true only for the event in which
	/// it was clicked, so each branch runs once per press.
	/// </summary>
	void OnGUI() {
		if (GUI.Button(new Rect(10, 20, 600, 100), "sendConversion")) {
			string AppViewerId = "AZ12345678";
			OmotePlugin.SendConversion(AppViewerId);
		}
		if (GUI.Button(new Rect(10, 130, 600, 100), "sendSession")) {
			OmotePlugin.SendSession();
		}
		if (GUI.Button(new Rect(10, 240, 600, 100), "sendLtv")) {
			// The three AddParameter calls come before SendLtv(1), so the values are passed to the
			// Java side ahead of the send.
			OmotePlugin.AddParameter(OmotePlugin.LTV_PARAM_PRICE, "1000");
			OmotePlugin.AddParameter(OmotePlugin.LTV_PARAM_QUANTITY, "3");
			OmotePlugin.AddParameter(OmotePlugin.LTV_PARAM_CURRENCY , "USD");
			OmotePlugin.SendLtv(1);
		}
		if (GUI.Button(new Rect(10, 350, 600, 100), "sendEvent")) {
			OmotePlugin.SendEvent(12, "Raid boss defeated", "label_test", "1234", "item123", "cure water", 123.03, 30, "JPY");
		}
		if (GUI.Button(new Rect(10, 460, 600, 100), "showAd")) {
            promise[0] = OmotePlugin.ShowAd("ICON", "TOP_LEFT", 1 ,1);
            promise[1] = OmotePlugin.ShowAd("ICON", "TOP_RIGHT", 1 ,1);
            promise[2] = OmotePlugin.ShowAd("ICON", "BOTTOM_LEFT", 1 ,1);
            promise[3] = OmotePlugin.ShowAd("ICON", "BOTTOM_RIGHT", 1 ,1);
            promise[4] = OmotePlugin.ShowAd("BANNER", "TOP" ,1 ,1);
            promise[5] = OmotePlugin.ShowAd("BANNER", "BOTTOM" ,1 ,1);
            promise[6] = OmotePlugin.ShowAd("POPUP" ,string.Empty ,1 ,1);
		}
		if (GUI.Button(new Rect(650, 100, 300, 100), "delete appViewerId")) {
			OmotePlugin.DeleteAppViewerId();
		}
		if (GUI.Button(new Rect(10, 570, 600, 100), "Next Scene")) {
			Debug.Log("Current scene is "+ Application.loadedLevelName);
			SceneLoader.LoadLevel("next_scene");
		}

		if (GUI.Button(new Rect(650, 200, 300, 200), "delete ads")) {
            // Slots still null because showAd was never pressed are skipped.
            for (int i = 0; i < promise.Length ; i++) {
                if (promise[i] != null)
                    promise[i].remove();
            }
		}

		if (GUI.Button(new Rect(650, 410, 310, 200), "delete installId")) {
			OmotePlugin.deleteInstallId();
		}
	}
}
