/*
 * Collects battle actions into time-grouped batches and shows them as stacked columns, with one
 * list per side. Enqueue drops repeats within the newest batch and opens a new batch once 0.1
 * seconds pass without an enqueue. FixedUpdate starts ColumnDispRoutine for the oldest batch
 * whenever no routine is running. The routine spawns one column per dispIntervalSec and trims each
 * side to dispCount. When the batch is used up, it starts every batch column's hide timer, and
 * columns report back through OnColumnDispEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleActionDispView : MonoBehaviour
{
    [SerializeField]
    private int dispPadding = 30;
    [SerializeField]
    private int dispCount = 10;

    [SerializeField]
    private Transform ownColumnRoot;
    [SerializeField]
    private Transform ownColumnContainer;
    [SerializeField]
    private Transform enemyColumnRoot;
    [SerializeField]
    private Transform enemyColumnContainer;

    [SerializeField]
    private GameObject ownColumnPrefab;
    [SerializeField]
    private GameObject enemyColumnPrefab;

    [SerializeField]
    private float dispIntervalSec = 0.1f;
    [SerializeField]
    private float dispSec = 1f;
    /// <summary>
    /// Each enqueue extends the current batch's deadline by this much. Enqueues at 0, 0.05 and 0.12
    /// seconds share one batch, since the deadline moves to 0.1, 0.15 and then 0.22; an enqueue at
    /// 0.3 opens a new batch.
    /// </summary>
    private float sameEventTime = 0.1f;

    /// <summary>
    /// True while ColumnDispRoutine runs; it keeps FixedUpdate from starting a second routine on
    /// the same batch.
    /// </summary>
    private bool disp = false;
    private Vector3 initialColumnPos;
    private float nextColumnShowTime;
    private float sameQueueLimitTime;
    /// <summary>
    /// Batches in arrival order. Index 0 is the one being shown and the last one receives new data.
    /// A queue is only added right before an enqueue, so each batch holds at least one item.
    /// </summary>
    private List<Queue<BattleActionData>> dataQueueList = new List<Queue<BattleActionData>>();
    private List<BattleActionColumn> dispOwnColumnList = new List<BattleActionColumn>();
    private List<BattleActionColumn> dispEnemyColumnList = new List<BattleActionColumn>();

    private void FixedUpdate()
    {
        if (disp == false && dataQueueList.Count > 0) {
            disp = true;
            StartCoroutine(ColumnDispRoutine());
        }
    }

    public void Enqueue(BattleActionData data)
    {
        if (ContainsDataInQueue(data) == false) {
            // New data joins the newest batch while the window is open, even if that batch is the
            // one currently on screen.
            if (dataQueueList.Count <= 0 || Time.realtimeSinceStartup >= sameQueueLimitTime) {
                dataQueueList.Add(new Queue<BattleActionData>());
            }
            var dataQueue = dataQueueList[dataQueueList.Count - 1];
            dataQueue.Enqueue(data);
            sameQueueLimitTime = Time.realtimeSinceStartup + sameEventTime;
        }
    }

    private bool ContainsDataInQueue(BattleActionData data)
    {
        if (dataQueueList.Count <= 0) {
            return false;
        }
        // Only the newest batch is checked, through a copy that leaves the queue untouched. Items
        // already dequeued for display no longer count as duplicates.
        var list = new List<BattleActionData>(dataQueueList[dataQueueList.Count - 1]);
        // CollisionSome entries are never treated as duplicates, so each one gets its own column.
        if (data.timing == BattleActionData.Timing.CollisionSome) {
            return false;
        }
        foreach (var item in list) {
            if (data.timing == item.timing && data.action == item.action && data.side == item.side) {
                return true;
            }
        }
        return false;
    }

    private IEnumerator ColumnDispRoutine()
    {
        // The batch is held by reference, so data enqueued into it during the waits below extends
        // this loop.
        var dataQueue = dataQueueList[0];
        var sameTimingColumnList = new List<BattleActionColumn>();
        while (true) {
            // Dequeuing without a check relies on every batch holding at least one item.
            var data = dataQueue.Dequeue();
            List<BattleActionColumn> dispColumnList;
            Transform columnContainer;
            Transform columnRoot;
            BattleActionColumn column;
            if (data.side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide) {
                dispColumnList = dispOwnColumnList;
                columnContainer = ownColumnContainer;
                columnRoot = ownColumnRoot;
                column = ((GameObject)Instantiate(ownColumnPrefab)).GetComponent<BattleActionColumn>();
            } else {
                dispColumnList = dispEnemyColumnList;
                columnContainer = enemyColumnContainer;
                columnRoot = enemyColumnRoot;
                column = ((GameObject)Instantiate(enemyColumnPrefab)).GetComponent<BattleActionColumn>();
            }
            column.Disp(data, OnColumnDispEnd);
            dispColumnList.Add(column);
            sameTimingColumnList.Add(column);
            // The container drops dispPadding for each extra column while the new column is placed
            // at the root's world position, so earlier columns appear to slide down 30 units each
            // time.
            if (dispColumnList.Count > 1) {
                var pos = columnContainer.localPosition;
                pos.y -= dispPadding;
                columnContainer.localPosition = pos;
            }
            column.transform.parent = columnContainer;
            column.transform.localScale = Vector3.one;
            column.transform.position = columnRoot.position;
            // Beyond dispCount, the oldest column on that side is destroyed directly. It never
            // reaches OnColumnDispEnd, and its later StartDispEndTimer call hits the
            // destroyed-object check.
            if (dispColumnList.Count > dispCount) {
                var oldColumn = dispColumnList[0];
                dispColumnList.RemoveAt(0);
                Destroy(oldColumn.gameObject);
            }
            nextColumnShowTime = Time.realtimeSinceStartup + dispIntervalSec;
            while (nextColumnShowTime > Time.realtimeSinceStartup) {
                yield return null;
            }
            // The empty check comes after the interval wait, so data added during the wait is
            // still shown. All columns of the batch then start hiding together, dispSec after the
            // last one appeared.
            if (dataQueue.Count <= 0) {
                foreach (var col in sameTimingColumnList) {
                    col.StartDispEndTimer(dispSec);
                }
                disp = false;
                // Removing index 0 lets FixedUpdate start the next batch on a later tick.
                dataQueueList.RemoveAt(0);
                yield break;
            }
        }
    }

    private void OnColumnDispEnd(BattleActionColumn column)
    {
        List<BattleActionColumn> list;
        Transform container;
        // A column not found in the own list is treated as an enemy column.
        if (dispOwnColumnList.Contains(column)) {
            list = dispOwnColumnList;
            container = ownColumnContainer;
        } else {
            list = dispEnemyColumnList;
            container = enemyColumnContainer;
        }
        list.Remove(column);
        // Once a side has no columns, its container snaps back to local zero, undoing the
        // accumulated dispPadding offsets.
        if (list.Count <= 0) {
            container.localPosition = Vector3.zero;
        }
    }
}
