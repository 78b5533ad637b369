/*
 * Dialog that forwards the end of its play animation to the optional onFinishedAnimation callback
 * and does nothing when it is unset.
 */
using System;

using UnityEngine;

/// <summary>
/// ステージクリアダイアログ
/// </summary>
public class StageClearDialog : ViewController
{
    public Action onFinishedAnimation;

    /// <summary>
    /// 再生アニメ終了コールバック
    /// </summary>
    public void OnFinishedAnimation()
    {
        if (onFinishedAnimation != null) {
            onFinishedAnimation();
        }
    }
}
