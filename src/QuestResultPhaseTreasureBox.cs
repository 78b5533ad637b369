/*
 * Runs the treasure-box step of a quest result. Initialize must come first: it stores the rewards
 * and hides the view. StartView then shows the view with a blank label, and each OnTap opens the
 * next reward in list order. Zeni goes to the onUpdateZeni listener, while items and characters
 * only change the label. A character that is new or carries a soul resonance opens a view through
 * the GUI controller, and isShowingCharacter blocks taps until that view's close callback clears
 * it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クエストリザルト内 宝箱部: each tap opens the next box. Zeni is added to the total through
/// onUpdateZeni; a new character or a soul resonance plays its view, and taps wait until it closes.
/// </summary>
[System.Serializable]
public class QuestResultPhaseTreasureBox
{
    [SerializeField] private GameObject treasureBoxView;    // フェーズ中の表示
    [SerializeField] private UILabel rewardLabel;           // 開けた宝箱の中身

    /// <summary>
    /// (zeni added, skip the count-up)
    /// </summary>
    public Action<int, bool> onUpdateZeni;

    private ResultSceneGUIController guiController;
    private List<TreasureBoxRewardModel> rewards;
    private int openedCount;
    private bool isShowingCharacter;

    public void Initialize(ResultSceneGUIController _guiController, List<TreasureBoxRewardModel> _rewards)
    {
        guiController = _guiController;
        // A null list becomes empty, so ExistTreasureBox gives false and the first tap already
        // reports every box open.
        rewards = _rewards ?? new List<TreasureBoxRewardModel>();
        openedCount = 0;
        if (treasureBoxView != null) treasureBoxView.SetActive(false);
    }

    public bool ExistTreasureBox()
    {
        return rewards.Count > 0;
    }

    public void StartView()
    {
        if (treasureBoxView != null) treasureBoxView.SetActive(true);
        if (rewardLabel != null) rewardLabel.text = string.Empty;
    }

    /// <summary>
    /// True once every box is open.
    /// </summary>
    public bool OnTap()
    {
        if (isShowingCharacter) return false;
        // Example with two rewards: the first two taps open rewards[0] and rewards[1] and return
        // false, and the third tap returns true; openedCount never passes rewards.Count.
        if (openedCount >= rewards.Count) return true;
        Open(rewards[openedCount++]);
        return false;
    }

    private void Open(TreasureBoxRewardModel reward)
    {
        switch (reward.treasureType)
        {
        case TreasureType.Zeni:
            SetRewardText(reward.zeni.ToString());
            // false means the listener plays the count-up rather than skipping it.
            if (onUpdateZeni != null) onUpdateZeni(reward.zeni, false);
            break;
        case TreasureType.Item:
            // A missing master record leaves the label blank instead of throwing.
            SetRewardText(reward.mstItem != null ? reward.mstItem.name + " x" + reward.item_count : string.Empty);
            break;
        case TreasureType.Character:
            SetRewardText(reward.mstCharacter != null ? reward.mstCharacter.name : string.Empty);
            ShowCharacter(reward);
            break;
        }
    }

    private void SetRewardText(string text)
    {
        if (rewardLabel != null) rewardLabel.text = text;
    }

    private void ShowCharacter(TreasureBoxRewardModel reward)
    {
        // Both views share this callback, so closing either one lets taps through again.
        Action<ViewController> onClosed = vc => { isShowingCharacter = false; };
        // A soul resonance wins over new_character; a character reward with neither only sets the
        // label.
        if (reward.soul_resonance != null)
        {
            isShowingCharacter = true;
            GameController.Instance.SetSoulResonanceList(new List<SoulResonanceModel> { reward.soul_resonance });
            guiController.ShowSoulResonanceAnimationView(vc => {
                (vc as SoulResonanceAnimationView).Initialize(GameController.Instance.GetNextSoulResonance(), SoulResonanceAnimationView.SceneContext.Result, guiController);
            }, onClosed);
        }
        else if (reward.new_character)
        {
            isShowingCharacter = true;
            // Uses the player's own copy when the id resolves; otherwise one is built from the
            // master character so the view still has a character to show.
            var character = reward.user_character_id.HasValue ? GameController.Instance.user.FindCharacterByID(reward.user_character_id.Value) : null;
            if (character == null) character = UserCharacterModel.CreateCharacterForMstCharacter(reward.mstCharacter);
            guiController.ShowUnitGetView(vc => {
                (vc as UnitGetView).Initialize(character, UnitGetView.ViewType.QuestResult);
            }, onClosed);
        }
    }

    public void EndView()
    {
        if (treasureBoxView != null) treasureBoxView.SetActive(false);
    }
}
