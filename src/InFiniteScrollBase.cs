/*
 * Recycles a fixed pool of item objects to show a long vertical list in an NGUI scroll view.
 * InitTotalItem resets the pool and sizes the content in limited mode. It then creates
 * numberInstanceItem copies of the prefab stacked downward by _itemSize and fills each one through
 * PreSetData, which subclasses complete by overriding SetItemData. Each Update compares the
 * panel's scroll position with _diffPreFramePosition and moves objects between the ends of
 * _itemList, repositioning and refilling them, so the list stays ordered top to bottom from row
 * _currentItemNo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class InfiniteScrollBase : ViewController
{
    [SerializeField] private GameObject _prefab = null;
    [SerializeField] private UIWidget _parent = null;
    [SerializeField] private UIScrollView _scrollView = null;
    [SerializeField] private BoxCollider _boxCollider = null;
    [SerializeField] private Transform _parentDelta = null;
    [SerializeField] private UIPanel _panel = null;
    [SerializeField] private ScrollMode _scrollMode;
    [SerializeField] private int _totalItem = 0;
    [SerializeField] private int _itemSize = 0;
    [SerializeField] private int _currentItemNo = 0;
    /// <summary>
    /// Pool size; ReloadData and Update index _itemList up to this count, so it must not change
    /// after InitTotalItem.
    /// </summary>
    [SerializeField, Range(0,30)] private int numberInstanceItem = 9;
    /// <summary>
    /// Scroll offset, in whole item steps, that recycling has already accounted for.
    /// </summary>
    private float _diffPreFramePosition = 0;
    public List<GameObject> _itemList = new List<GameObject>();
    
    /// <summary>
    /// The panel's y, negated, serves as the scroll position in the recycling checks.
    /// </summary>
    float CurrentParentScrollPosition
    {
        get { return -_panel.transform.localPosition.y; }
    }
    public void ResetList()
    {
        if (_itemList == null)
        {
            _itemList = new List<GameObject>();
        }
        
        for (int i = 0; i < _itemList.Count; ++i)
        {
            var obj = _itemList[i];
            Destroy(obj);
        }

        _itemList.Clear();

        _diffPreFramePosition = 0;
        _parent.height = 0;
        _currentItemNo = 0;

        // Collapses the collider to zero height; its center uses the new parent height, so it
        // becomes 0.
        _boxCollider.size = new Vector3(_boxCollider.size.x, 0, _boxCollider.size.z);
        _boxCollider.center = new Vector3(_boxCollider.center.x, -_parent.height/2f, _boxCollider.center.z);
    }
    public void InitTotalItem(int total, ScrollMode mode)
    {
        _totalItem = total;
        _scrollMode = mode;

        ResetList();
        SettingList();
        InitItem();
        // Zeroes the parent, panel and clip offset 0.3 seconds later; Invoke finds SettingPanel by
        // name, so renaming it breaks this call.
        this.Invoke("SettingPanel", 0.3f);
    }

    void SettingPanel()
    {
        _parent.transform.localPosition = Vector3.zero;
        _panel.transform.localPosition = Vector3.zero;
        _panel.clipOffset = Vector3.zero;
    }
    void SettingList()
    {
        switch (_scrollMode)
        {
            case ScrollMode.InfiniteMode:
                break;
            case ScrollMode.LimitedMode:
                // Limited mode gives the content a fixed height: 25 items of size 100 make 2500,
                // with the collider centred at -1250 so it extends downward from the top. Infinite
                // mode leaves the height at 0.
                _parent.height = _itemSize * _totalItem;
                _boxCollider.size = new Vector3(_boxCollider.size.x, _parent.height, _boxCollider.size.z);
                _boxCollider.center = new Vector3(_boxCollider.center.x, -_parent.height / 2f, _boxCollider.center.z);
                break;
        }
    }

    void InitItem()
    {
        for (int i = 0; i < numberInstanceItem; ++i)
        {
            var obj = Instantiate(_prefab) as GameObject;
            obj.transform.parent = _parent.transform;
            obj.transform.localScale = Vector3.one;
            obj.name = i.ToString("D4") + "_" + _prefab.name;
            // Item i sits at y = -_itemSize * i.
            obj.GetComponent<Transform>().localPosition = new Vector3(0, -_itemSize * i, 0);

            _itemList.Add(obj);

            obj.gameObject.SetActive(true);
            PreSetData(i, obj.gameObject);
        }
    }
    
    [ContextMenu("ReloadData")]
    public void ReloadData()
    {
        // Refreshes the pooled items in place without recycling. It needs InitTotalItem to have
        // filled _itemList, and pool item i shows row i + _currentItemNo.
        for (int i = 0; i < numberInstanceItem; ++i)
        {
            var obj = _itemList[i];
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<Transform>().localPosition = new Vector3(0, -_itemSize * (i + _currentItemNo), 0);

            obj.gameObject.SetActive(true);
            PreSetData(i + _currentItemNo, obj.gameObject);
        }
    }
    private void Update()
    {
        // With no items, no recycling happens at all.
        if (_totalItem <= 0)
            return;
        
        // While the position has moved more than two items past the recorded offset in this
        // direction, the top object moves to the bottom. Example: with size 100, 9 objects and
        // _currentItemNo 0, it goes to y = -900, shows row 9, and _currentItemNo becomes 1.
        while (CurrentParentScrollPosition - _diffPreFramePosition < -_itemSize * 2)
        {
            _diffPreFramePosition -= _itemSize;

            var tempObj = _itemList[0];
            _itemList.RemoveAt(0);
            _itemList.Add(tempObj);
            var newPosition = _itemSize * numberInstanceItem + _itemSize * _currentItemNo;
            tempObj.GetComponent<Transform>().localPosition = new Vector3(0, -newPosition, 0);

            PreSetData(_currentItemNo + numberInstanceItem, tempObj.gameObject);
            _currentItemNo++;
        }
        // In the other direction, the bottom object moves to the top, _currentItemNo drops by one,
        // and the object shows that row. The count can go below zero; limited mode handles this by
        // hiding the object.
        while (CurrentParentScrollPosition - _diffPreFramePosition > -2f*_itemSize)
        {
            _diffPreFramePosition += _itemSize;

            var tempNo = numberInstanceItem - 1;

            var tempObj = _itemList[tempNo];
            _itemList.RemoveAt(tempNo);
            _itemList.Insert(0, tempObj);
            _currentItemNo--;
            var newPosition = _itemSize * _currentItemNo;
            tempObj.GetComponent<Transform>().localPosition = new Vector3(0, -newPosition, 0);

            PreSetData(_currentItemNo, tempObj.gameObject);
        }
        UpdateParentDelta();
    }

    void UpdateParentDelta()
    {
        var temp = _parentDelta.localPosition;
        // Keeps _parentDelta at half the clip height, for example 400 for an 800-high clip region.
        temp.y = _panel.baseClipRegion.w / 2f;
        _parentDelta.localPosition = temp;
    }

    private void PreSetData(int row, GameObject obj)
    {
        switch (_scrollMode)
        {
            case ScrollMode.InfiniteMode:
                // Infinite mode passes every row, including negative ones, to SetItemData.
                obj.GetComponent<ItemInfiniteScrollBase>().row = row;
                SetItemData(row, obj);
                break;
            case ScrollMode.LimitedMode:
                // Rows outside 0 to _totalItem - 1 hide the object instead of filling it. The
                // prefab must carry an ItemInfiniteScrollBase, whose row is set here.
                if (row < 0 || row >= _totalItem)
                {
                    obj.SetActive(false);
                }
                else
                {
                    obj.SetActive(true);
                    obj.GetComponent<ItemInfiniteScrollBase>().row = row;
                    SetItemData(row, obj);
                }
                break;
        }
    }

    /// <summary>
    /// Empty hook; subclasses fill obj with the data for row.
    /// </summary>
    public virtual void SetItemData(int row, GameObject obj)
    {
    }
}
