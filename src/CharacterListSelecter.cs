/*
 * Takes over an existing list of icon slots and attaches tap and long-press handlers supplied by
 * the caller to every slot; Initialize has to run first, because SetIconSlotDelegate walks the
 * stored list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 単純な処理をするための一時的なキャラクター一覧クラス
/// ただ並びを変えるだけ、キャラアイコンを出すだけなら、CharacterListController。
/// 何かそれ以上の事をしたい場合は、こちらをご利用ください。
/// </summary>
public class CharacterListSelecter : MonoBehaviour
{
  public List<CharacterIconSlot> iconSlots = new List<CharacterIconSlot>();

  public void Initialize(List<CharacterIconSlot> iconSlotList)
  {
    iconSlots = iconSlotList;
  }

  public void SetIconSlotDelegate(Action<CharacterIconSlot> onTapDelegate = null, Action<CharacterIconSlot> onPressDelegate = null)
  {
    for (int i = 0; i < iconSlots.Count; i++)
    {
      if (onTapDelegate != null)
      {
        iconSlots[i].onTap = onTapDelegate;
        // The tap handler is replaced rather than added to, and every tap then also marks its slot
        // selected after the caller's handler has run.
        iconSlots[i].onTap += (slot) =>
        {
          slot.isSelected = true;
        };
      }
      if (onPressDelegate != null)
      {
        iconSlots[i].onLongPress = onPressDelegate;
      }
    }
  }

}
