using System;
using UnityEngine;

namespace Assets.Scripts.UI.NGuiExtend
{
    /// <summary>
    /// A scrolled list that reuses its cells (the grid's children): the screen gives the number of items,
    /// and each cell shown asks, through ItemUpdateEvent(cellIndex, itemIndex), for the item it now stands for.
    /// </summary>
    public class UIWrapContentItemExt : MonoBehaviour
    {
        /// <summary>The height of one row.</summary>
        public int itemHSize = 100;

        /// <summary>(cellIndex, itemIndex): a cell now shows that item.</summary>
        public event Action<int, int> ItemUpdateEvent;

        private int _itemNum;
        private int _firstItemIndex;

        public void Init(int itemNum)
        {
            _firstItemIndex = 0;
            transform.localPosition = Vector3.zero;
            UpdateItemNum(itemNum);
        }

        /// <summary>The number of items changed; the cells keep their place.</summary>
        public void UpdateItemNum(int itemNum)
        {
            _itemNum = itemNum;
            _firstItemIndex = Mathf.Max(0, Mathf.Min(_firstItemIndex, _itemNum - GetCellNum()));
            for (var cellIndex = 0; cellIndex < GetCellNum(); cellIndex++)
            {
                var itemIndex = GetItemIndexByCell(cellIndex);
                var shown = itemIndex >= 0;
                GetChildItem(cellIndex).SetActive(shown);
                if (shown && ItemUpdateEvent != null)
                    ItemUpdateEvent(cellIndex, itemIndex);
            }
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
            return Mathf.Min(_itemNum, _firstItemIndex + GetCellNum()) - 1;
        }

        public Vector3 GetLastPos()
        {
            return new Vector3(0, _firstItemIndex * itemHSize, 0);
        }

        public void SetLastPos(Vector3 pos)
        {
            _firstItemIndex = itemHSize > 0 ? (int)(pos.y / itemHSize) : 0;
            UpdateItemNum(_itemNum);
        }
    }
}
