/*
 * A level-up popup that shows the new level and calls Remove either on tap or 8 seconds after
 * Initialize.
 */
using UnityEngine;
using System.Collections;

public class LevelupResultDialog : NavigationView
{
    /// <summary>
    /// This is the time in seconds from Initialize until the coroutine calls Remove.
    /// </summary>
    private readonly float LEVEL_UP_ANIMATION_TIMING = 8.0f;

    [SerializeField] UILabel levelNumLabel;

    public void Initialize(int currentLevel)
    {
        levelNumLabel.text = currentLevel.ToString();
        StartCoroutine(WaitingForAnimationEnd());
    }

    public void OnTapView()
    {
        Remove();
    }

    /// <summary>
    /// アニメーションが終わったタイミングで閉じる
    /// ※アニメーションのイベント、繰り返し回数指定方法不明のため
    /// </summary>
    IEnumerator WaitingForAnimationEnd()
    {
        yield return new WaitForSeconds(LEVEL_UP_ANIMATION_TIMING);
        Remove();
    }
}
