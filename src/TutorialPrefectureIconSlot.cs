/*
 * Shows one prefecture's name, region frame and icon by activating a single sprite in each array
 * and hiding the rest.
 */
using UnityEngine;

public class TutorialPrefectureIconSlot : ViewController
{
    [SerializeField]
    private UILabel prefectureNameLabel;
    [SerializeField]
    private UISprite[] prefectureFrameSprites;
    [SerializeField]
    private UISprite[] prefectureIcons;

    /// <summary>
    /// Both IDs are 1-based: region ID 3 activates frame index 2, and prefecture ID 5 activates
    /// icon index 4. A null prefecture returns at once and leaves the slot as it was.
    /// </summary>
    public void Initialize(MstPrefecture mstPrefecture)
    {
        if (mstPrefecture == null)
        {
            return;
        }

        this.prefectureNameLabel.text = mstPrefecture.name;

        for (int i = 0; i < prefectureFrameSprites.Length; i++)
        {
            if (i == mstPrefecture.mst_prefecture_region_id - 1)
            {
                prefectureFrameSprites[i].gameObject.SetActive(true);
            }
            else
            {
                prefectureFrameSprites[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < prefectureIcons.Length; i++)
        {
            if (i == mstPrefecture.id - 1)
            {
                prefectureIcons[i].gameObject.SetActive(true);
            }
            else
            {
                prefectureIcons[i].gameObject.SetActive(false);
            }
        }
    }
}
