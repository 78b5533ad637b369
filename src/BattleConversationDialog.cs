/*
 * Shows a battle conversation with up to two portraits, a speaker name and a line typed out one
 * character at a time. Initialize sets up the portraits, hides emoticons, balloons and the arrow,
 * clears the text and asks the owner for a line through OnBattleConversationDialogUpdateSerif. The
 * owner answers by calling UpdateSerif, and Update then reveals characters every charaIntervalSec.
 * At the end of a line the dialog either shows the arrow and waits for a click or asks for the
 * next line at once. Skipping sets isOK, notifies the owner and removes the dialog.
 */
using UnityEngine;
using System;
using System.Text;
using System.Linq;

public class BattleConversationDialog : NavigationView
{
    [SerializeField]
    UIWidget view;
    [SerializeField]
    GameObject skipButton;

    [SerializeField]
    UILabel nameLabel;
    [SerializeField]
    UILabel serifLabel;
    [SerializeField]
    UISprite serifArrow;

    [SerializeField]
    UILabel skipButtonLabel;

    [SerializeField]
    UISprite backGround;

    [SerializeField]
    UI2DSprite leftCharaTexture;
    TweenColor leftCharaTween;
    [SerializeField]
    UISprite[] leftCharaEmoticons;
    [SerializeField]
    UISprite[] leftCharaBalloons;

    [SerializeField]
    UI2DSprite rightCharaTexture;
    TweenColor rightCharaTween;
    [SerializeField]
    UISprite[] rightCharaEmoticons;
    [SerializeField]
    UISprite[] rightCharaBalloons;

    [HideInInspector]
    public bool isOK = false;

    /// <summary>
    /// Time owed toward the next character. Leftover time after a reveal is kept, so the average
    /// rate stays one character per charaIntervalSec.
    /// </summary>
    float dispSec;
    int addCharIndex;
    bool isActive;
    bool isClickDelimiter;

    /// <summary>
    /// 0.025 seconds per character, about 40 characters per second.
    /// </summary>
    [HideInInspector]
    float charaIntervalSec = 0.025f;

    StringBuilder stringBuilder = new StringBuilder();
    string addText  = string.Empty;

    public System.Action<BattleConversationDialog> OnBattleConversationDialogUpdateSerif;
    public System.Action<BattleConversationDialog> OnBattleConversationDialogSkipClicked;

    public BattleConversationDialog Show(Prefab battleConversationDialogPrefab, string name, string serif, string skipString, string[] spriteNames)
    {
        BattleConversationDialog dialog = (BattleConversationDialog)navigationController.InstantiateView(battleConversationDialogPrefab);
        return dialog;
    }

    public void Initialize(
        Sprite leftCharaTexture, float leftCharaPosX, float leftCharaPosY,
        Sprite rightCharaTexture, float rightCharaPosX, float rightCharaPosY)
    {
        if (leftCharaTexture != null) {
            this.leftCharaTexture.sprite2D = leftCharaTexture;
            this.leftCharaTexture.MakePixelPerfect();
            // Only the left portrait's colour is reset to white; the right portrait keeps its
            // prefab colour.
            this.leftCharaTexture.color = Color.white;
            // The tween may be missing. UpdateSerif skips grey-out for a null tween, and it also
            // stays null when no portrait is given.
            leftCharaTween = this.leftCharaTexture.GetComponent<TweenColor>();
            this.leftCharaTexture.cachedTransform.localPosition = new Vector3(leftCharaPosX, leftCharaPosY, 0f);
        } else {
            this.leftCharaTexture.cachedGameObject.SetActive(false);
        }

        if (rightCharaTexture != null) {
            this.rightCharaTexture.sprite2D = rightCharaTexture;
            this.rightCharaTexture.MakePixelPerfect();
            rightCharaTween = this.rightCharaTexture.GetComponent<TweenColor>();
            this.rightCharaTexture.cachedTransform.localPosition = new Vector3(rightCharaPosX, rightCharaPosY, 0f);
        } else {
            this.rightCharaTexture.cachedGameObject.SetActive(false);
        }

        foreach (var emoticon in leftCharaEmoticons) {
            emoticon.cachedGameObject.SetActive(false);
        }
        foreach (var balloon in leftCharaBalloons) {
            balloon.cachedGameObject.SetActive(false);
        }
        foreach (var emoticon in rightCharaEmoticons) {
            emoticon.cachedGameObject.SetActive(false);
        }
        foreach (var balloon in rightCharaBalloons) {
            balloon.cachedGameObject.SetActive(false);
        }
        serifArrow.cachedGameObject.SetActive(false);

        // The text and builder are cleared before the owner is asked for the first line.
        ResetMessage();

        if(OnBattleConversationDialogUpdateSerif != null) {
            OnBattleConversationDialogUpdateSerif(this);
        }
    }

