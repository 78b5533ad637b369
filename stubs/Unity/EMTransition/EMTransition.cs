// Stand-in for the EMTransition screen-transition component: draws nothing; a played transition lasts `duration` seconds of frame time, then sends OnTransitionComplete to its object.
using UnityEngine;

public class EMTransition : MonoBehaviour
{
    public float duration = 0.5f;

    public bool flipped { get; private set; }
    public bool isPlaying { get; private set; }
    float elapsed;

    public void SetFlipCurve()
    {
        flipped = !flipped;
    }

    public void Play()
    {
        isPlaying = true;
        elapsed = 0f;
    }

    void Update()
    {
        if (!isPlaying) return;
        elapsed += Time.deltaTime;
        if (elapsed < duration) return;
        isPlaying = false;
        SendMessage("OnTransitionComplete", SendMessageOptions.DontRequireReceiver);
    }
}
