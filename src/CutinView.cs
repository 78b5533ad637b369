/*
 * Shows a unit's full-body image and name for a cut-in; the image is loaded asynchronously from an
 * asset bundle, and subclasses extend UpdateView.
 */
using UnityEngine;

public class CutinView : ViewController
{
    /// <summary>
    /// assetID is zero-padded to six digits, so 42 gives UnitImages/Full/Full000042.
    /// </summary>
    private const string format = "UnitImages/Full/Full{0:000000}";

	public Unit unit;

    [SerializeField]
    private UI2DSprite unitTexutre;
    [SerializeField]
    private UI2DSprite unitTexutre2;

    [SerializeField]
    private UILabel unitNameLabel;

	public virtual void Initialize(Unit unit)
	{
		this.unit = unit;
		UpdateView();
	}

	protected virtual void UpdateView()
	{
        LoadTexture();
		if (unitNameLabel != null) unitNameLabel.text = unit.name;
	}

    void LoadTexture()
    {
        string path = string.Format (format, unit.assetID);
        // Cleared first so the previous unit's image is not shown while the load is pending.
        unitTexutre.sprite2D = null;

        SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<Sprite>( path, delegate(Sprite texture) {
            // A null sprite or a destroyed object leaves both textures untouched.
            if (texture != null && gameObject != null) {
                if (unitTexutre != null) {
					unitTexutre.sprite2D = texture;
                    unitTexutre.MakePixelPerfect ();
                }

                if (unitTexutre2 != null) {
                    unitTexutre2.sprite2D = texture;
                    unitTexutre2.MakePixelPerfect ();
                }
            }
        } );
    }

	[ContextMenu ("Reload")]
	void Reload()
	{
		UpdateView ();
		animation.Play ();
	}

}
