/*
 * Fills an experience bar with three labels, for current experience, experience needed for the
 * next level and the remainder, plus a slider capped at a full bar. Any reference left unassigned
 * is skipped.
 */
using UnityEngine;

public class ExpBarController : ViewController 
{
    [SerializeField]
    private UISlider expSlider;

    [SerializeField]
    private UILabel expLabel;

    [SerializeField]
    private UILabel needExpLabel;

    [SerializeField]
    private UILabel remainNeedExpLabel;

    public void Initialize(UserCharacterModel userCharacterModel)
    {
        // Gets the character's level progress from MstCharacterLevelUp and passes it to the
        // numeric overload.
        Initialize (MstCharacterLevelUp.LevelGetExp (userCharacterModel), MstCharacterLevelUp.LevelUpNeedExp (userCharacterModel));
    }

    public void Initialize(int exp, int nextLevelNeedExp)
    {
        if (expLabel != null) {
            expLabel.text = exp.ToString ();
        }

        if (needExpLabel != null) {
            needExpLabel.text = nextLevelNeedExp.ToString ();
        }

        if (remainNeedExpLabel != null) {
            remainNeedExpLabel.text = (nextLevelNeedExp - exp).ToString ();
        }

        // The zero requirement is replaced only after the labels are written, so the labels still
        // show 0 while the division never divides by zero. For example, exp 5 then gives a rate of
        // 5, which is shown as a full bar.
        if (nextLevelNeedExp == 0) {
            nextLevelNeedExp = 1;
        }

        var expRate = (float)exp / (float)nextLevelNeedExp;

        if (expSlider != null) {
            // Rates above 1 are capped at 1, and negative rates pass through unchanged.
            expSlider.value = expRate < 1.0f ? expRate : 1.0f;
        }
    }
}
