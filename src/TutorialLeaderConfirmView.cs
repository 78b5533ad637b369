/*
 * Confirmation popup for the chosen prefecture and leader character, with its label filled from a
 * localized format. Return calls onReturn and then removes the popup. Yes only calls onYes and
 * leaves removal to that handler.
 */
using UnityEngine;

public class TutorialLeaderConfirmView : NavigationView
{
    [SerializeField] private UILabel contentLabel;
    public System.Action<ViewController> onReturn;
    public System.Action<ViewController> onYes;

    public void Initialize(MstPrefecture selectprefecture, MstCharacter selectCharacter)
    {
        contentLabel.text = Localization.Format(LocalizationKey.TutorialSelectPrefectureAndUnit, selectprefecture.name, selectCharacter.name);
    }

    /// <summary>
    /// Destroys the GameObject once it is hidden, so each popup is used once.
    /// </summary>
    public override void DidDisappear()
    {
        base.DidDisappear();

        Destroy(this.gameObject);
    }

    public void OnClickReturnButton()
    {
        if (onReturn != null)
        {
            onReturn(this);
        }
        Remove();
    }

    public void OnClickYesButton()
    {
        if (onYes != null)
        {
            onYes(this);
        }
    }
}
