/*
 * Shows a character's five stats as numbers and as animated bars: a base bar and a bonus bar drawn
 * after it. Assigning characterModel redraws all five, with HP scaled against 15000, the others
 * against 5000, over a bar width of 530. Each base bar tweens from zero to its width, and only
 * when that tween ends does the bonus bar appear and tween out from the base bar's end.
 */
using UnityEngine;
using System;

public class CharacterStatusBarController : ViewController
{
  [SerializeField]
  private UILabel hpLabel;
  [SerializeField]
  private UILabel hpPlusLabel;
  [SerializeField]
  private UISprite hpGage;
  [SerializeField]
  private UISprite hpPlusGage;

  [SerializeField]
  private UILabel attackLabel;
  [SerializeField]
  private UILabel attackPlusLabel;
  [SerializeField]
  private UISprite attackGage;
  [SerializeField]
  private UISprite attackPlusGage;

  [SerializeField]
  private UILabel castleAttackLabel;
  [SerializeField]
  private UILabel castleAttackPlusLabel;
  [SerializeField]
  private UISprite castleAttackGage;
  [SerializeField]
  private UISprite castleAttackPlusGage;

  [SerializeField]
  private UILabel defenseLabel;
  [SerializeField]
  private UILabel defensePlusLabel;
  [SerializeField]
  private UISprite defenseGage;
  [SerializeField]
  private UISprite defensePlusGage;

  [SerializeField]
  private UILabel moveLabel;
  [SerializeField]
  private UILabel movePlusLabel;
  [SerializeField]
  private UISprite moveGage;
  [SerializeField]
  private UISprite movePlusGage;

  private UserCharacterModel _characterModel;

  private const float MAX_WIDTH_HP_PARAM = 15000;
  private const float MAX_WIDTH_PARAM = 5000;

  private const float GAGE_MAX_WIDTH = 530;
  private const float GAGE_MIN_WIDTH = 28;

  public UserCharacterModel characterModel
  {
    get { return _characterModel; }
    set
    {
      _characterModel = value;
      UpdateView();
    }
  }

  private void UpdateView()
  {
    SetStatus(hpLabel, hpPlusLabel, hpGage, hpPlusGage, characterModel.hp, characterModel.hp_plus, MAX_WIDTH_HP_PARAM);
    SetStatus(attackLabel, attackPlusLabel, attackGage, attackPlusGage, characterModel.attack, characterModel.attack_plus);
    SetStatus(castleAttackLabel, castleAttackPlusLabel, castleAttackGage, castleAttackPlusGage, characterModel.castle_attack, characterModel.castle_attack_plus);
    SetStatus(defenseLabel, defensePlusLabel, defenseGage, defensePlusGage, characterModel.defense, characterModel.defense_plus);
    SetStatus(moveLabel, movePlusLabel, moveGage, movePlusGage, characterModel.move, characterModel.move_plus);
  }

  private void SetStatus(UILabel label, UILabel plusLabel, UISprite gage, UISprite plusGage, int value, int plusValue, float maxWidth = MAX_WIDTH_PARAM)
  {
    if (label != null)
    {
      label.text = value.ToString();
    }
    if (plusLabel != null)
    {
      if (plusValue > 0)
      {
        plusLabel.text = "+" + plusValue.ToString();
      }
      else
      {
        // A bonus of zero or less hides the label instead of showing "+0".
        plusLabel.gameObject.SetActive(false);
      }
    }

    // Converts a stat to a width: maxWidth/530 is the stat per width unit, the 28-unit minimum is
    // added, and the result is rounded up. E.g. attack 1234 on the 5000 scale gives
    // 1234/(5000/530) ≈ 130.8, plus 28 is 158.8, so the width is 159; a stat of 0 still gets 28.
    float percentage = maxWidth / GAGE_MAX_WIDTH;
    int width = (int)Math.Ceiling(GAGE_MIN_WIDTH + (value / percentage));
    int plusWidth = (int)Math.Ceiling(GAGE_MIN_WIDTH + (plusValue / percentage));

    if (gage != null)
    {
      // Clearing the anchors stops NGUI's anchoring from setting the size, which would work
      // against the tweened width.
      gage.leftAnchor.target = null;
      gage.rightAnchor.target = null;
      gage.topAnchor.target = null;
      gage.bottomAnchor.target = null;

      gage.SetDimensions(0, gage.height);
      TweenWidth tweenWidth = TweenWidth.Begin(gage, 0.1f, width);
      tweenWidth.from = 0;
      tweenWidth.method = UITweener.Method.EaseOut;

      if (plusGage != null)
      {
        plusGage.leftAnchor.target = null;
        plusGage.rightAnchor.target = null;
        plusGage.topAnchor.target = null;
        plusGage.bottomAnchor.target = null;

        Vector3 pos = plusGage.transform.localPosition;
        // Places the bonus bar at the base bar's x plus its final width, shifted back by the
        // minimum width.
        pos.x = gage.transform.localPosition.x + width - GAGE_MIN_WIDTH;
        plusGage.transform.localPosition = pos;

        plusGage.SetDimensions(0, plusGage.height);
        plusGage.gameObject.SetActive(false);
        // EventDelegate.Set replaces any earlier finish callback, so repeated updates do not stack
        // bonus tweens.
        EventDelegate.Set(tweenWidth.onFinished, () =>
          {
            plusGage.gameObject.SetActive(true);

            TweenWidth tweenPlusWidth = TweenWidth.Begin(plusGage, 0.1f, plusWidth);
            tweenPlusWidth.from = 0;
            tweenPlusWidth.method = UITweener.Method.EaseOut;
          }
        );
      }
    }
  }
}
