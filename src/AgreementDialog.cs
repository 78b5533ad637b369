using UnityEngine;

public class AgreementDialog : NavigationView
{
	public enum ViewContext{
		Tutorial,
		Shop,
	};

	public System.Action		onClickAgreeButton = null;

	[SerializeField]
	private GameObject 			agreementView = null;
	[SerializeField]
	private GameObject 			copyRightView = null;
	[SerializeField]
	private GameObject			waitIconView = null;
	[SerializeField]
	private UILabel				termsOfUseLabel = null;

	private ViewContext	viewContext = ViewContext.Tutorial;

	private string			mainText;

	public void Initialize(ViewContext viewContext)
	{
		this.viewContext = viewContext;
		agreementView.SetActive(viewContext == ViewContext.Tutorial);
		copyRightView.SetActive(viewContext == ViewContext.Shop);

		waitIconView.SetActive(true);

		SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<TextAsset>("Texts/PolicyDescription",(TextAsset asset)=>
		{
			// Unity reports a destroyed object as null, so a load that finishes after the dialog
			// is removed stops here before touching its views.
			if (this == null) {
				return;
			}
			// The wait icon is hidden even when the load yields nothing.
			waitIconView.SetActive(false);
			if (asset != null && !string.IsNullOrEmpty(asset.text)) {
				this.mainText = asset.text;
				// Turns the two-character sequences backslash-r and backslash-t stored in the text
				// into a real newline and tab.
				this.mainText = this.mainText.Replace("\\r", "\n");
				this.mainText = this.mainText.Replace("\\t", "\t");
				if (termsOfUseLabel != null){
					termsOfUseLabel.text = this.mainText;
				}
			}
		});
	}

	public void OnClickBackButton()
	{
		if (viewContext == ViewContext.Shop){
			Remove();
		}
		else{
			agreementView.SetActive(true);
			copyRightView.SetActive(false);
		}
	}

	public void OnClickAgreeButton()
	{
		if (onClickAgreeButton != null){
			onClickAgreeButton();
		}
	}

	public void OnClickDenyButton()
	{
		Remove();
	}

	public void OnClickCopyrightButton()
	{
		agreementView.SetActive(false);
		copyRightView.SetActive(true);
		if (!string.IsNullOrEmpty(this.mainText)) {
			this.mainText = this.mainText.Replace("\\r", "\n");
			this.mainText = this.mainText.Replace("\\t", "\t");
			if (termsOfUseLabel != null){
				termsOfUseLabel.text = this.mainText;
			}
		}
	}
}
