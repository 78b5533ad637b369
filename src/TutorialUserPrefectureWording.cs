/*
 * On Start, fills a label with a localized tutorial sentence naming the user's prefecture; the
 * user's prefecture id must be set.
 */
using UnityEngine;

public class TutorialUserPrefectureWording : MonoBehaviour
{
  #region SerializeField

  [SerializeField]
  private UILabel label;

  #endregion

  #region MonoBehaviour

  private void Start()
  {
    label.text = Localization.Format(LocalizationKey.Tutorial05First, 
      MstPrefecture.GetUserPrefecture(GameController.Instance.user.mst_prefecture_id.Value));
  }

  #endregion
}
