/*
 * Shows a damage or heal number digit by digit on a set of labels while following a world target
 * as a FollowView. Setting number writes the digits, hooks Adjustment to the table's reposition
 * callback and fires the animator trigger for numberType, so numberType must be set before number.
 * DidDisappear destroys the object.
 */
using UnityEngine;

/// <summary>
/// ダメージ/回復数値・回数の表示
/// </summary>
public class NumberView : FollowView
{
    #region 変数宣言

    private const float ADJUST_X = -8f;

    private const float ADJUST_Y = -2f;

    /// <summary>
    /// Font size given to the leading character in Adjustment.
    /// </summary>
    private const int MAX_SIZE = 75;

// 数値ラベル
    [SerializeField]
    private UITable labelTable;

    /// <summary>
    /// 数値ラベルの配列
    /// </summary>
    [SerializeField]
    private UILabel[] numberLabel;

    /// <summary>
    ///　使用する数値ラベルの配列
    /// </summary>
    private UILabel[] usingLabels;


    // 色関連
    [SerializeField]
    private Color damageColor;

    [SerializeField]
    private Color healColor;

    /// <summary>
    /// 表示回数
    /// </summary>
    private int mNumber = 0;

    /// <summary>
    /// Numberの用途
    /// </summary>
    private NumberType mNumberType;

    // Animatorコンポーネント
    private Animator numberAnimator = null;

    // 文字数
    private int strLength = 0;

    // 数値の表示タイプ
    public enum NumberType
    {
        Damage_Normal,
        Damage_Advantage,
        Damage_DisAdvantage,
        Heal
    }

    #endregion

    #region プロパティ
    /// <summary>数値</summary>
    public int number {
        get {
            return mNumber;
        }
        set {
            mNumber = value;
            // 数値を表示
            ShowNumber(mNumber);
        } 
    }

    /// <summary>NumberのView用途</summary>
    public NumberType numberType {
        get {
            return mNumberType;
        }
        set {
            mNumberType = value;
        }
    }

    #endregion

    #region メソッド
    #region　オーバーライド　

    /// <summary>
    /// Viewが破棄の時の処理
    /// </summary>
    public override void DidDisappear()
    {
        // Unity defers Destroy to the end of the frame, so base.DidDisappear still runs on a live
        // object.
        Destroy(gameObject);
        base.DidDisappear();
    }

    #endregion

    /// <summary>
    /// 数値を表示
    /// </summary>
    /// <param name="_number">数値</param>
    private void ShowNumber(int _number)
    {
        numberAnimator = GetComponent<Animator>();

        string numText = _number.ToString();
        strLength = numText.Length;

        for (int i = 0;i<numberLabel.Length;i++) {
            if (i < strLength) {
                // Labels are filled from the last character backwards: for 345, label 0 gets "5",
                // label 1 "4", label 2 "3", and the rest are emptied; a minus sign counts as a
                // character.
                numberLabel [i].text = numText.Substring (strLength - 1 - i, 1);
            } else {
                numberLabel [i].text = string.Empty;
            }
        }

        // UITableの配置処理は全てのGameObjectの有効化後にするため、配置処理の後に実行される関数を設定しておきます
        labelTable.onReposition = this.Adjustment;

        // 色更新
        UpdateNumberColor();
    }

    /// <summary>
    /// UITableの配置処理後、微調整を行います
    /// </summary>
    private void Adjustment()
    {
        // 大きさ
        numberLabel [strLength - 1].fontSize = MAX_SIZE;
        // X,Yの位置をシフト
        Vector3 localPos = numberLabel[strLength - 1].transform.localPosition;
        // For 345, strLength is 3, so label 2 holding "3" gets size 75 and is shifted 8 units left
        // and 2 down in local space after the table has laid out the labels.
        localPos.x -= 8;
        localPos.y -= 2;
        numberLabel [strLength - 1].transform.localPosition = localPos;
    }

    /// <summary>
    /// 数値カラー、アニメーション更新
    /// </summary>
    void UpdateNumberColor()
    {
        // The trigger is chosen from mNumberType at the moment number is set; changing numberType
        // later does not fire it again.
        switch (mNumberType) {
        case NumberType.Damage_Normal:
            numberAnimator.SetTrigger ("Damage_Normal");
            break;
        case NumberType.Damage_Advantage:
            numberAnimator.SetTrigger ("Damage_Advantage");
            break;
        case NumberType.Damage_DisAdvantage:
            numberAnimator.SetTrigger ("Damage_Disadvantage");
            break;
        case NumberType.Heal:
            numberAnimator.SetTrigger ("Cure");
            break;
        }
    }
    #endregion
}
