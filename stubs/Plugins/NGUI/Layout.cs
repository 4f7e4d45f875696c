// Stand-in for NGUI's UIGrid and UITable: Reposition sets the children's local positions (sorted when asked), nothing else.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays its children out in cells of cellWidth x cellHeight, left to right then down (Horizontal) or top to
/// bottom then right (Vertical), maxPerLine to a line (0: one line). Children are ordered by name when sorting
/// is Alphabetic; inactive ones are left out when hideInactive. Repositions once when it starts.
/// </summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical
    }

    public enum Sorting
    {
        None,
        Alphabetic,
        Horizontal,
        Vertical
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive;

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    /// <summary>The children the grid lays out, in layout order.</summary>
    public List<Transform> GetChildList()
    {
        var list = new List<Transform>();
        foreach (Transform t in transform)
            if (!hideInactive || t.gameObject.activeInHierarchy)
                list.Add(t);
        if (sorting == Sorting.Alphabetic)
            Sort(list, (a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Horizontal)
            Sort(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == Sorting.Vertical)
            Sort(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        return list;
    }

    /// <summary>Parents the child to the grid and lays the grid out again.</summary>
    public void AddChild(Transform trans)
    {
        if (trans == null) return;
        trans.parent = transform;
        ResetPosition(GetChildList());
    }

    public virtual void Reposition()
    {
        ResetPosition(GetChildList());
    }

    private void ResetPosition(List<Transform> list)
    {
        int x = 0, y = 0;
        foreach (var t in list)
        {
            var depth = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, depth)
                : new Vector3(cellWidth * y, -cellHeight * x, depth);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }

    /// <summary>A stable sort (equal items keep their order).</summary>
    internal static void Sort(List<Transform> list, Comparison<Transform> comparison)
    {
        var indexed = new List<KeyValuePair<int, Transform>>();
        for (var i = 0; i < list.Count; i++) indexed.Add(new KeyValuePair<int, Transform>(i, list[i]));
        indexed.Sort((a, b) =>
        {
            var c = comparison(a.Value, b.Value);
            return c != 0 ? c : a.Key.CompareTo(b.Key);
        });
        list.Clear();
        foreach (var pair in indexed) list.Add(pair.Value);
    }
}

/// <summary>
/// Lays its children out in rows of `columns` (0: one row), each cell as large as its child's widget
/// (none: 0) plus padding, downwards. Sorted by name when sorting is Alphabetic; inactive children are
/// left out when hideInactive. Repositions once when it starts.
/// </summary>
public class UITable : MonoBehaviour
{
    public enum Sorting
    {
        None,
        Alphabetic
    }

    public int columns;
    public Vector2 padding = Vector2.zero;
    public Sorting sorting = Sorting.None;
    public bool hideInactive = true;

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    /// <summary>The children the table lays out, in layout order.</summary>
    public List<Transform> GetChildList()
    {
        var list = new List<Transform>();
        foreach (Transform t in transform)
            if (!hideInactive || t.gameObject.activeInHierarchy)
                list.Add(t);
        if (sorting == Sorting.Alphabetic)
            UIGrid.Sort(list, (a, b) => string.CompareOrdinal(a.name, b.name));
        return list;
    }

    public virtual void Reposition()
    {
        var list = GetChildList();
        var perRow = columns > 0 ? columns : Math.Max(1, list.Count);
        float y = 0f;
        for (var start = 0; start < list.Count; start += perRow)
        {
            float x = 0f;
            float rowHeight = 0f;
            for (var i = start; i < list.Count && i < start + perRow; i++)
            {
                var t = list[i];
                var widgets = t.GetComponents<UIWidget>();
                var w = widgets.Length > 0 ? widgets[0].width : 0;
                var h = widgets.Length > 0 ? widgets[0].height : 0;
                t.localPosition = new Vector3(x + padding.x, y - padding.y, t.localPosition.z);
                x += w + padding.x * 2f;
                rowHeight = Math.Max(rowHeight, h + padding.y * 2f);
            }
            y -= rowHeight;
        }
    }
}
