using System;
using UnityEngine;

namespace Assets.Scripts.UI.NGuiExtend
{
    /// <summary>
    /// A scrolled list that reuses its cells (the grid's children): the screen gives the number of items,
    /// and each cell shown asks, through ItemUpdateEvent(cellIndex, itemIndex), for the item it now stands for.
    /// As NGUI's UIWrapContent, it follows its panel (the scroll view it lies in): the cells show the items from
    /// the one at the top of the panel's clip region on, whenever that region moves (the list's top at the
    /// panel's top when its clip offset is zero; one item a row of itemHSize).
    /// </summary>
    public class UIWrapContentItemExt : MonoBehaviour
    {
        /// <summary>The height of one row.</summary>
        public int itemHSize = 100;

        /// <summary>(cellIndex, itemIndex): a cell now shows that item.</summary>
        public event Action<int, int> ItemUpdateEvent;

        private int _itemNum;
        private int _firstItemIndex;
        private UIPanel _panel;

        /// <summary>The panel the list lies in (its scroll view's), followed as its clip region moves.</summary>
        private UIPanel Panel
        {
            get
            {
                if (_panel == null)
                {
                    // Subscribed only on the first successful lookup. OnDestroy unsubscribes only
                    // if a panel was found.
                    _panel = NGUITools.FindInParents<UIPanel>(gameObject);
                    if (_panel != null) _panel.onClipMove += OnMove;
                }
                return _panel;
            }
        }

        private UIScrollView ScrollView
        {
            get { return Panel == null ? null : Panel.GetComponent<UIScrollView>(); }
        }

        /// <summary>A new list of items, shown from its first (the scroll view back at its start).</summary>
        public void Init(int itemNum)
        {
            _itemNum = itemNum;
            _firstItemIndex = 0;
            if (ScrollView != null) ScrollView.ResetPosition();
            UpdateItemNum(itemNum);
        }

        /// <summary>The number of items changed; the cells keep their place.</summary>
        public void UpdateItemNum(int itemNum)
        {
            _itemNum = itemNum;
            // Recomputed here, so a shrinking list pulls the window back to the items that remain.
            _firstItemIndex = FirstItemInView();
            for (var cellIndex = 0; cellIndex < GetCellNum(); cellIndex++)
            {
                var itemIndex = GetItemIndexByCell(cellIndex);
                var shown = itemIndex >= 0;
                var cell = GetChildItem(cellIndex).transform;
                if (shown)
                    cell.localPosition = new Vector3(cell.localPosition.x, -itemIndex * itemHSize, cell.localPosition.z);
                GetChildItem(cellIndex).SetActive(shown);
                // Only cells that are shown raise ItemUpdateEvent; hidden cells get no event.
                if (shown && ItemUpdateEvent != null)
                    ItemUpdateEvent(cellIndex, itemIndex);
            }
            if (ScrollView != null) ScrollView.InvalidateBounds();
        }

        /// <summary>The item at the top of the panel's clip region, as far as the cells reach down the list.</summary>
        private int FirstItemInView()
        {
            // Items lie at negative y, so the offset is negated to give a positive distance down
            // the list.
            var scrolled = Panel == null || itemHSize <= 0 ? 0 : -Panel.clipOffset.y;
            // Clamped so the window never starts before item 0 or runs past the last item. With 20
            // items, 6 cells, itemHSize 100 and 1750 scrolled, floor gives 17, which is capped to
            // 14. With fewer items than cells, the cap is negative and Max gives 0.
            return Mathf.Max(0, Mathf.Min((int)Math.Floor(scrolled / itemHSize), _itemNum - GetCellNum()));
        }

        private void OnMove(UIPanel panel)
        {
            // Cells are reflowed only when the first item changes, so scrolling within a row does
            // nothing.
            if (FirstItemInView() != _firstItemIndex)
                UpdateItemNum(_itemNum);
        }

        private void OnDestroy()
        {
            if (_panel != null) _panel.onClipMove -= OnMove;
        }

        public int GetCellNum()
        {
            return transform.childCount;
        }

        public GameObject GetChildItem(int cellIndex)
        {
            return transform.GetChild(cellIndex).gameObject;
        }

        /// <summary>The item a cell shows, or -1 if it shows none.</summary>
        public int GetItemIndexByCell(int cellIndex)
        {
            return _firstItemIndex + cellIndex < _itemNum ? _firstItemIndex + cellIndex : -1;
        }

        public int GetItemIndexMinInView()
        {
            return _firstItemIndex;
        }

        public int GetItemIndexMaxInView()
        {
            // With first item 14, 6 cells and 20 items this gives 19. With no items it gives -1.
            return Mathf.Min(_itemNum, _firstItemIndex + GetCellNum()) - 1;
        }

        /// <summary>Where the list is scrolled to (its scroll view's position).</summary>
        public Vector3 GetLastPos()
        {
            return ScrollView == null ? Vector3.zero : ScrollView.transform.localPosition;
        }

        /// <summary>Scrolls the list back to a position GetLastPos gave.</summary>
        public void SetLastPos(Vector3 pos)
        {
            if (ScrollView != null) ScrollView.MoveRelative(pos - ScrollView.transform.localPosition);
        }
    }
}
