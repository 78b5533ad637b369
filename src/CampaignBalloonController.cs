/*
 * Shows campaign text on a balloon label, chosen by the serialized size. Small shows one fixed
 * localized text, medium shows a localized text for the kind at the front of the queue, and large
 * shows that campaign's own message plus a remaining-days note. Callers enqueue kinds and then
 * call UpdateLabel, and DispNextKind rotates the queue so repeated calls cycle through the kinds
 * in enqueue order. Show and Hide only toggle the GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CampaignBalloonController : MonoBehaviour
{
    [SerializeField] private Size size;
    [SerializeField] private UILabel label;
    /// <summary>
    /// The queue is rotated rather than drained: its front entry is the kind being displayed, and
    /// no entry is ever removed, so a kind enqueued twice appears twice in the cycle.
    /// </summary>
    private Queue<CampaignUtil.CampaignKind> campaignKindQueue = new Queue<CampaignUtil.CampaignKind>();

    public enum Size
    {
        Small,
        Midium,
        Large
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Enqueue(CampaignUtil.CampaignKind kind)
    {
        campaignKindQueue.Enqueue(kind);
    }

    /// <summary>
    /// Medium and large sizes Peek the queue, so at least one kind must be enqueued before this
    /// call, because Peek on an empty queue throws; small ignores the queue.
    /// </summary>
    public void UpdateLabel()
    {
        switch (size)
        {
            case Size.Small:
                UpdateLabelForSmall();
                break;
            case Size.Midium:
                UpdateLabelForMidium(campaignKindQueue.Peek());
                break;
            case Size.Large:
                UpdateLabelForLarge(campaignKindQueue.Peek());
                break;
            default:
                break;
        }
    }

    private void UpdateLabelForSmall()
    {
        label.text = Localization.Get(LocalizationKey.CampaignTextSmall);
    }

    private void UpdateLabelForMidium(CampaignUtil.CampaignKind kind)
    {
        switch (kind)
        {
            case CampaignUtil.CampaignKind.ActionPointDown:
                label.text = Localization.Get(LocalizationKey.CampaignTextMidiumActionPointDown);
                break;
            case CampaignUtil.CampaignKind.CompositionGreatSuccess:
                label.text = Localization.Get(LocalizationKey.CampaignTextMidiumCompositionGreatSuccess);
                break;
            case CampaignUtil.CampaignKind.DiamondAppend:
                label.text = Localization.Get(LocalizationKey.CampaignTextMidiumDiamondAppend);
                break;
            case CampaignUtil.CampaignKind.SpecialSkillLevelRateUp:
                label.text = Localization.Get(LocalizationKey.CampaignTextMidiumSpecialSkillLevelRateUp);
                break;
            case CampaignUtil.CampaignKind.DailyEventOpen:
                label.text = Localization.Get(LocalizationKey.CampaignTextMidiumDailyEventOpen);
                break;
            case CampaignUtil.CampaignKind.FriendPointUpSoloStageHelper:
            case CampaignUtil.CampaignKind.FriendPointUpSoloRingHelper:
            case CampaignUtil.CampaignKind.FriendPointUpMultiStageGuest:
            case CampaignUtil.CampaignKind.FriendPointUpMultiRingGuest:
                label.text = Localization.Get(LocalizationKey.CampaignTextMidiumFriendPointUp);
                break;
            // Kinds not listed here leave the previous label text unchanged.
            default:
                // 通常はありえない
                break;
        }
    }

    private void UpdateLabelForLarge(CampaignUtil.CampaignKind kind)
    {
        var campaign = CampaignUtil.GetCampaignByKind(kind);
        var message = campaign.campaign_message;
        if (campaign.stop_at != null)
        {
            // The int cast truncates toward zero, so 2.7 days left gives 2. Anything under one
            // day, including a stop time already passed, gives 0 or less and gets the last-day
            // text.
            int restDays = (int)(campaign.stop_at.Value - System.DateTime.Now).TotalDays;
            if (restDays > 0)
            {
                message += string.Format(Localization.Get(LocalizationKey.CampaignTextAddLestDays), restDays);
            }
            else
            {
                message += Localization.Get(LocalizationKey.CampaignTextAddLastDay);
            }
        }
        label.text = message;
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void DispNextKind()
    {
        // With zero or one kind there is nothing to rotate, so the label is not refreshed either.
        if (campaignKindQueue.Count <= 1)
        {
            return; // 次が無い
        }
        var activeKind = campaignKindQueue.Dequeue();
        campaignKindQueue.Enqueue(activeKind);

        UpdateLabel();
    }
}
