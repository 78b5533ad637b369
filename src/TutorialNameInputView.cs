/*
 * Player-name step of the tutorial, built on TutorialSlideShowView. Start shows the user's
 * prefecture icon and hooks up input validation. OK checks the trimmed name locally and then saves
 * it with checkpoint 4, and a successful save advances the slideshow. The sheets in
 * subSlideSheetWidgets are then stepped through by OnClickSubNextButton, and passing the last one
 * advances the slideshow again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialNameInputView : TutorialSlideShowView
{
    /// <summary>
    /// Names longer than this after trimming are rejected before any server call: 9 characters pass
    /// and 10 do not.
    /// </summary>
    private static readonly int PLAYER_NAME_MAX_LENGTH = 9;

    [SerializeField] private UILabel prefectureNameLabel;
    [SerializeField] private UISprite prefectureIconSprite;
    [SerializeField] private UISprite[] areaBackgroundSprites;
    [SerializeField] private UIInput playerNameInput;
    [SerializeField] private UILabel errorLabel;

    [SerializeField] private UIWidget[] subSlideSheetWidgets;

    private int subCurrentWidgetIndex;

    /// <summary>
    /// Returns null once the index passes the last sheet, which OnClickSubNextButton uses as its
    /// end signal.
    /// </summary>
    private UIWidget subCurrentWidget
    {
        get
        {
            if (subCurrentWidgetIndex < subSlideSheetWidgets.Length)
            {
                return subSlideSheetWidgets[subCurrentWidgetIndex];
            }
            else
            {
                return null;
            }
        }
    }

    public void OnClickOKButton()
    {
        processInputPlayerName();
    }

    protected override void OnEnterTutorial(TutorialEvent tutorialEvent)
    {

    }

    protected override void OnExitTutorial(TutorialEvent tutorialEvent)
    {
    }

    /// <summary>
    /// prefectureIconPosition, prefectureIconSlotPrefab and guiController are inherited from
    /// TutorialSlideShowView. Typed input is filtered through InputValidationUtil.Validate.
    /// </summary>
    private void Start()
    {
        TutorialPrefectureIconSlot prefectureIconSlot = InstantiateView(prefectureIconPosition.gameObject, prefectureIconSlotPrefab) as TutorialPrefectureIconSlot;
        ViewController.SetAnchorsToWidget(prefectureIconPosition, prefectureIconSlot.gameObject);
        prefectureIconSlot.Initialize(SingletonMonoBehaviour<GameController>.Instance.user.mstPrefecture);

        playerNameInput.onValidate = InputValidationUtil.Validate;
    }

    /// <summary>
    /// Trims first, so a name made only of spaces counts as empty. Each local failure shows a
    /// message in errorLabel and stops, while a valid name hides the label and starts the save.
    /// </summary>
    private void processInputPlayerName()
    {
        string inputPlayerName = playerNameInput.value.Trim();
        if (string.IsNullOrEmpty(inputPlayerName))
        {
            this.errorLabel.gameObject.SetActive(true);
            this.errorLabel.text = Localization.Format(LocalizationKey.TutorialPlayerNameEmpty);
            return;
        }

        if (inputPlayerName.Length > PLAYER_NAME_MAX_LENGTH)
        {
            this.errorLabel.gameObject.SetActive(true);
            this.errorLabel.text = Localization.Format(LocalizationKey.TutorialPlayerNameIncorrect);
            return;
        }

        this.errorLabel.gameObject.SetActive(false);

        StartCoroutine(CallUpdateTutorialStatusAPI(inputPlayerName));
    }
    
    private IEnumerator CallUpdateTutorialStatusAPI(string inputPlayerName)
    {
        var isFinished = false;
        ZaldeTia.HTTP errorResponse = null;

        SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(gameObject);

        UserTutorialStatusModel.Update(TutorialManager.TutorialState.CHECK_POINT_4, null, null, inputPlayerName,
        (result) =>
        {
            isFinished = true;
        },
        (error) =>
        {
            isFinished = true;
            errorResponse = error;

            return false;
        });

        while (!isFinished)
        {
            yield return 0;
        }

        SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(gameObject);

        // Any server error also marks the name as incorrect. A 409 reply carries a JSON error body
        // whose message is shown as is; other failures show the generic unknown-error message.
        if (errorResponse != null)
        {
            this.errorLabel.gameObject.SetActive(true);
            this.errorLabel.text = Localization.Format(LocalizationKey.TutorialPlayerNameIncorrect);
            if (errorResponse.response.StatusCode == 409)
            {
                ZaldeTia.HTTP.Error error = Newtonsoft.Json.JsonConvert.DeserializeObject<ZaldeTia.HTTP.Error>(errorResponse.response.DataAsText);
                ShowErrorDialog(error.error.message);
            }
            else
            {
                ShowErrorDialog(Localization.Format(LocalizationKey.ErrorMessageUnknown));
            }
        }
        else
        {
            // Advances the slideshow, then restarts the sub-sheet sequence at its first sheet.
            OnNextWidget();

            subCurrentWidgetIndex = 0;
        }
    }

    /// <summary>
    /// Hides the current sheet, then moves on. With three sheets, the call from index 2 finds no
    /// sheet at 3 and advances the slideshow instead of showing one.
    /// </summary>
    public void OnClickSubNextButton()
    {
        this.subCurrentWidget.gameObject.SetActive(false);
        subCurrentWidgetIndex++;
        if (this.subCurrentWidget == null)
        {
            OnNextWidget();
            return;
        }
        this.subCurrentWidget.gameObject.SetActive(true);
    }

    private void ShowErrorDialog(string message)
    {
        ConfirmDialog.Generate(guiController.navigationController,
            Localization.Format(LocalizationKey.ErrorTitle), message,
            ConfirmDialog.ButtonStyle.Ok, false);
    }
}
