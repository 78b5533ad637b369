/*
 * Marks one position in a row of labels. The label at the given zero-based index shows the center
 * text, and every other label shows the normal text. An index outside the array marks none.
 */
using UnityEngine;

public class PositionLabelController : MonoBehaviour
{

    [SerializeField]
    private UILabel[] labels;

    [SerializeField]
    private string POSITION_TEXT = "○";

    [SerializeField]
    private string POSITION_CENTER_TEXT = "●";

    public void UpdateVisual(int nowPosition)
    {

        for (int i = 0; i < labels.Length; i++)
        {
            UILabel nowLabel = labels[i];

            if (nowPosition == i)
            {
                // センターポジション
                nowLabel.text = POSITION_CENTER_TEXT;
            }
            else
            {
                // 通常ポジション
                nowLabel.text = POSITION_TEXT;
            }
        }
    }
}
