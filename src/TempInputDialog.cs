/*
 * An input dialog with a message label and a text box. Generate instantiates the shared prefab,
 * sets the message and a covering collider mode, and shows it. The host, client and close buttons
 * pass the dialog to their callbacks so the caller can read GetInputText. Only close also removes
 * the dialog, and once it has disappeared its game object is destroyed.
 */
using UnityEngine;

public class TempInputDialog : NavigationView 
{
	[SerializeField] private UILabel	contentLabel;
	[SerializeField] private UIInput	textBox;
	[SerializeField] private Transform	closeButton;
	
	[SerializeField] private string _content;

	#pragma warning disable 0649		//宣言してるけどずっとnullやから警告でてまうから消した

	public System.Action<ViewController>	onHost;
	public System.Action<ViewController>	onClient;
	public System.Action<ViewController>	onClose;

	#pragma warning restore 0649
	
	public string content
	{
		get { return _content; }
		// Assigning content refreshes the label at once, so SetViewContent already updates it
		// before Generate calls UpdateVisual.
		set { _content = value; UpdateVisual(); }
	}

	public static TempInputDialog Generate(UINavigationController navigationController, string contentText)
	{
		var dialog = navigationController.InstantiateView(SingletonMonoBehaviour<SharedPrefabCommon>.Instance.GetTempInputDialogPrefab()) as TempInputDialog;
		
		dialog.SetViewContent(contentText);
		dialog.UpdateVisual();
		dialog.Show();

		return dialog;
	}

	private void SetViewContent(string contentText)
	{
		content = contentText;
		viewColliderMode = ViewColliderMode.CollisionCover;
	}

	void UpdateVisual()
	{
		contentLabel.text = content;
	}

	public string GetInputText()
	{
		return textBox.value;
	}
	
	public void SetText(string text)
	{
		textBox.value = text;
	}
	
	public override void DidDisappear()
	{
		base.DidDisappear();
		
		Destroy(gameObject);
	}

	public void OnClickHostButton()
	{
		if (onHost != null) 
		{
			onHost(this);
		}
	}

	public void OnClickClientButton()
	{
		if (onClient != null) 
		{
			onClient(this);
		}
	}

	public void OnClickCloseButton()
	{
		if (onClose != null) 
		{
			onClose(this);
		}

		Remove();
	}
}
