/*
 * Displays the combo count as a panel that fades in on the first update and pops in scale with
 * each new number; Hide fades it out. isVisible guards Show and Hide so repeated calls don't
 * restart a fade.
 */
using UnityEngine;

public class ComboGauge : MonoBehaviour {
    public bool isVisible{get; private set;}

    [SerializeField]
    private GameObject contents;
    [SerializeField]
    private UILabel numLabel;

    /// <summary>
    /// Starts transparent with zero shown.
    /// </summary>
    public void Start(){
        UIWidget backWidget = contents.GetComponent<UIWidget>();
        backWidget.alpha = 0f;
        SetNumber(0);
    }

    public void UpdateCombo(int combo) {
        Show();
        UpdateNumber (combo);
    }

    public void Show() {
        if (isVisible) return;
        TweenAlpha tween = TweenAlpha.Begin(contents, 0.2f, 1f);
        tween.from = 0f;
        isVisible = true;
    }

    public void Hide() {
        if (!isVisible) return;
        TweenAlpha tween = TweenAlpha.Begin(contents, 0.2f, 0f);
        tween.from = 1f;
        isVisible = false;
    }

    void UpdateNumber(int combo) {
        SetNumber (combo);
        // Each update scales the panel from double size down to normal over 0.2 seconds.
        TweenScale tween = TweenScale.Begin (contents, 0.2f, Vector3.one);
        tween.from = Vector3.one * 2f;
        tween.method = UITweener.Method.EaseOut;
    }

    void SetNumber(int combo) {
        numLabel.text = string.Format ("{0}", combo.ToString());
    }
}
