/*
 * Tutorial gacha screen. Initialize builds a TutorialGachaItemView under gachaItemParent and a
 * TutorialPrefectureIconSlot anchored to prefectureIconPosition, which shows the user's
 * prefecture.
 */
using UnityEngine;

public class TutorialGachaView : NavigationView
{
    [SerializeField] private GameObject gachaItemParent;
    [SerializeField] private UIWidget prefectureIconPosition;

    [SerializeField] private Prefab prefectureIconSlotPrefab;
    [SerializeField] private Prefab gachaItemViewPrefab;

    public void Initialize()
    {
        SetupGachaItemView();

        TutorialPrefectureIconSlot prefectureIconSlot = InstantiateView(prefectureIconPosition.gameObject, prefectureIconSlotPrefab) as TutorialPrefectureIconSlot;
        ViewController.SetAnchorsToWidget(prefectureIconPosition, prefectureIconSlot.gameObject);
        prefectureIconSlot.Initialize(SingletonMonoBehaviour<GameController>.Instance.user.mstPrefecture);
    }

    private void SetupGachaItemView()
    {
        // The item view sets up its own banner and draw handling in its Initialize.
        var tutorialGachaItemView = InstantiateView(gachaItemParent, gachaItemViewPrefab.gameObject) as TutorialGachaItemView;
        tutorialGachaItemView.Initialize();
    }

    private void OnEnterTutorial(TutorialEvent tutorialEvent)
    {

    }

    private void OnExitTutorial(TutorialEvent tutorialEvent)
    {

    }
}
