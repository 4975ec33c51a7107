/*
 * Keeps X-axis labels sorted by position and maps those in an axis's visible range to pixel spans.
 * Add inserts at the binary-search position and rejects a label that overlaps another. The
 * reported range runs from the first label's Left to the last label's Right.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Altalia.GraphComponent.ValueTypes;
using Altalia.Signals;
using Altalia.Themes;

namespace Altalia.GraphComponent.Graph.Axes.XLabels
{
public class XLabelCollection : ICollection<XLabel>, IXLabelSource, ICloneable
{
    public static readonly XLabelPixelated[] Empty = new XLabelPixelated[0];

    private readonly List<XLabel> _items = new List<XLabel>();

    public XLabelCollection(IEnumerable<XLabel> labels = null)
    {
        if (labels != null)
        {
            _items.AddRange(labels);
            _items.Sort();
        }
    }

    RangeD IXLabelSource.GetXAxisLabelsRange()
    {
        if (_items.Count == 0) return null;

        return new RangeD(_items[0].Left, _items[_items.Count - 1].Right);
    }

    XLabelPixelated[] IXLabelSource.GetXAxisLabels(Axis xAxis, Theme theme, AbortFlag asyncAbort)
    {
        if (_items.Count == 0) return Empty;

        var list = new List<XLabelPixelated>(xAxis.Length + 1);

        // A hit is a label strictly containing MinValue; otherwise the complement is the insertion
        // point, the first label that does not lie wholly left of MinValue.
        int searchIndex = _items.BinarySearch(XLabel.CreateSearchTemplate(xAxis.MinValue));
        if (searchIndex < 0) searchIndex = ~searchIndex;
        int minStopPos = int.MinValue;
        for (; searchIndex < _items.Count; searchIndex++)
        {
            var label = _items[searchIndex];
            if (label.Right < xAxis.MinValue) continue;
            if (label.Left > xAxis.MaxValue) break;
            int leftPos = (int) Math.Floor(xAxis.ValueToScreenSaturated(label.Left));
            int rightPos = (int) Math.Floor(xAxis.ValueToScreenSaturated(label.Right));
            // A label is kept if it spans more than one pixel or starts right of the previous
            // label's start, so zero-width labels crowding into one pixel are drawn once.
            if (rightPos != leftPos || leftPos > minStopPos)
                list.Add(new XLabelPixelated(label.Caption, leftPos, rightPos));
            minStopPos = leftPos;
        }

        return list.ToArray();
    }

    public int RowCount => 1;

    public IEnumerator<XLabel> GetEnumerator()
    {
        return _items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _items.GetEnumerator();
    }

    public void Add(XLabel item)
    {
        // A non-negative index means the item compares equal to an existing label, i.e. overlaps
        // it; labels that only touch at an endpoint are ordered and allowed.
        int at = _items.BinarySearch(item);
        if (at < 0) _items.Insert(~at, item);
        else throw new InvalidOperationException("Added X-axis label overlaps another one.");
    }

    public void Clear()
    {
        _items.Clear();
    }

    public bool Contains(XLabel item)
    {
        return _items.Contains(item);
    }

    public void CopyTo(XLabel[] array, int arrayIndex)
    {
        _items.CopyTo(array, arrayIndex);
    }

    public bool Remove(XLabel item)
    {
        return _items.Remove(item);
    }

    public int Count => _items.Count;
    public bool IsReadOnly => false;

    public object Clone()
    {
        return new XLabelCollection(_items);
    }
}
}
