/*
 * Toggles a dialog between two panels so that exactly one is active, showing the message box panel
 * at start and switching by button; closing destroys the dialog.
 */
using UnityEngine;

public class MessageBoxDialogController : NavigationView {
	[SerializeField] GameObject MessageBoxView;
	[SerializeField] GameObject MessageReceivedBoxView;

	// Use this for initialization
	void Start () {
		ChangeGiftTopPanel (true);
	}

	public void OnTapMessageReceivedButton(){
		ChangeGiftTopPanel (false);
	}

	public void OnTapMessageButton(){
		ChangeGiftTopPanel (true);
	}
	
	public void OnTapCloseButton(){
		Destroy (gameObject);
	}

	void ChangeGiftTopPanel(bool giftTop){
		MessageBoxView.SetActive (giftTop);
		MessageReceivedBoxView.SetActive (!giftTop);
	}

}
