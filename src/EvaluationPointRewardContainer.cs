/*
 * Turns an array of rewards into cells in a table and then resizes its own widget to fit them.
 * Item and character rewards each get their own cell, while zeni, diamond and friend point rewards
 * are summed and shown as one cell per currency. Each reward is matched on the first non-null
 * field, checked in the order item, character, zeni, diamond, friend point. Any other fields on
 * that reward are ignored. The height is computed only after the table has been repositioned.
 */
using UnityEngine;

public class EvaluationPointRewardContainer : ViewController {

    /// <summary>
    /// Fixed extra height added to the summed child heights when the container widget is resized.
    /// </summary>
    private const int PADDING_HEIGHT = 24;

    [SerializeField]
    private Prefab itemConfirmCellPrefab;

    [SerializeField]
    private UITable table;

    [SerializeField]
    private UISprite bg;

    public void Initialize(EvaluationPointReward[] rewards)
    {
        // Running totals for the currencies. A currency cell is created only if its total ends up
        // above zero.
        int zeni = 0;
        int diamond = 0;
        int friend = 0;

        // A reward with none of the checked fields set creates no cell and adds to no total.
        foreach (EvaluationPointReward reward in rewards)
        {
            //アイテム
            if (reward.mst_item_id != null)
            {
                ItemConfirmCell evaluationRewardCell = (ItemConfirmCell)InstantiateView(table.gameObject, itemConfirmCellPrefab.gameObject);

                // A null count counts as 1. A count of exactly 1 uses the overload without a count
                // argument, and any other value passes the count through.
                int count = 1;
                if (reward.count != null)
                {
                    count = (int)reward.count;
                }
                if (count == 1)
                {
                    evaluationRewardCell.SetMstItem(MstItem.FindByID((int)reward.mst_item_id));
                }
                else {
                    evaluationRewardCell.SetMstItem(MstItem.FindByID((int)reward.mst_item_id), count);
                }
                //characterイメージ
            }
            else if (reward.mst_character_id != null)
            {
                ItemConfirmCell evaluationRewardCell = (ItemConfirmCell)InstantiateView(table.gameObject, itemConfirmCellPrefab.gameObject);

                int count = 1;
                if (reward.count != null)
                {
                    count = (int)reward.count;
                }
                if (count == 1)
                {
                    evaluationRewardCell.SetMstCharacter(MstCharacter.FindByID((int)reward.mst_character_id));
                }
                else {
                    evaluationRewardCell.SetMstCharacter(MstCharacter.FindByID((int)reward.mst_character_id), count);
                }
                //zeni
            }
            else if (reward.zeni != null)
            {
                // Currency rewards are summed rather than shown one by one, so rewards of 100 and
                // 50 zeni give a single cell showing 150.
                zeni += (int)reward.zeni;
                //diamond
            }
            else if (reward.diamond != null)
            {
                diamond += (int)reward.diamond;
                //friend_point
            }
            else if (reward.friend_point != null)
            {
                friend += (int)reward.friend_point;
            }
        }


        // Currency cells are instantiated after every item and character cell, in the order zeni,
        // diamond, friend point.
        if (zeni > 0)
        {
            ItemConfirmCell evaluationRewardCell = (ItemConfirmCell)InstantiateView(table.gameObject, itemConfirmCellPrefab.gameObject);
            evaluationRewardCell.SetZeni(zeni);
        }

        if (diamond > 0)
        {
            ItemConfirmCell evaluationRewardCell = (ItemConfirmCell)InstantiateView(table.gameObject, itemConfirmCellPrefab.gameObject);
            evaluationRewardCell.SetDiamond(diamond);
        }

        if (friend > 0)
        {
            ItemConfirmCell evaluationRewardCell = (ItemConfirmCell)InstantiateView(table.gameObject, itemConfirmCellPrefab.gameObject);
            evaluationRewardCell.SetFriendPoint(friend);
        }

        // Lay out the children before measuring them, so the height loop sees the final set of
        // cells.
        table.Reposition();

        float adjustHeight = 0;
        // Each child adds its widget height, if it has one, plus twice padding.y. For example, two
        // 80-high cells with padding.y 4 give 176, and 200 after PADDING_HEIGHT.
        foreach (Transform child in table.GetChildList())
        {
            UIWidget childWidget = child.gameObject.GetComponent<UIWidget>();
            if (childWidget != null)
            {
                adjustHeight += childWidget.height;
            }
            adjustHeight += (table.padding.y * 2);
        }

        UIWidget widget = this.GetComponent<UIWidget>();
        // Only the height changes. The width is kept as it is.
        widget.SetDimensions(widget.width, (int)adjustHeight + PADDING_HEIGHT);
    }
}
