/*
 * Tutorial leader-selection screen. Initialize shows the chosen prefecture's icon and a horizontal
 * list of the region's starter characters, rotated so that prefecture's characters come first. The
 * swipe buttons and the center-on-child callback keep currentCharacterIndex, the info labels and
 * the arrows in step, and all of them assume the icons sit CHARACTER_LIST_SCROLL_VIEW_WIDTH apart.
 * OK opens a confirm view. Its Yes saves checkpoint 1 if needed, reloads the user, characters and
 * parties, completes one tutorial step and closes the confirm view. Back and Return go to
 * prefecture selection, and the tutorial exit moves on to the selection-complete slideshow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialLeaderSelectView : NavigationView
{
    [SerializeField]
    private GameObject prefectureIconContainer;
    [SerializeField]
    private Prefab prefectureIconSlotPrefab;
    [SerializeField]
    private UILabel characterAreaNameLabel;
    [SerializeField]
    private UILabel characterNameLabel;
    [SerializeField]
    private RarityGauge characterRarityGauge;
    [SerializeField]
    private TypeIcon characterTypeIcon;
    [SerializeField]
    private GameObject characterListContainer;
    [SerializeField]
    private Prefab characterIconPrefab;
    [SerializeField]
    private UICenterOnChild characterListCenterOnChild;
    [SerializeField]
    private UIScrollView characterListScrollView;
    [SerializeField]
    private GameObject frickArrow_Left;
    [SerializeField]
    private GameObject frickArrow_Right;

    /// <summary>
    /// Treated as the spacing between neighbouring character icons. Index i sits at x = i * 500 in
    /// the list, and the scroll view is moved to x = -i * 500 to show it.
    /// </summary>
    private readonly int CHARACTER_LIST_SCROLL_VIEW_WIDTH = 500;

    private MstCharacter[] initialCharacters;
    private TutorialSceneGUIController guiController;
    /// <summary>
    /// Index into initialCharacters of the shown character. It starts at 0, which after the
    /// rotation is the first character of the chosen prefecture.
    /// </summary>
    private int currentCharacterIndex;
    private MstPrefecture selectPrefecture;
    private MstPrefectureRegion selectRegion;

    public void Initialize(TutorialSceneGUIController guiController, MstPrefecture selectPrefecture, MstPrefectureRegion selectRegion)
    {
        this.guiController = guiController;
        this.selectPrefecture = selectPrefecture;
        this.selectRegion = selectRegion;

        // If the prefab lacks a TutorialPrefectureIconSlot component, the new child is destroyed
        // rather than left blank.
        GameObject prefectureIconSlot = NGUITools.AddChild(prefectureIconContainer, prefectureIconSlotPrefab.gameObject);
        TutorialPrefectureIconSlot prefectureIcon = prefectureIconSlot.GetComponent<TutorialPrefectureIconSlot>();
        if (prefectureIcon != null)
        {
            prefectureIcon.Initialize(selectPrefecture);
        }
        else
        {
            Destroy(prefectureIconSlot);
        }

        // Rotates the list so it starts at the first character of the chosen prefecture. For
        // example, [A,B,C,D] with C matching becomes [C,D,A,B]. If nothing matches, every
        // character stays in previousCharacters and the list is unchanged.
        initialCharacters = MstCharacter.TutorialInitialCharactersByRegionID(selectPrefecture.mst_prefecture_region_id);

        List<MstCharacter> previousCharacters = new List<MstCharacter>();
        List<MstCharacter> afterCharacters = new List<MstCharacter>();
        int afterStartIndex = initialCharacters.Length;
        for (int i = 0; i < initialCharacters.Length; i++)
        {
            if(selectPrefecture.id == initialCharacters[i].mst_prefecture_id)
            {
                afterStartIndex = i;
                break;
            }

            previousCharacters.Add(initialCharacters[i]);
        }
        for (int i = afterStartIndex; i < initialCharacters.Length; i++)
        {
            afterCharacters.Add(initialCharacters[i]);
        }

        afterCharacters.AddRange(previousCharacters);
        initialCharacters = afterCharacters.ToArray();

        // One icon is added per character in rotated order, so child positions match indexes into
        // initialCharacters. Each sprite is activated and made pixel-perfect only when its full
        // icon has loaded.
        foreach (MstCharacter character in initialCharacters)
        {

            GameObject characterIconObject = NGUITools.AddChild(characterListContainer, characterIconPrefab.gameObject);
            UI2DSprite uiTexture = characterIconObject.GetComponentInChildren<UI2DSprite>();
            StartCoroutine(character.LoadFullIcon((fullIcon) =>
            {
                uiTexture.gameObject.SetActive(true);
                uiTexture.sprite2D = fullIcon;
                uiTexture.MakePixelPerfect();
            }));
        }
        
        // Lets drag-and-snap in the scroll view update the selection through OnSelectingCharacter.
        characterListCenterOnChild.onCenter = OnSelectingCharacter;
    }

    /// <summary>
    /// Shows the confirm view for the current character. Return goes back to prefecture selection
    /// and removes this view. Yes checks the index and runs the save-and-reload chain, whose
    /// callback removes the confirm view when the chain ends.
    /// </summary>
    public void OnClickOKButton()
    {
        var confirmView = guiController.ShowTutorialLeaderConfirmView(selectPrefecture, initialCharacters[currentCharacterIndex]);
        confirmView.onReturn = (vc) => 
        {
            ShowTutorialView(TutorialViewList.PrefectureSelect);
            Remove();
        };
        confirmView.onYes = (vc) =>
        {
            // Rejects an index outside the list before any server call uses it.
            if (currentCharacterIndex < 0 || currentCharacterIndex >= initialCharacters.Length)
            {
                throw new UnityException("Tutorial Character Selection is wrong");
            }

            System.Action callBack = () =>
            {
                vc.Remove();
            };

            // Only a player still at CHECK_POINT_0 saves checkpoint 1. Others only reload their data, so
            // tapping the button again does not save twice.
            if (SingletonMonoBehaviour<GameController>.Instance.user.tutorialState == TutorialManager.TutorialState.CHECK_POINT_0)
            {
                StartCoroutine(CallUpdateTutorialStatusAPI(callBack));
            }
            else
            {
                StartCoroutine(CallReloadUserInformationAPI(callBack));
            }
        };
    }

    public void OnClickBackButton()
    {
        ShowTutorialView(TutorialViewList.PrefectureSelect);
        Remove();
    }

    /// <summary>
    /// Does nothing at the first character. Otherwise it steps back one, for example from 3 to 2,
    /// and springs the list to x = -1000 at the center-on-child spring strength. The left arrow
    /// hides once index 0 is reached.
    /// </summary>
    public void OnClickSwipeLeftButton()
    {
        if (currentCharacterIndex <= 0)
        {
            return;
        }

        currentCharacterIndex--;
        UpdateCharacterInformation(initialCharacters[currentCharacterIndex]);
        SpringPanel.Begin(characterListScrollView.gameObject,
            new Vector3(currentCharacterIndex * CHARACTER_LIST_SCROLL_VIEW_WIDTH * -1, characterListScrollView.transform.localPosition.y, 0),
            characterListCenterOnChild.springStrength);

        if (currentCharacterIndex <= 0)
        {
            frickArrow_Left.SetActive(false);
            frickArrow_Right.SetActive(true);
        }
        else
        {
            frickArrow_Left.SetActive(true);
            frickArrow_Right.SetActive(true);
        }
    }

    /// <summary>
    /// Mirror of the left swipe: it does nothing at the last index, so with a single character it
    /// never moves.
    /// </summary>
    public void OnClickSwipeRightButton()
    {
        if (currentCharacterIndex >= initialCharacters.Length - 1)
        {
            return;
        }

        currentCharacterIndex++;
        UpdateCharacterInformation(initialCharacters[currentCharacterIndex]);
        SpringPanel.Begin(characterListScrollView.gameObject,
            new Vector3(currentCharacterIndex * CHARACTER_LIST_SCROLL_VIEW_WIDTH * -1, characterListScrollView.transform.localPosition.y, 0),
            characterListCenterOnChild.springStrength);

        if (currentCharacterIndex >= initialCharacters.Length - 1)
        {
            frickArrow_Left.SetActive(true);
            frickArrow_Right.SetActive(false);
        }
        else
        {
            frickArrow_Left.SetActive(true);
            frickArrow_Right.SetActive(true);
        }
    }

    /// <summary>
    /// Derives the index from the centered icon's x position by integer truncation, so x = 1000
    /// gives 1000 / 500 = 2. Index 0 is checked before the last index, so the left arrow is hidden
    /// whenever the first icon is centered.
    /// </summary>
    private void OnSelectingCharacter(GameObject centerObject)
    {
        currentCharacterIndex = (int)(centerObject.transform.localPosition.x / CHARACTER_LIST_SCROLL_VIEW_WIDTH);
        UpdateCharacterInformation(initialCharacters[currentCharacterIndex]);

        if (currentCharacterIndex == 0)
        {
            frickArrow_Left.SetActive(false);
            frickArrow_Right.SetActive(true);
        }
        else if (currentCharacterIndex == initialCharacters.Length - 1)
        {
            frickArrow_Left.SetActive(true);
            frickArrow_Right.SetActive(false);
        }
        else
        {
            frickArrow_Left.SetActive(true);
            frickArrow_Right.SetActive(true);
        }
    }

    private void OnEnterTutorial(TutorialEvent tutorialEvent)
    {

    }

    /// <summary>
    /// Leaving this step moves to the selection-complete slideshow and removes this view.
    /// </summary>
    private void OnExitTutorial(TutorialEvent tutorialEvent)
    {
        ShowTutorialView(TutorialViewList.SelectionComplete);
        Remove();
    }

    /// <summary>
    /// Opens the next view full screen and initializes it by kind. The selection-complete slideshow
    /// gets TutorialManager.OnTutorialBattleStart as its callback, and prefecture selection gets
    /// the stored region. Any other kind is shown without initialization. The new view becomes
    /// current and is destroyed when it disappears.
    /// </summary>
    private void ShowTutorialView(TutorialViewList nextView)
    {
        guiController.ShowTutorialView(nextView, (view) =>
        {
            if (nextView == TutorialViewList.SelectionComplete)
            {
                var slideShowView = view as TutorialSlideShowView;
                slideShowView.Initialize(guiController, SingletonMonoBehaviour<TutorialManager>.Instance.OnTutorialBattleStart);
            }
            else if (nextView == TutorialViewList.PrefectureSelect)
            {
                var tutorialPrefectureSelectView = view as TutorialPrefectureSelectView;
                tutorialPrefectureSelectView.Initialize(guiController, selectRegion);
            }

            this.guiController.currentView = view;

            view.DidDisappearDelegate = (vc) =>
            {
                Destroy(vc.gameObject);
            };

        }, SceneGUIController.AnchorMode.FullScreen);
    }

    /// <summary>
    /// Fills the labels from master data: the prefecture name by the character's prefecture ID, the
    /// type icon by type ID, and the rarity gauge from the star count.
    /// </summary>
    private void UpdateCharacterInformation(MstCharacter character)
    {
        characterNameLabel.text = character.name;
        characterAreaNameLabel.text = MstPrefecture.FindByID(character.mst_prefecture_id).name;
        characterTypeIcon.mstCharacterType = MstCharacterType.FindByID(character.mst_character_type_id);
        characterRarityGauge.gaugeValue = character.mstCharacterRare.star;
    }

    /// <summary>
    /// Saves checkpoint 1 with the current character's ID and the prefecture ID, holding the
    /// operation lock until the reply. On error the unknown-error dialog is shown and onComplete is
    /// not passed on. On success the local tutorial_status_id is set to CHECK_POINT_1 before the
    /// reload chain runs with onComplete.
    /// </summary>
    private IEnumerator CallUpdateTutorialStatusAPI(System.Action onComplete)
    {
        var isFinished = false;
        var isError = false;

        SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);

        UserTutorialStatusModel.Update(TutorialManager.TutorialState.CHECK_POINT_1, initialCharacters[currentCharacterIndex].id, selectPrefecture.id, null, 
        (_) =>
        {
            isFinished = true;
        }, 
        (error) =>
        {
            isFinished = true;
            isError = true;

            return false;
        });

        // Both callbacks set isFinished, so the loop ends on success and on failure.
        while (!isFinished)
        {
            yield return 0;
        }

        SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);

        if(isError)
        {
            ShowErrorDialog(Localization.Format(LocalizationKey.ErrorMessageUnknown));
        }
        else
        {
            SingletonMonoBehaviour<GameController>.Instance.user.tutorial_status_id = (int?)TutorialManager.TutorialState.CHECK_POINT_1;
            StartCoroutine(CallReloadUserInformationAPI(onComplete));
        }
    }

    /// <summary>
    /// Reloads the user, then the characters, then the parties, one after another under the
    /// operation lock. A character reload error releases the lock, shows a communication error,
    /// calls onComplete and stops, leaving the parties unloaded and the step not completed.
    /// </summary>
    private IEnumerator CallReloadUserInformationAPI(System.Action onComplete)
    {
        bool isUserReloadFinished = false;
        bool isUserCharactersReloadFinished = false;
        bool isUserPartiesReloadFinished = false;
        bool isError = false;

        SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);

        // The user reload takes no error callback, so this wait ends only when the reload reports
        // completion.
        SingletonMonoBehaviour<GameController>.Instance.user.Reload(() => 
        {
            isUserReloadFinished = true;
        });
        while(!isUserReloadFinished)
        {
            yield return 0;
        }

        SingletonMonoBehaviour<GameController>.Instance.user.ReloadUserCharacters((models) =>
        {
            isUserCharactersReloadFinished = true;
        }, (_) =>
        {
            isError = true;

            return false;
        });
        while (!isUserCharactersReloadFinished)
        {
            if (isError)
            {
                SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);
                ShowErrorDialog(Localization.Format(LocalizationKey.ErrorMessageCommunication));
                if (onComplete != null)
                {
                    onComplete();
                }
                yield break;
            }
            yield return 0;
        }

        // A null party list keeps the current parties. An error still ends the wait but marks
        // isError.
        UserPartyModel.ShowOwn((userParties) =>
        {
            if (userParties != null)
            {
                SingletonMonoBehaviour<GameController>.Instance.user.parties = userParties;
            }
            isUserPartiesReloadFinished = true;
        }, () => 
        {
            isUserPartiesReloadFinished = true;
            isError = true;
        });

        while (!isUserPartiesReloadFinished)
        {
            yield return 0;
        }

        SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);

        // One tutorial step is completed only when every reload succeeded, but onComplete runs
        // either way.
        if (isError)
        {
            ShowErrorDialog(Localization.Format(LocalizationKey.ErrorMessageCommunication));
        }
        else
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.CompleteOneTutorialStep();
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Error popup with a single OK button on the GUI controller's navigation controller.
    /// </summary>
    private void ShowErrorDialog(string message)
    {
        ConfirmDialog.Generate(guiController.navigationController,
            Localization.Format(LocalizationKey.ErrorTitle), message,
            ConfirmDialog.ButtonStyle.Ok, false);
    }
}
