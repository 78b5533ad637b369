/*
 * Shows a character's battle line in one of four speech containers, chosen by whether it is a
 * special-move line and by side, then plays the matching animator trigger; DidDisappear destroys
 * the view and reports to DidDisappearDelegate.
 */
using UnityEngine;

/// <summary>
/// バトル画面でキャラセリフを表示するView制御クラス
/// </summary>
public class UnitSerifView : FollowView
{

    private const string ANIMATION_SERIF_NORMAL_LEFT = "ShowNormalSerif_Left";
    private const string ANIMATION_SERIF_NORMAL_RIGHT = "ShowNormalSerif_Right";
    private const string ANIMATION_SERIF_SPECIAL_LEFT = "ShowSpecialSerif_Left";
    private const string ANIMATION_SERIF_SPECIAL_RIGHT = "ShowSpecialSerif_Right";

    // 通常セリフ表示用コンテナ(左側)
    [SerializeField]
    private GameObject normalSerifContainer_Left;
    // 通常セリフ表示用コンテナ(右側)
    [SerializeField]
    private GameObject normalSerifContainer_Right;
    // 必殺技発動セリフ表示用コンテナ(左側)
    [SerializeField]
    private GameObject specialSerifContainer_Left;
    // 必殺技発動セリフ表示用コンテナ(右側)
    [SerializeField]
    private GameObject specialSerifContainer_Right;

    // 通常セリフ表示用ラベル(左側)
    [SerializeField]
    private UILabel normalSerifLabel_Left;
    // 通常セリフ表示用ラベル(右側)
    [SerializeField]
    private UILabel normalSerifLabel_Right;
    // 必殺技発動セリフ表示用ラベル(左側)
    [SerializeField]
    private UILabel specialSerifLabel_Left;
    // 必殺技発動セリフ表示用ラベル(右側)
    [SerializeField]
    private UILabel specialSerifLabel_Right;

    /// <summary>
    /// Receives one of the four trigger constants above on each Initialize call.
    /// </summary>
    [SerializeField]
    private Animator animator;

    #region Public Methods

    /// <summary>
    /// セリフの初期化を行います。
    /// </summary>
    /// <param name="serifText">セリフテキスト</param>
    /// <param name="leftSide">味方か</param>
    /// <param name="isSpecialSerif">必殺技発動セリフか</param>
    public void Initialize(string serifText, bool leftSide, bool isSpecialSerif)
    {
        // Only the chosen container is activated and its label filled; the other three are left as
        // they are.
        if(isSpecialSerif)
        {
            if (leftSide)
            {
                specialSerifContainer_Left.SetActive(true);
                specialSerifLabel_Left.text = serifText;
                // Each branch fires the trigger matching its container, e.g. a special line on the
                // left side plays ShowSpecialSerif_Left.
                animator.SetTrigger(ANIMATION_SERIF_SPECIAL_LEFT);
            }
            else
            {
                specialSerifContainer_Right.SetActive(true);
                specialSerifLabel_Right.text = serifText;
                animator.SetTrigger(ANIMATION_SERIF_SPECIAL_RIGHT);
            }
        }
        else
        {
            if (leftSide)
            {
                normalSerifContainer_Left.SetActive(true);
                normalSerifLabel_Left.text = serifText;
                animator.SetTrigger(ANIMATION_SERIF_NORMAL_LEFT);
            }
            else
            {
                normalSerifContainer_Right.SetActive(true);
                normalSerifLabel_Right.text = serifText;
                animator.SetTrigger(ANIMATION_SERIF_NORMAL_RIGHT);
            }
        }
    } 

    public override void DidDisappear()
    {
        // Unity defers Destroy to the end of the frame, so the delegate below still receives a
        // live view.
        Destroy(gameObject);

        // The delegate is invoked only when one is assigned, receiving this view.
        if (this.DidDisappearDelegate != null)
        {
            this.DidDisappearDelegate (this);
        }
    }

    #endregion
}