    void ResetMessage()
    {
        dispSec = 0f;
        serifLabel.text = string.Empty;
        nameLabel.text = string.Empty;
        stringBuilder = new StringBuilder();
    }

    void Update()
    {
        if (isActive) {
            dispSec += Time.deltaTime;
            // Reveals as many characters as the accumulated time covers. If a frame brings dispSec
            // to 0.06, two characters are appended and 0.01 carries over.
            if (dispSec > charaIntervalSec) {
                while(isActive && dispSec > charaIntervalSec) {
                    // addText needs at least one character, since an index is read before the
                    // length check.
                    stringBuilder.Append(addText[addCharIndex]);
                    addCharIndex++;
                    dispSec -= charaIntervalSec;
                    serifLabel.text = stringBuilder.ToString();

                    if (addCharIndex >= addText.Length) {
                        isActive = false;
                        // A click-delimited line stops here with the arrow shown and waits for
                        // OnSerifBoxClicked.
                        if (isClickDelimiter) {
                            serifArrow.cachedGameObject.SetActive(true);
                            isActive = false;
                            break;
                        }
                        else if (OnBattleConversationDialogUpdateSerif != null) {
                            OnBattleConversationDialogUpdateSerif(this);
                        }
                        else {
                            // With no owner callback the loop ends; isActive is already false.
                            break;
                        }
                    }      
                }
            }
        }
    }

    public void UpdateSerif(string name, string text, bool isLeftCharaGrayOut, int leftCharaEmoticonID, bool isRightCharaGrayOut, int rightCharaEmoticonID, bool isClickDelimiter)
    {
        nameLabel.text = name;

        if (leftCharaTween != null) {
            leftCharaTween.Play(!isLeftCharaGrayOut);
        }

        if (rightCharaTween != null) {
            rightCharaTween.Play(!isRightCharaGrayOut);
        }

        // An emoticon ID outside the array range, such as -1, hides every emoticon on that side.
        for (int i = 0; i < leftCharaEmoticons.Length; i++) {
            leftCharaEmoticons[i].cachedGameObject.SetActive(i == leftCharaEmoticonID);
        }

        for (int i = 0; i < rightCharaEmoticons.Length; i++) {
            rightCharaEmoticons[i].cachedGameObject.SetActive(i == rightCharaEmoticonID);
        }

        // Only the first balloon is used, shown for any non-negative emoticon ID, so each balloon
        // array needs at least one element.
        leftCharaBalloons[0].cachedGameObject.SetActive(leftCharaEmoticonID >= 0);
        rightCharaBalloons[0].cachedGameObject.SetActive(rightCharaEmoticonID >= 0);

        serifArrow.cachedGameObject.SetActive(false);

        addText = text;
        addCharIndex = 0;
        isActive = true;
        this.isClickDelimiter = isClickDelimiter;

    }

    /// <summary>
    /// While typing, setting dispSec to float.MaxValue makes the next Update reveal the rest of the
    /// line in one frame, because subtracting 0.025 from that value leaves it unchanged. Once the
    /// line is complete, a click clears the text and asks the owner for the next line.
    /// </summary>
    public void OnSerifBoxClicked()
    {
        if (isActive) {
            dispSec = float.MaxValue;
        }
        else {
            ResetMessage();
            if(OnBattleConversationDialogUpdateSerif != null) {
                OnBattleConversationDialogUpdateSerif(this);
            }
        }
    }
        
    public void OnSkipClicked()
    {
        // isOK records the skip for whoever holds the dialog. The owner is notified before Remove.
        isOK = true;
        if (OnBattleConversationDialogSkipClicked != null) {
            OnBattleConversationDialogSkipClicked(this);
        }
        Remove();
    }

    public override void DidDisappear()
    {
        // The callbacks are cleared before the base call, so no owner is notified after the dialog
        // disappears. The GameObject is then destroyed.
        OnBattleConversationDialogSkipClicked = null;
        OnBattleConversationDialogUpdateSerif = null;
        base.DidDisappear();
        Destroy(gameObject);
    }
}
