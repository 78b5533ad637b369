/*
 * Eases a UISlider toward a target clamped to 0..1 by a speed-scaled fraction of the remaining gap
 * each frame; UpdateImmediate snaps it there.
 */
using UnityEngine;

public class SliderTweener : MonoBehaviour
{
    public UISlider slider;
    float mTarget = 1.0f;
    public float speed = 3.0f;

    public float target {
        get { return mTarget; }

        set {
            mTarget = Mathf.Clamp01(value);
        }
    }

    void Update()
    {
        slider.value = Mathf.Lerp(slider.value, target, Time.deltaTime * speed);
    }

    public void UpdateImmediate()
    {
        slider.value = target;
    }
}
