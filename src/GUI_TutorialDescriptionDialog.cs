/*
 * Shows tutorial description images in a dialog with a one-step or a two-step layout. Initialize
 * picks the layout and starts loading an image whose asset name comes from the TutorialTextureList
 * extension. The static LoadTutorialTexture coroutine fetches the image through AssetBundleManager
 * and passes it to UpdateEventBannar. The modeCount field is set before each load starts and
 * decides which UITexture receives the image. OnClickNextButton moves from the two-step layout to
 * the one-step layout with the first image.
 */
using System;
using System.Collections;
using UnityEngine;

internal static class TutorialTextureListExt
{
    /// <summary>
    /// Uses the enum's int value as an index into a fixed table of eight asset names. A value of 1
    /// gives BattleDescription_SpecialSkill, and any value outside 0 to 7 throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static string GetTextureName(this TutorialTextureList textureList)
    {
        string[] textureNameList = new string[]
        {
            "BattleDescription_Attack",
            "BattleDescription_SpecialSkill",
            "BattleDescription_Combo_Stop",
            "BattleDescription_CastleGate",
            "Description_UnitPositionEdit",
            "Description_PartyEdit",
            "Description_UnitComposition",
            "Description_UnitEvolution",
        };

        return textureNameList[(int)textureList];
    }
}

public class TutorialDescriptionDialog : NavigationView
{
    public enum StepViewMode
    {
        One = 0,
        Multiple = 1,
    }

    private enum LoadState
    {
        Default = 0,
        Loading = 1,
        Loaded = 2,
    }

    [SerializeField] private GameObject oneStepView;
    [SerializeField] private UITexture oneViewTexture;

    [SerializeField] private GameObject multipleStepView;
    [SerializeField] private UITexture multipleViewTexture;

    private TutorialTextureList[] textureNames;

    public System.Action onClickOKButton;
    public System.Action<int> onClickNextButton;

    /// <summary>
    /// A value of 1 sends loaded textures to oneViewTexture, and any other value sends them to
    /// multipleViewTexture.
    /// </summary>
    private int modeCount = 1;

    private UnityEngine.Texture descriptionTexture;

    /// <summary>
    /// One mode shows textureUrls[0]. Multiple mode shows textureUrls[1] first, so it needs at
    /// least two entries or no image is loaded. A null or short array loads nothing.
    /// </summary>
    public void Initialize(StepViewMode viewMode, TutorialTextureList[] textureUrls)
    {
        this.textureNames = textureUrls;

        if (viewMode == StepViewMode.One)
        {
            if (textureUrls != null && textureUrls.Length > 0)
            {
                StartCoroutine(LoadTutorialTexture(TutorialTextureListExt.GetTextureName(textureUrls[0]), (tex) =>
                { 
                    UpdateEventBannar (tex);
                }));
            }
        }
        else
        {
            // Set before the load starts because the completion callback reads modeCount to pick
            // its target. That callback can run inside StartCoroutine itself if the loader answers
            // at once.
            modeCount = 2;

            if (textureUrls != null && textureUrls.Length > 1)
            {
                StartCoroutine(LoadTutorialTexture(TutorialTextureListExt.GetTextureName(textureUrls[1]), (tex) =>
                {
                    UpdateEventBannar(tex);
                }));
            }
        }

        if (viewMode == StepViewMode.One)
        {
            oneStepView.SetActive(true);
            multipleStepView.SetActive(false);
        }
        else
        {
            oneStepView.SetActive(false);
            multipleStepView.SetActive(true);
        }
    }

    public void OnClickOKButton()
    {
        if (onClickOKButton != null)
        {
            onClickOKButton();
        }

        Remove();
    }
    
    /// <summary>
    /// Switches to the one-step layout and shows the first image. modeCount is reset to 1 before
    /// the load so the image lands in oneViewTexture.
    /// </summary>
    public void OnClickNextButton()
    {
        oneStepView.SetActive(true);
        multipleStepView.SetActive(false);
        modeCount = 1;

        if (textureNames != null && textureNames.Length > 0)
        {
            StartCoroutine(LoadTutorialTexture(TutorialTextureListExt.GetTextureName(textureNames[0]), (tex) =>
            {
                UpdateEventBannar(tex);
            }));
        }
    }
    
    private void UpdateEventBannar(Texture tex)
    {
        descriptionTexture = tex;
        
        if (modeCount == 1)
        {
            oneViewTexture.mainTexture = descriptionTexture;
        }
        else
        {
            multipleViewTexture.mainTexture = descriptionTexture;
        }
    }

    /// <summary>
    /// Builds the path under TutorialImages, so Description_PartyEdit becomes
    /// TutorialImages/Description_PartyEdit, then yields each frame until the loader's callback
    /// sets Loaded. A missing asset is logged and pauses the editor via Debug.Break. The state is
    /// still set to Loaded, so onComplete receives null instead of the coroutine waiting forever.
    /// </summary>
    public static IEnumerator LoadTutorialTexture(string textureName, System.Action<UnityEngine.Texture> onComplete)
    {
        LoadState stateLoadBannar = LoadState.Default;
        UnityEngine.Texture tex = null;

        stateLoadBannar = LoadState.Loading;
        string path = "TutorialImages/" + textureName;

        SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<UnityEngine.Texture>(path, (t) =>
        {
            if (t == null)
            {
                Debug.LogError("Bannar : assetNotfoud : " + path);
                Debug.Break();
            }
            stateLoadBannar = LoadState.Loaded;

            tex = t;
        }
        );

        while (stateLoadBannar != LoadState.Loaded)
        {
            yield return 0;
        }

        if (onComplete != null)
        {
            if (tex != null)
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
