/*
 * Prefecture choice button. Initialize stores the prefecture and shows its name passed through
 * Localization.Format, and a click hands that same prefecture to onClickPrefectureButton if one is
 * set.
 */
using UnityEngine;

public class TutorialPrefectureButton : ViewController
{
    [SerializeField]
    private UILabel prefectureNameLabel;

    private MstPrefecture prefecture;

    public System.Action<MstPrefecture> onClickPrefectureButton;

    public void Initialize(MstPrefecture prefecture)
    {
        this.prefecture = prefecture;
        prefectureNameLabel.text = Localization.Format(prefecture.name);
    }

    public void OnClickPrefectureButton()
    {
        if(onClickPrefectureButton != null)
        {
            onClickPrefectureButton(prefecture);
        }
    }
}
