/*
 * Animates a unit with a six-frame loop cut from one sprite sheet. On Awake, the renderer's
 * starting sprite texture is split into two rows of 120-pixel frames: a back row and a front row.
 * A coroutine started on enable shows the next frame every 0.1 seconds. It picks the row by
 * useBackSprite and mirrors the sprite by turning it 180 degrees about Y when turnHorizonSprite is
 * false. The Set methods only change these two flags, and the coroutine applies the change on its
 * next tick.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitSpriteAnimation : MonoBehaviour {
    [SerializeField]
    bool useBackSprite;

    [SerializeField]
    bool turnHorizonSprite;

    SpriteRenderer currentRenderer;

    [SerializeField]
    Sprite originalSprite;

    Sprite[] foreSprites;
    Sprite[] backSprites;

    int currentIndex;

    static readonly int unitPixel = 120;
    static readonly int patternNum = 6;

    public void SetUpLeftSprite()
    {
        useBackSprite = true;
        turnHorizonSprite = true;
    }

    public void SetUpRightSprite()
    {
        useBackSprite = true;
        turnHorizonSprite = false;
    }

    public void SetDownLeftSprite()
    {
        useBackSprite = false;
        turnHorizonSprite = false;
    }

    public void SetDownRightSprite()
    {
        useBackSprite = false;
        turnHorizonSprite = true;
    }

    //-------------------------------------------------------------------------
    #region unity messages

    void Awake()
    {
        Initialize();
    }

    void OnEnable()
    {
        StartCoroutine(AnimationRoutine());
    }

    #endregion

    //-------------------------------------------------------------------------
    #region methods

    private void Initialize()
    {
        currentRenderer = this.gameObject.GetComponent<SpriteRenderer>();
        originalSprite = currentRenderer.sprite;

        foreSprites = CreatePatterSprites(originalSprite, false);
        backSprites = CreatePatterSprites(originalSprite, true);
    }

    private static Sprite[] CreatePatterSprites(Sprite original, bool isBack)
    {
        var sprites = new List<Sprite>();

        for (int i = 0; i < patternNum; i++)
        {
            // Back frames come from y 0 and front frames from y 120. Frame i starts at x = i *
            // 120, so frame 3 covers x 360 to 480.
            Rect r = new Rect(i * unitPixel, isBack ? 0 : unitPixel, unitPixel, unitPixel);
            Vector2 pivot;
            pivot = new Vector2();
            // The pivot is the middle of the frame shifted by the centre of the original sprite's
            // bounds.
            pivot.x = 0.5f - original.bounds.center.x;
            pivot.y = 0.5f - original.bounds.center.y;

            // With 120 pixels per unit, each 120-pixel frame is one world unit wide.
            var sprite = Sprite.Create(original.texture, r, pivot, unitPixel);

            sprites.Add(sprite);
        }

        return sprites.ToArray();
    }

    private IEnumerator AnimationRoutine()
    {
        // The loop exits once the component has been destroyed.
        while (this != null)
        {
            if (useBackSprite)
            {
                currentRenderer.sprite = backSprites[currentIndex];
            }
            else
            {
                currentRenderer.sprite = foreSprites[currentIndex];
            }

            // true leaves the identity rotation. false turns the object 180 degrees about Y, which
            // shows the sprite mirrored.
            if (turnHorizonSprite)
            {
                transform.localRotation = Quaternion.Euler(0, 0f, 0f);
            }
            else
            {
                transform.localRotation = Quaternion.Euler(0, 180f, 0f);
            }

            currentIndex++;
            // The index wraps after the last frame. After frame 5, the increment gives 6, and (6 +
            // 6) % 6 = 0.
            currentIndex = (currentIndex + patternNum) % patternNum;

            yield return new WaitForSeconds(0.1f);
        }
    }

    public void Clear()
    {
        // Clear restarts at the first front frame with no mirroring, which is the same pose that
        // SetDownRightSprite selects.
        currentIndex = 0;

        useBackSprite = false;
        turnHorizonSprite = true;
        currentRenderer.sprite = foreSprites[currentIndex];
        transform.localRotation = Quaternion.Euler(0, 0f, 0f);
    }

    #endregion
}
