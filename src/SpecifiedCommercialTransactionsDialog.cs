/*
 * Shows a text panel loaded from an asset bundle: Initialize shows a wait icon, loads the text,
 * turns escaped "\r" and "\t" sequences into a real newline and tab, and fills the label.
 */
using UnityEngine;

public class SpecifiedCommercialTransactionsDialog : NavigationView
{
    [SerializeField] UILabel tradeLowLabel;
    [SerializeField] GameObject waitIconView;
	public SpecifiedCommercialTransactionsDialog()
	{
	}

    public void Initialize()
    {
        waitIconView.SetActive(true);
        AssetBundleManager.Instance.Load<TextAsset>("Texts/TOSDescription", (asset) =>
        {
            waitIconView.SetActive(false);
            // A null or empty asset leaves the label unchanged, though the wait icon is still
            // hidden.
            if (asset != null && !string.IsNullOrEmpty(asset.text))
            {
                string tosText = asset.text;
                
                // テキスト中の改行・タブをデコード
                tosText = tosText.Replace( "\\r", "\n" );
                tosText = tosText.Replace( "\\t", "\t" );
                tradeLowLabel.text = tosText;
            }
        });
    }

    public void OnClickBackButton()
    {
        Remove();
    }
}
