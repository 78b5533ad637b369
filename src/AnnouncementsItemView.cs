/*
 * Shows one announcement row: Initialize stores the model, turns on only the badge widget whose
 * type matches, and fills the title and start-date labels. A button calls OnClickItem, which hands
 * the stored model to whatever onClickItem the owner assigned. The owner can point drag input at
 * its scroll view through the write-only scrollView property.
 */
using System;
using UnityEngine;

public class AnnouncementsItemView : ViewController
{
    [SerializeField]
    UIWidget eventView;
    [SerializeField]
    UIWidget noticeView;
    [SerializeField]
    UIWidget apologyView;
    [SerializeField]
    UIWidget giftView;
    [SerializeField]
    UIWidget importantView;
    [SerializeField]
    UIWidget campaignView;
    [SerializeField]
    UIWidget gachaView;
    [SerializeField]
    UISprite typeImage;
    [SerializeField]
    UILabel titleLabel;
    [SerializeField]
    UILabel dateLabel;

    /// <summary>
    /// Silently ignored when this object has no UIDragScrollView.
    /// </summary>
    public UIScrollView scrollView
    {
        set 
        {
            UIDragScrollView dragScrollView = GetComponent<UIDragScrollView>();
            if (dragScrollView != null)
            {
                dragScrollView.scrollView = value;
            }
        }
    }

    public Action<UserAnnouncementsModel> onClickItem;

    private UserAnnouncementsModel announcementModel;

    public void Initialize(UserAnnouncementsModel model)
    {
        announcementModel = model;

        // A type_id matching none of the seven cases leaves every badge widget hidden.
        var type = (UserAnnouncementsModel.AnnoucementType)announcementModel.type_id;

        importantView.gameObject.SetActive(type == UserAnnouncementsModel.AnnoucementType.IMPORTANT);
        eventView.gameObject.SetActive(type == UserAnnouncementsModel.AnnoucementType.EVENT);
        noticeView.gameObject.SetActive(type == UserAnnouncementsModel.AnnoucementType.NOTICE);
        apologyView.gameObject.SetActive(type == UserAnnouncementsModel.AnnoucementType.APOLOGY);
        giftView.gameObject.SetActive(type == UserAnnouncementsModel.AnnoucementType.GIFT);
        campaignView.gameObject.SetActive(type == UserAnnouncementsModel.AnnoucementType.CAMPAIGN);
        gachaView.gameObject.SetActive(type == UserAnnouncementsModel.AnnoucementType.GACHA);

        titleLabel.text = announcementModel.title;
        // A missing start time clears the label instead of leaving text from an earlier Initialize
        // call on this item.
        if (announcementModel.start_at.HasValue)
        {
            // Zero-padded year/month/day with a 24-hour time and no seconds.
            dateLabel.text = announcementModel.start_at.Value.ToString("yyyy/MM/dd HH:mm");
        }

        else
        {
            dateLabel.text = string.Empty;
        }
    }

    // ボタンにアタッチ
    public void OnClickItem()
    {
        // Does nothing when no handler is assigned; the model passed is null if Initialize was
        // never called.
        if (onClickItem != null)
        {
            onClickItem(announcementModel);
        }
    }
}
