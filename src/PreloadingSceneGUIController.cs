/*
 * Adapts the loading overlay for the preloading scene. Progress starts from zero, and a
 * PreloadingManager singleton is wired to Register, to Progress and to a load of the Menu scene.
 * The label adds loaded/registered counts once any work is registered. OnEnable is left empty, so
 * tips are not refreshed on enable.
 */
using UnityEngine;

/// <summary>
/// プリロードシーンの画面制御クラス
/// </summary>
public class PreloadingSceneGUIController : NowLoadingGUIController
{
    [SerializeField] UIWidget downloadCountWidget;

    // Viewプロパティ --------------------------------------------
    protected override float initialRate { get { return 0.0f; } }

    // Viewイベントハンドラ --------------------------------------
    protected override void Start()
    {
        if (SingletonMonoBehaviour<PreloadingManager>.Instance == null)
        {
            // Start refuses to continue without the manager, because nothing else feeds Register
            // or Progress in this scene.
            throw new UnityException("Preloading Scene need PreloadingManager Instance");
        }

        SingletonMonoBehaviour<PreloadingManager>.Instance
            .Initialize(Register,
                        () => Progress(),
                        () => SceneLoader.LoadLevel("Menu"));

        UpdateVisual();
    }

    protected override void OnEnable()
    {
    }

    protected override void UpdateVisual()
    {
        if (GetRegistedCount() < 1)
        {
            message = string.Empty;
        }
        else
        {
            message = string.Format("{0}% ({1}/{2})",
                (int) (loadedRate * 100), GetLoadedCount(), GetRegistedCount());
        }

        loadingSliderValue = loadedRate;
    }
}
